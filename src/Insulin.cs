/*
 * A dialogue trigger that runs its base update, then switches itself off unless PlayerStats exists
 * and holds both the foundSimeon and bird items. PlayerStats plays its two clips when insulin is
 * added.
 */
using UnityEngine;

public class Insulin : DialogueTrigger {

    public AudioClip birdFlutter, itemGet;

    // Update is called once per frame
    protected override void Update () {
        base.Update();
        if (!PlayerStats.Instance) {
            gameObject.SetActive(false);
            return;
        }

        if (!PlayerStats.Instance.GetItem("foundSimeon") || !PlayerStats.Instance.GetItem("bird")) gameObject.SetActive(false);
	}
}
