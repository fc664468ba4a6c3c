using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class AreaTests
{
	/// <summary>
	/// Creates an object named name under parent at world point at, then adds T to it and returns
	/// that component.
	/// </summary>
	static T Add<T>(GameObject parent, string name, Vector2 at) where T : Component
	{
		GameObject g = Scenes.Make(name, parent);
		g.transform.position = at;
		return g.AddComponent<T>();
	}

	/// <summary>
	/// Needs a Screen/Layer path under the area root. The Transition fires within 1 unit of (x, 1),
	/// sends the player to scene to at coords, and fades out and in over 0.5 s each.
	/// </summary>
	static Transition Link(GameObject root, float x, string to, Vector2 coords)
	{
		Transition t = Add<Transition>(root.transform.Find("Screen/Layer").gameObject, "To " + to, new Vector2(x, 1));
		Scenes.Set(t, "TransitionToScene", to);
		Scenes.Set(t, "TransitionToCoords", coords);
		Scenes.Set(t, "triggerRange", 1f);
		Scenes.Set(t, "fadeOutDuration", 0.5f);
		Scenes.Set(t, "fadeInDuration", 0.5f);
		return t;
	}

	/// <summary>Area1 and Area2 linked both ways; Area3 linked from nowhere. More content comes from more.</summary>
	internal static void TwoAreas(System.Action<string, GameObject> more = null)
	{
		Play.Fresh();
		// Gives every area's camera a Canvas holding Vignette and Grain; the first test expects
		// FadeLoader to take these over.
		Scenes.Extra = (name, root) =>
		{
			GameObject canvas = Scenes.Make("Canvas", root.transform.Find("Main Camera").gameObject);
			Scenes.Make("Vignette", canvas);
			Scenes.Make("Grain", canvas);
			// The link at x=10 lands the player at x=-5 in Area2, and Area2's link at x=-10 lands
			// at x=5. Either way the arrival point is 5 units from the return trigger, well
			// outside its 1-unit range.
			if (name == Scenes.FirstArea) Link(root, 10, "Area2", new Vector2(-5, 0.9f));
			if (name == "Area2")
			{
				Link(root, -10, Scenes.FirstArea, new Vector2(5, 0.9f));
				// This snapshot name is what the first test expects the mixer to switch to once
				// Area2 is active.
				Scenes.Set(root.AddComponent<SceneHandler>(), "snapshotName", "Area2");
			}
			if (more != null) more(name, root);
		};
		Host.RegisterScene("Area2", () => Scenes.BuildArea("Area2", false));
		Host.RegisterScene("Area3", () => Scenes.BuildArea("Area3", false));
		Host.Boot(Scenes.FirstArea);
		// One snapshot per linked area; Area3 has none. AudioPool.ap is read only after Boot has
		// built it.
		AudioPool.ap.master = new AudioMixer(Scenes.FirstArea, "Area2");
		// Past the intro, which gives control back until its fade ends.
		Host.Seconds(6.5f);
	}

	[Fact]
	public void WalkingIntoATransitionFadesToTheNeighbourArea()
	{
		TwoAreas();
		NewPlayer p = NewPlayer.p;
		// Area2 is already loaded as a neighbour, yet its root can't be found by name until the
		// transition makes it the active area.
		Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Area2").isLoaded);
		Assert.Null(GameObject.Find("Area2"));
		CameraMovement first = CameraMovement.c;
		GameObject area1 = GameObject.Find(Scenes.FirstArea);
		Assert.Equal(FadeLoader.fl.canvas, GameObject.Find("Vignette").transform.parent);
		Assert.Equal(FadeLoader.fl.canvas, GameObject.Find("Grain").transform.parent);
		AudioOneShot once = Add<AudioOneShot>(GameObject.Find("Layer"), "Chirp", new Vector2(5, 1));
		Scenes.Set(once, "triggerRange", 1.5f);
		p.Teleport(new Vector3(5, 0.9f, 0));
		Host.Frames(2);
		Assert.False(once.gameObject.activeSelf);

		// x=9.5 is within the 1-unit range of the link at x=10, so one frame is enough to disable
		// the player.
		p.Teleport(new Vector3(9.5f, 0.9f, 0));
		Host.Frames(1);
		Assert.True(p.disabled);
		Host.Seconds(0.25f);
		// 0.25 s into the 0.5 s fade-out is halfway, so alpha should be near 0.5.
		Assert.InRange(FadeLoader.fl.fader.color.a, 0.3f, 0.7f);
		// 1.5 s covers the rest of the fade-out, the switch and the 0.5 s fade-in.
		Host.Seconds(1.5f);
		Assert.Equal("Area2", FadeLoader.activeScene);
		Assert.False(p.disabled);
		Assert.Equal(-5, Play.Pos(p).x, 1);
		Assert.False(area1.activeSelf);
		Assert.True(GameObject.Find("Area2"));
		Assert.NotSame(first, CameraMovement.c);
		Assert.Same(Camera.main.GetComponent<CameraMovement>(), CameraMovement.c);
		Assert.Equal(first.transform.Find("Canvas"), area1.GetComponentsInChildren<Transform>(true).First(t => t.name == "Vignette").parent);
		Assert.True(once.gameObject.activeSelf);
		Assert.Equal(0, FadeLoader.fl.fader.color.a);
		Assert.Equal("Area2", AudioPool.ap.master.current.name);

		// x=-9.5 is within range of Area2's link at x=-10. The return brings back the very same
		// CameraMovement instance, so the first area was kept rather than rebuilt.
		p.Teleport(new Vector3(-9.5f, 0.9f, 0));
		Host.Seconds(2);
		Assert.Equal(Scenes.FirstArea, FadeLoader.activeScene);
		Assert.True(area1.activeSelf);
		Assert.Same(first, CameraMovement.c);
		Play.NoErrors();
	}

	[Fact]
	public void HardLoadReachesAnUnlinkedAreaAndDropsTheOldNeighbours()
	{
		TwoAreas();
		GameObject area1 = GameObject.Find(Scenes.FirstArea);
		// A reveal trigger at x=5 that refreshes on screen change is disabled once the player
		// visits it.
		RevealTrigger wall = TriggerTests.On(TriggerTests.Trig<RevealTrigger>("Fake Wall", 5, 1, TriggerRefresh.OnScreenChange, typeof(SpriteRenderer)));
		Host.Frames(1);
		Play.Visit(NewPlayer.p, 5);
		Assert.False(wall.enabled);
		FadeLoader.HardLoad("Area3", new Vector2(2, 0.9f), 0.2f, 0.2f);
		Host.Seconds(2);
		Assert.Equal("Area3", FadeLoader.activeScene);
		Assert.True(GameObject.Find("Area3"));
		// Comparing with null through Unity's equality checks that the first area's root was
		// destroyed, not merely deactivated.
		Assert.True(area1 == null);
		Assert.Equal(2, Play.Pos(NewPlayer.p).x, 1);
		Play.NoErrors();
	}

	[Fact]
	public void ASecondHardLoadDuringAPreloadPassReachesItsArea()
	{
		TwoAreas();
		// Area3 is loaded with 0.2 s fades and lands the player at x=2.
		FadeLoader.HardLoad("Area3", new Vector2(2, 0.9f), 0.2f, 0.2f);
		Host.Frames(2);
		// The pass is still loading Area3, and has dropped Area2, which was no longer queued.
		FadeLoader.HardLoad("Area2", new Vector2(-5, 0.9f), 0.2f, 0.2f);
		// The later request wins. The player ends at Area2's coordinates with control and a clear
		// fader, and nothing of Area3 is left.
		Host.Seconds(3);
		Assert.Equal("Area2", FadeLoader.activeScene);
		Assert.Equal(-5, Play.Pos(NewPlayer.p).x, 1);
		Assert.False(NewPlayer.p.disabled);
		Assert.Equal(0, FadeLoader.fl.fader.color.a);
		Assert.Null(GameObject.Find("Area3"));
		Play.NoErrors();
	}

	[Fact]
	public void RestartAllClearsTheStaticsAndBootsAgain()
	{
		TwoAreas();
		// One one-shot refreshes on screen change at x=5 and the other on scene load at x=-5.
		// Visiting both points uses them up before the restart.
		AudioOneShot screen = TriggerTests.On(TriggerTests.Trig<AudioOneShot>("Chirp", 5, 1, TriggerRefresh.OnScreenChange));
		AudioOneShot scene = TriggerTests.On(TriggerTests.Trig<AudioOneShot>("Hoot", -5, 1, TriggerRefresh.OnSceneLoad));
		Host.Frames(1);
		Play.Visit(NewPlayer.p, 5);
		Play.Visit(NewPlayer.p, -5);
		Assert.False(screen.gameObject.activeSelf || scene.gameObject.activeSelf);
		// These statics are set so the test can check that RestartAll resets them: openedDoors
		// back to "" and inDialogue back to false.
		MindDoor.openedDoors = "deb";
		PlayerStats.inDialogue = true;
		// Restarted while a HardLoad's preload pass and fade are running.
		FadeLoader.HardLoad("Area3", new Vector2(2, 0.9f), 0.2f, 0.2f);
		Host.Frames(1);
		FadeLoader.RestartAll();
		Host.Frames(1);
		Assert.Equal(Scenes.Menu, Play.Scene());
		Assert.Equal("", MindDoor.openedDoors);
		Assert.False(PlayerStats.inDialogue);
		Assert.Null(GameObject.Find("Player"));
		// After 0.3 s on the menu, Space starts a new run, which must reach the first area with
		// Area2 loaded again within 3 s.
		Host.Seconds(0.3f);
		Host.Press(KeyCode.Space);
		Host.Seconds(3);
		Assert.Equal(Scenes.FirstArea, FadeLoader.activeScene);
		Assert.True(NewPlayer.p);
		Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Area2").isLoaded);
		// The old run's triggers are not kept for the next refresh.
		foreach (string list in new[] { "sceneRefreshTriggers", "screenRefreshTriggers" })
			Assert.DoesNotContain(Play.Field<List<Trigger>>(FadeLoader.fl, list), t => !t);
		Play.NoErrors();
	}

	[Fact]
	public void SceneHandlerWaitsForTheAudioPoolBeforeSettingItsSnapshot()
	{
		Play.Area();
		// With the pool destroyed, the SceneHandler has no mixer to set a snapshot on when it
		// starts.
		Object.Destroy(AudioPool.ap.gameObject);
		Host.Frames(1);
		GameObject handler = Scenes.Make(Scenes.FirstArea, null);
		// The object stays inactive while snapshotName is set, so the value is in place before
		// activation.
		handler.SetActive(false);
		Scenes.Set(handler.AddComponent<SceneHandler>(), "snapshotName", Scenes.FirstArea);
		handler.SetActive(true);
		Host.Frames(2);
		AudioPool pool = Scenes.Make("AudioPool", null).AddComponent<AudioPool>();
		pool.master = new AudioMixer(Scenes.FirstArea);
		// The snapshot is not set in the frame the new pool appears; it is set one frame later.
		Assert.Null(pool.master.current);
		Host.Frames(1);
		Assert.Equal(Scenes.FirstArea, pool.master.current.name);
		Play.NoErrors();
	}
}
