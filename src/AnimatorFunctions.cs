/*
 * Exposes sound, particle and object hooks for an animated object. Clips go to AudioPool.PlayLoop
 * under per-object slot names: slots 1 to 4 for the fixed clips and slot 5 for the random
 * variation. StopAllSounds reissues PlayLoop with a null clip for exactly those five names.
 */
using UnityEngine;

public class AnimatorFunctions : MonoBehaviour
{
    [SerializeField] private AudioClip audioClip1;
    [SerializeField] private AudioClip audioClip2;
    [SerializeField] private AudioClip audioClip3;
    [SerializeField] private AudioClip audioClip4;
    [SerializeField] private AudioClip[] audioClipVariations;

    [SerializeField] private bool setToForeground;

    [SerializeField] GameObject activateObject;

    [SerializeField] private ParticleSystem particles;
    [SerializeField] private int emitAmount;

	/// <summary>
	/// When setToForeground is set, each enable puts an attached MeshRenderer on the "Foreground"
	/// sorting layer at order 5; objects without one are left unchanged.
	/// </summary>
	public void OnEnable()
	{
		if (setToForeground) //always foreground
		{
            if (GetComponent<MeshRenderer>())
            {
                GetComponent<MeshRenderer>().sortingLayerName = "Foreground";
                GetComponent<MeshRenderer>().sortingOrder = 5;
            }
        }
    }
	public void PlaySound1()
	{
		if (audioClip1) AudioPool.PlayLoop(audioClip1, ClipName(1), 1, 1, audioClip1.length + 1, false, 1, true, transform.position.x, true);
    }
    public void PlaySound2()
    {
        if (audioClip2) AudioPool.PlayLoop(audioClip2, ClipName(2), 1, 1, audioClip2.length + 1, false, 1, true, transform.position.x, true);

	}
	public void PlaySound3()
	{
        if (audioClip3) AudioPool.PlayLoop(audioClip3, ClipName(3), 1, 1, audioClip3.length + 1, false, Random.Range(0.7f, 1.1f), true, transform.position.x, true);

	}
	public void PlaySound4()
	{
        if (audioClip4) AudioPool.PlayLoop(audioClip4, ClipName(4), 1, 1, audioClip4.length + 1, false, 1, true, transform.position.x, true);

	}
	public void PlayVariations()
	{
		// Returns on an empty array. Integer Random.Range excludes its upper bound, so any index
		// from 0 to Length-1 can be picked.
		if (audioClipVariations.Length < 1) return;
		AudioClip ac = audioClipVariations[Random.Range(0, audioClipVariations.Length)];
		AudioPool.PlayLoop(ac, ClipName(5), 1, 1, ac.length + 1, false, Random.Range(0.8f, 1.1f), true, transform.position.x, true);
	}

	void PitchVariation()
	{
	}

	public void StopAllSounds()
	{
		for (int i = 1; i <= 5; i++)
			AudioPool.PlayLoop(null, ClipName(i), 1, 0, 0, false, 1, false, 0, true);
	}
	/// <summary>
	/// An object named Door uses Door1 to Door5, so objects with the same name share these slots.
	/// </summary>
	string ClipName(int i)
	{
		return name + i.ToString();
	}

	void EmitParticles()
	{
		particles.Emit(emitAmount);
	}

	void ActivateObject()
	{
		activateObject.SetActive(true);
	}
}
