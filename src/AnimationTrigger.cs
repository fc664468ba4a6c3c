/*
 * Drives an Animator once the shared Trigger loop decides to fire, either by an Action press in
 * range or by an outside call to TriggerAnimation. Start can create the interact icon, and it sets
 * customDisable so the base Update never switches this component off; hasBeenTriggered blocks
 * repeat firing instead. OnEnable jumps an already recorded trigger straight to the end of
 * endingAnimation.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationTrigger : Trigger
{
    private Animator anim;
    public bool allowPlayerActivation;
    private bool isTriggered;
    public List<AnimValue> triggerValues = new List<AnimValue>();
    public string endingAnimation = "Animation";
    
    private bool hasBeenTriggered;

    public override void Start()
    {
        if (allowPlayerActivation)
        {
            SetInteract();
        }
        customDisable = true;
        anim = GetComponent<Animator>();
        isVisual = true;
        base.Start();
    }

    public override void OnEnable()
    {
        // The first enable comes before Start.
        anim = GetComponent<Animator>();
        p = GameObject.Find("Player").transform;
        hasBeenTriggered = false;
        // A recorded trigger is shown finished: its sounds are stopped and the ending clip is
        // played at normalized time 1, the last frame, on any layer.
        if (refresh < TriggerRefresh.Persistent && PlayerStats.FindTrigger(this))
        {
            AnimatorFunctions af = anim.GetComponent<AnimatorFunctions>();
            if(af)
            {
                af.StopAllSounds();
            }
            anim.Play(endingAnimation, -1, 1);
            hasBeenTriggered = true;
        }
    }

    protected override bool CheckForActivate()
    {
        if(hasBeenTriggered)
        {
            return false;
        }
        bool inRange = base.CheckForActivate();
        // An outside TriggerAnimation request fires even when the player is out of range, and it
        // is cleared here so it fires once.
        if (isTriggered)
        {
            isTriggered = false;
            if (allowPlayerActivation)
            {
                interact.SetBool("Hidden", true);
            }
            return true;
        }
        if (allowPlayerActivation)
        {
            interact.SetBool("Hidden", !inRange);
        }

        // A player activation needs both allowPlayerActivation and an Action press on this frame.
        if (!(InputHandler.GetButton(Button.Action, ButtonState.Down) && allowPlayerActivation))
        {
            return false;
        }
        return inRange;
    }

    protected override void Activate()
    {
        // With no configured values, the Animator's Active bool is the default signal.
        if(triggerValues.Count < 1)
        {
            anim.SetBool("Active", true);
        }
        else
        {
            for (int i = 0; i < triggerValues.Count; i++)
            {
                triggerValues[i].SetValue(anim);
            }
        }
        hasBeenTriggered = true;

        if (interact)
        {
            interact.SetTrigger("Press");
            interact.SetBool("Hidden", true);
        }
    }

    public void TriggerAnimation()
    {
        isTriggered = true;
    }
}
