/*
 * Plays a looping sound through AudioPool when the base Trigger fires. Persistent triggers act as
 * sound zones: on every frame in range they send the loop again, with a volume set by the player's
 * distance and panned by this object's x position. Other refresh modes start one loop that goes
 * from startVol to endVol over transitionTime.
 */
using UnityEngine;

public class AudioLoop : Trigger
{
    [SerializeField]
    private AudioClip sound;
    [SerializeField]
    private string soundName;
    [SerializeField]
    private float startVol;
    [SerializeField]
    private float endVol;
    [SerializeField]
    private float transitionTime;

    private bool persistPlaying;

    [SerializeField]
    private bool useEffects = true;

    protected override void Activate()
    {
        if (refresh == TriggerRefresh.Persistent)
        {
            SoundZoneActivate();
        }
        else
        {
            AudioPool.PlayLoop(sound, soundName, startVol, endVol, transitionTime, true, 1, false, 0, useEffects);
        }
    }

    private void SoundZoneActivate()
    {
        float lerp = ((Vector2)p.transform.position - (Vector2)transform.position).magnitude;
        // Volume falls linearly from endVol at the centre to zero at triggerRange. For example,
        // endVol 1, range 10 and distance 4 give 0.6, and anything under 0.02 becomes silence.
        float vol = endVol * ((triggerRange - lerp) / triggerRange);
        if (vol < 0.02f)
        {
            vol = 0;
        }
        if (!persistPlaying)
        {
            AudioPool.PlayLoop(sound, soundName, vol, vol, 0, true, 1, true, transform.position.x, useEffects);
        }
        persistPlaying = true;
        AudioPool.PlayLoop(sound, soundName, vol, vol, 0, true, 1, true, transform.position.x, useEffects);
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        base.OnDrawGizmos();
    }
}
