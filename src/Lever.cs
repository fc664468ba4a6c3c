/*
 * Toggles a state when the player's attack swing box comes within triggerRange, with a cooldown of
 * delay seconds between hits. Start forces Persistent refresh, so the base Update never records or
 * disables it. Each hit flips on, sets the Animator's Direction, then either releases a parent
 * MovingPlatform or applies the on or off value list to target.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lever : Trigger
{
    public bool oneTime;
    [HideInInspector]
    public bool on;

    [HideInInspector]
    public bool isElevator;

    float lastHit;

    private Animator anim;

    public Animator target;
    public List<AnimValue> toggleOnValues = new List<AnimValue>();
    public List<AnimValue> toggleOffValues = new List<AnimValue>();

    public int onDirection = 1;

    float delay = 2;

    public override void Start()
    {
        refresh = TriggerRefresh.Persistent;
        anim = GetComponent<Animator>();
        base.Start();
    }

    protected override bool CheckForActivate()
    {
        // A oneTime lever stops reacting once it has been switched on.
        if (Time.time - lastHit < delay || (oneTime && on))
        {
            return false;
        }
        if(NewPlayer.p.isAttacking)
        {
            return (((Vector2)NewPlayer.p.swingBox.position - (Vector2)transform.position).magnitude < triggerRange);
        }
        return false;
    }

    protected override void Activate()
    {
        on = !on;

        lastHit = Time.time;
        // Direction is onDirection when on and its negation when off, for example 1 and -1.
        anim.SetInteger("Direction", (on ? onDirection : onDirection * -1));
        if(isElevator)
        {
            GetComponentInParent<MovingPlatform>().Release();
            return;
        }
        if(on)
        {
            OnTrigger();
        }
        else
        {
            OffTrigger();
        }
    }

    /// <summary>
    /// Virtual so subclasses can replace what each switch position does.
    /// </summary>
    protected virtual void OnTrigger()
    {
        for(int i = 0; i < toggleOnValues.Count; i++)
        {
            toggleOnValues[i].SetValue(target);
        }
    }

    protected virtual void OffTrigger()
    {
        for (int i = 0; i < toggleOffValues.Count; i++)
        {
            toggleOffValues[i].SetValue(target);
        }
    }
}
