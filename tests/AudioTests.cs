/*
 * Checks AudioPool's pooled one-shots and keyed loops, and AnimatorFunctions' sound, particle and
 * activation hooks, by counting the playing sources under AudioPool.ap.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class AudioTests
{

	static AudioSource[] Playing()
	{
		return AudioPool.ap.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).ToArray();
	}

	[Fact]
	public void OneShotsUsePooledSourcesAndLoopsFadeByKey()
	{
		Play.Area();
		AudioClip shot = Play.Clip("clip", 0.5f), loop = Play.Clip("clip", 0.2f);
		// The sound is placed 100 units right of the camera, and the test expects full right pan
		// (1) along with the given volume and pitch.
		AudioPool.PlayOneShot(shot, 0.5f, 1.2f, true, Camera.main.transform.position.x + 100);
		AudioSource s = Playing().Single();
		Assert.Equal(0.5f, s.volume);
		Assert.Equal(1.2f, s.pitch);
		Assert.Equal(1, s.panStereo);
		Assert.True(s.bypassEffects);
		Host.Seconds(0.5f);
		Assert.False(s.gameObject.activeSelf);

		// The loop reuses the one-shot's finished source, and its volume is about 0.5 after half a
		// second. Calling again with the same key keeps a single source, which ends at volume 1.
		AudioPool.PlayLoop(loop, "zone", 0, 1, 1, true);
		AudioSource l = Playing().Single();
		Assert.Same(s, l);
		Host.Seconds(0.5f);
		Assert.InRange(l.volume, 0.4f, 0.6f);
		AudioPool.PlayLoop(loop, "zone", 1, 1, 0, true);
		Assert.Single(Playing());
		Host.Seconds(1);
		Assert.Equal(1, l.volume);
		Assert.True(l.isPlaying);

		// A null clip on the key stops that key's source at once.
		AudioPool.PlayLoop(null, "zone", 1, 0);
		Assert.Empty(Playing());
		Play.NoErrors();
	}

	[Fact]
	public void AnimatorFunctionsPlayOnTheirKeysAndStopAllStopsThem()
	{
		Play.Area();
		GameObject prop = Scenes.Make("Prop", null, typeof(MeshRenderer), typeof(ParticleSystem));
		GameObject child = Scenes.Make("Thing", prop);
		child.SetActive(false);
		prop.SetActive(false);
		AnimatorFunctions af = prop.AddComponent<AnimatorFunctions>();
		Scenes.Set(af, "audioClip1", Play.Clip("clip", 5));
		Scenes.Set(af, "audioClipVariations", new[] { Play.Clip("clip", 5) });
		Scenes.Set(af, "setToForeground", true);
		Scenes.Set(af, "activateObject", child);
		Scenes.Set(af, "particles", prop.GetComponent<ParticleSystem>());
		Scenes.Set(af, "emitAmount", 4);
		// The fields are set while the object is inactive, so setToForeground takes effect on
		// activation: Foreground layer, sorting order 5.
		prop.SetActive(true);
		Assert.Equal("Foreground", prop.GetComponent<MeshRenderer>().sortingLayerName);
		Assert.Equal(5, prop.GetComponent<MeshRenderer>().sortingOrder);

		af.PlaySound1();
		af.PlayVariations();
		Assert.Equal(2, Playing().Length);
		af.StopAllSounds();
		Assert.Empty(Playing());

		// Animation events reach the methods of those names: 4 particles are emitted and the child
		// is turned on.
		Host.AnimationEvent(prop, "EmitParticles");
		Host.AnimationEvent(prop, "ActivateObject");
		Assert.Equal(4, prop.GetComponent<ParticleSystem>().particleCount);
		Assert.True(child.activeSelf);
		Play.NoErrors();
	}
}
