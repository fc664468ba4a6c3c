/*
 * Fades the attached SpriteRenderer from opaque to transparent over revealTime seconds once the
 * player comes in range. OnEnable makes it transparent at once if a reveal has started or the
 * trigger was already recorded. Once revealing is set, it blocks any further activation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RevealTrigger : Trigger
{
    private SpriteRenderer revealer;

    float revealStart;
    bool revealing;
    float revealTime = 1;

    public override void OnEnable()
    {
        // The first enable comes before Start.
        revealer = GetComponent<SpriteRenderer>();
        if ((revealing && revealer) || (refresh < TriggerRefresh.Persistent && PlayerStats.FindTrigger(this)))
        {
            revealer.color = new Color(1, 1, 1, 0);
        }
        base.OnEnable();
    }

    public override void Start()
    {
        revealer = GetComponent<SpriteRenderer>();
        isVisual = true;
        base.Start();
    }

    public IEnumerator Reveal()
    {
        while (Time.time - revealStart < revealTime)
        {
            if (revealing)
            {
                // Alpha falls linearly; 0.25 s into a 1 s reveal gives 0.75. The assignment after
                // the loop leaves it fully transparent.
                revealer.color = new Color(1, 1, 1, (1 - (Time.time - revealStart) / revealTime));
            }
            yield return null;
        }
        revealer.color = new Color(1, 1, 1, 0);
    }

    protected override bool CheckForActivate()
    {
        if(revealing)
        {
            return false;
        }
        return base.CheckForActivate();
    }

    protected override void Activate()
    {
        revealStart = Time.time;
        revealing = true;
        StartCoroutine(Reveal());
    }
}
