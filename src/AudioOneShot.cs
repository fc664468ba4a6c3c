/*
 * Plays a single clip through AudioPool when the base Trigger fires, panned by this object's x
 * position when pan is set.
 */
using UnityEngine;

public class AudioOneShot : Trigger
{
    [SerializeField]
    private AudioClip sound;
    [SerializeField]
    private float volume;
    [SerializeField]
    private bool pan;

    [SerializeField]
    private bool useEffects = true;

    protected override void Activate()
    {
        if (pan)
        {
            AudioPool.PlayOneShot(sound, volume, 1, true, transform.position.x, useEffects);
        }
        else
        {
            AudioPool.PlayOneShot(sound, volume, 1, false, 0, useEffects);
        }
    }
    private void OnDrawGizmos()
    {
        // Dark green marks one-shot sound triggers in the scene view, and the base then draws the
        // range.
        Gizmos.color = new Color(0, 0.5f, 0);
        base.OnDrawGizmos();
    }
}
