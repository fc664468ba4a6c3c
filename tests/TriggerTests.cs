/*
 * Tests the Trigger family: firing when the player comes in range, how each refresh mode brings a
 * trigger back, and what sound, animation, intro, glow, reveal and phase triggers do once fired.
 * Trig builds a prop at height 1 with its range and refresh mode without activating it, and On
 * activates it, so fields set in between are in place first. Play.Visit moves the player to an x;
 * AreaTests.TwoAreas builds areas through a callback.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TriggerTests
{
	internal static T Trig<T>(string name, float x, float range, TriggerRefresh refresh, params System.Type[] more) where T : Trigger
	{
		T t = Play.Prop<T>(name, new Vector2(x, 1), more);
		Scenes.Set(t, "triggerRange", range);
		t.refresh = refresh;
		return t;
	}

	internal static T On<T>(T t) where T : Component
	{
		t.gameObject.SetActive(true);
		return t;
	}

	[Fact]
	public void TriggersFireInRangeAndComeBackByTheirRefreshMode()
	{
		NewPlayer p = Play.Area();
		Play.SecondScreen();
		// The triggers stand three units apart with range 1, so each visit reaches only one.
		AudioOneShot screen = On(Trig<AudioOneShot>("Screen", 5, 1, TriggerRefresh.OnScreenChange));
		AudioOneShot permanent = On(Trig<AudioOneShot>("Permanent", 8, 1, TriggerRefresh.Permanent));
		AudioOneShot persistent = On(Trig<AudioOneShot>("Persistent", 11, 1, TriggerRefresh.Persistent));
		Scenes.Set(persistent, "sound", Play.Clip("hum", 10));
		AudioOneShot elsewhere = Trig<AudioOneShot>("Elsewhere", 14, 1, TriggerRefresh.OnSceneLoad);
		// Moved to the scene root before activation, this OnSceneLoad trigger is expected to stay
		// active after the visit.
		elsewhere.transform.SetParent(null, true);
		On(elsewhere);
		Host.Frames(1);

		p.disabled = true;
		// A disabled player fires nothing; once enabled, the same visit does.
		Play.Visit(p, 5);
		Assert.True(screen.gameObject.activeSelf);
		p.disabled = false;
		Play.Visit(p, 5);
		Assert.False(screen.gameObject.activeSelf);
		Play.Visit(p, 8);
		Assert.False(permanent.gameObject.activeSelf);
		// A fired permanent trigger turns itself off and is recorded in PlayerStats.
		Assert.True(PlayerStats.FindTrigger(permanent));
		Play.Visit(p, 11, 3);
		Assert.True(persistent.gameObject.activeSelf);
		// A persistent trigger stays active and fires on each of three visits, leaving three hum
		// sources.
		Assert.Equal(3, Play.Sources("hum").Length);
		Play.Visit(p, 14);
		Assert.True(elsewhere.gameObject.activeSelf);

		// Going to x 30 and back to 0 changes screens, so the OnScreenChange trigger is active
		// again, while the recorded permanent one turns off as soon as it is re-enabled.
		Play.Visit(p, 30, 3);
		Play.Visit(p, 0, 3);
		Assert.True(screen.gameObject.activeSelf);
		permanent.gameObject.SetActive(true);
		Assert.False(permanent.gameObject.activeSelf);
		Play.NoErrors();
	}

	[Fact]
	public void PermanentTriggersAtOneSpotInTwoAreasFireEachInItsOwnArea()
	{
		var chimes = new Dictionary<string, AudioOneShot>();
		AreaTests.TwoAreas((name, root) =>
		{
			GameObject g = Scenes.Make("Chime", root.transform.Find("Screen/Layer").gameObject);
			g.transform.position = new Vector3(-14, 1, 0);
			// The callback runs for each area, keeping one chime per area name at the same spot, x
			// -14.
			AudioOneShot chime = chimes[name] = g.AddComponent<AudioOneShot>();
			Scenes.Set(chime, "triggerRange", 1f);
			chime.refresh = TriggerRefresh.Permanent;
		});
		NewPlayer p = NewPlayer.p;
		Play.Visit(p, -14);
		Assert.False(chimes[Scenes.FirstArea].gameObject.activeSelf);

		p.Teleport(new Vector3(9.5f, 0.9f, 0));
		Host.Seconds(2);
		Assert.Equal("Area2", FadeLoader.activeScene);
		Assert.True(chimes["Area2"].gameObject.activeInHierarchy);
		Play.Visit(p, -14);
		Assert.False(chimes["Area2"].gameObject.activeSelf);
		// A count of two shows each area's chime was recorded separately.
		Assert.Equal(2, Play.Field<List<string>>(PlayerStats.Instance, "activatedSceneTriggers").Count);
		Play.NoErrors();
	}

	[Fact]
	public void FiredPermanentTriggersShowTheirEndWhenTheirAreaIsBuiltAgain()
	{
		AnimationTrigger lamp = null;
		RevealTrigger wall = null;
		AreaTests.TwoAreas((name, root) =>
		{
			if (name != "Area2") return;
			GameObject layer = root.transform.Find("Screen/Layer").gameObject;
			lamp = Scenes.Make("Lamp", layer, typeof(Animator)).AddComponent<AnimationTrigger>();
			lamp.transform.position = new Vector3(-12, 1, 0);
			lamp.refresh = TriggerRefresh.Permanent;
			wall = Scenes.Make("Fake Wall", layer, typeof(SpriteRenderer)).AddComponent<RevealTrigger>();
			wall.transform.position = new Vector3(-14, 1, 0);
			Scenes.Set(wall, "triggerRange", 1f);
			wall.refresh = TriggerRefresh.Permanent;
		});
		NewPlayer.p.Teleport(new Vector3(9.5f, 0.9f, 0));
		Host.Seconds(2);
		// The lamp is fired by a call and the wall by a visit, both in Area2.
		lamp.TriggerAnimation();
		Play.Visit(NewPlayer.p, -14);
		Assert.True(lamp.GetComponent<Animator>().GetBool("Active"));

		// Area3 is no neighbour of Area2, so Area2 is dropped and built anew on the way back.
		FadeLoader.HardLoad("Area3", new Vector2(2, 0.9f), 0.2f, 0.2f);
		Host.Seconds(2);
		AnimationTrigger old = lamp;
		FadeLoader.HardLoad("Area2", new Vector2(0, 0.9f), 0.2f, 0.2f);
		Host.Seconds(2);
		// The callback runs again when Area2 is rebuilt and points lamp and wall at the new
		// objects, so NotSame proves a rebuild. The new lamp starts in its end state and the wall
		// fully transparent.
		Assert.NotSame(old, lamp);
		Assert.Equal("Animation", lamp.GetComponent<Animator>().state);
		Assert.Equal(0, wall.GetComponent<SpriteRenderer>().color.a);
		Play.NoErrors();
	}

	[Fact]
	public void AnimationTriggersFireOnActionOrWhenCalledAndShowTheirEndOnReentry()
	{
		NewPlayer p = Play.Area();
		AnimationTrigger lamp = Trig<AnimationTrigger>("Lamp", 5, 1.5f, TriggerRefresh.Permanent, typeof(Animator));
		lamp.allowPlayerActivation = true;
		On(lamp);
		AnimationTrigger gate = Trig<AnimationTrigger>("Gate", 20, 1, TriggerRefresh.OnSceneLoad, typeof(Animator));
		gate.triggerValues.Add(new AnimValue { valueName = "Speed", type = AnimValue.valueType.Float, fValue = 2 });
		gate.triggerValues.Add(new AnimValue { valueName = "Stage", type = AnimValue.valueType.Int, iValue = 3 });
		On(gate);
		Host.Frames(1);
		Animator icon = Play.Field<Animator>(lamp, "interact");

		Play.Visit(p, 5);
		Assert.False(icon.GetBool("Hidden"));
		Assert.False(lamp.GetComponent<Animator>().GetBool("Active"));
		Host.Press(KeyCode.Space);
		Assert.True(lamp.GetComponent<Animator>().GetBool("Active"));
		Assert.True(icon.GetBool("Press"));
		// With allowPlayerActivation the lamp waits for Space instead of firing on entry, and
		// stays enabled after firing.
		Assert.True(lamp.enabled);

		gate.TriggerAnimation();
		Host.Frames(1);
		Assert.Equal(2, gate.GetComponent<Animator>().GetFloat("Speed"));
		// Each extra AnimValue is applied by its type: Speed as float 2, Stage as int 3.
		Assert.Equal(3, gate.GetComponent<Animator>().GetInteger("Stage"));

		lamp.gameObject.SetActive(false);
		lamp.gameObject.SetActive(true);
		Assert.Equal("Animation", lamp.GetComponent<Animator>().state);
		// Turning the fired permanent lamp off and on puts its animator in "Animation" at time 1,
		// its end.
		Assert.Equal(1, lamp.GetComponent<Animator>().stateTime);
		Play.NoErrors();
	}

	[Fact]
	public void SoundTriggersPlayLoopsZonesAndOneShots()
	{
		NewPlayer p = Play.Area();
		AudioLoop wind = Trig<AudioLoop>("Wind", 5, 1, TriggerRefresh.OnSceneLoad);
		Scenes.Set(wind, "sound", Play.Clip("wind", 10));
		Scenes.Set(wind, "soundName", "wind");
		Scenes.Set(wind, "endVol", 1f);
		Scenes.Set(wind, "transitionTime", 1f);
		On(wind);
		AudioLoop river = Trig<AudioLoop>("River", 15, 4, TriggerRefresh.Persistent);
		Scenes.Set(river, "sound", Play.Clip("river", 10));
		Scenes.Set(river, "soundName", "river");
		Scenes.Set(river, "endVol", 0.8f);
		On(river);
		AudioOneShot bell = Trig<AudioOneShot>("Bell", -5, 1, TriggerRefresh.OnSceneLoad);
		Scenes.Set(bell, "sound", Play.Clip("bell", 10));
		Scenes.Set(bell, "volume", 0.5f);
		Scenes.Set(bell, "pan", true);
		On(bell);
		Host.Frames(1);

		Play.Visit(p, 5);
		// The wind fades over 1 s to volume 1, so halfway through it is near 0.5.
		Host.Seconds(0.5f);
		AudioSource w = Play.Sources("wind").Single();
		Assert.True(w.loop);
		Assert.InRange(w.volume, 0.4f, 0.6f);
		Play.Visit(p, 13);
		// The river has range 4 and volume 0.8, and both readings fit 0.8 × (1 − distance / 4): 2
		// units away gives 0.4, 1 unit gives 0.6.
		Assert.Equal(0.4f, Play.Sources("river").Single().volume, 2);
		Play.Visit(p, 14);
		Assert.Equal(0.6f, Play.Sources("river").Single().volume, 2);
		Play.Visit(p, -5);
		AudioSource b = Play.Sources("bell").Single();
		Assert.Equal(0.5f, b.volume);
		Assert.True(b.panStereo < 0);
		Play.NoErrors();
	}

	[Fact]
	public void ALevelIntroDropsInHoldsAndLeavesOneAtATime()
	{
		NewPlayer p = Play.Area();
		LevelIntro forest = Trig<LevelIntro>("Forest", 5, 1, TriggerRefresh.OnSceneLoad);
		Scenes.Set(forest, "levelName", "Forest");
		On(forest);
		LevelIntro lake = Trig<LevelIntro>("Lake", 7, 1, TriggerRefresh.OnSceneLoad);
		Scenes.Set(lake, "levelName", "Lake");
		On(lake);
		Host.Frames(1);
		RectTransform box = FadeLoader.fl.canvas.Find("PopUpBox").GetComponent<RectTransform>();
		Text text = box.Find("NewLevelText").GetComponent<Text>();

		Play.Visit(p, 5);
		Assert.True(box.gameObject.activeSelf);
		// The box drops in from above: just after the visit its y is between 50 and 100, and 1.5 s
		// later it rests at -150.
		Assert.InRange(box.anchoredPosition.y, 50, 100);
		Host.Seconds(1.5f);
		Assert.Equal(-150, box.anchoredPosition.y, 1);
		Play.Visit(p, 7);
		// A second intro reached while the first is showing leaves the box and the "Forest" text
		// alone, and the box leaves upward to 150 or more only 4.5 s later.
		Assert.Equal(-150, box.anchoredPosition.y, 1);
		Assert.Equal("Forest", text.text);
		Host.Seconds(1.5f);
		Assert.Equal(-150, box.anchoredPosition.y, 1);
		Host.Seconds(3);
		Assert.True(box.anchoredPosition.y >= 150);
		Play.NoErrors();
	}

	[Fact]
	public void VisualTriggersGlowRevealAnimateAndChangePhases()
	{
		NewPlayer p = Play.Area();
		// The Dark trigger turns this child glow off and the Light trigger, with setGlow, turns it
		// back on.
		GameObject glow = Scenes.Make("Round Glow", p.gameObject);
		PlayerGlow off = Trig<PlayerGlow>("Dark", 5, 1, TriggerRefresh.OnSceneLoad);
		On(off);
		PlayerGlow on = Trig<PlayerGlow>("Light", 8, 1, TriggerRefresh.OnSceneLoad);
		Scenes.Set(on, "setGlow", true);
		On(on);
		RevealTrigger wall = On(Trig<RevealTrigger>("Fake Wall", 11, 1, TriggerRefresh.OnSceneLoad, typeof(SpriteRenderer)));
		RandomAnim never = Trig<RandomAnim>("Never", 14, 1, TriggerRefresh.OnSceneLoad, typeof(Animator));
		never.chanceForAnimation = 0;
		never.triggerValues.Add(new AnimValue { valueName = "Blink", type = AnimValue.valueType.Trigger });
		On(never);
		RandomAnim camera = Trig<RandomAnim>("Watcher", 40, 0, TriggerRefresh.OnSceneLoad, typeof(Animator));
		camera.onCameraEnter = true;
		camera.triggerValues.Add(new AnimValue { valueName = "Blink", type = AnimValue.valueType.Trigger });
		On(camera);
		PhaseChanger phases = Trig<PhaseChanger>("Phases", 17, 1, TriggerRefresh.OnSceneLoad);
		for (int i = 0; i < 2; i++)
		{
			var list = new PhaseChanger.PhaseList();
			list.objects.Add(Scenes.Make("Phase " + i, null));
			Scenes.Make("Kid " + i, list.objects[0]);
			phases.phases.Add(list);
		}
		phases.doors.Add(never);
		On(phases);
		Host.Frames(1);
		// The PhaseChanger starts at phase 0 and shows only that phase's objects; GameObject.Find
		// sees only active objects, so it tells which kid is shown. It also sets each listed
		// door's chance: 0.25 at phase 0, 0.5 at phase 1.
		Assert.Equal(0, phases.phase);
		Assert.True(GameObject.Find("Kid 0"));
		Assert.False(GameObject.Find("Kid 1"));
		Assert.Equal(0.25f, never.chanceForAnimation);
		// The chance goes back to 0 so the visit to "Never" can't play Blink.
		never.chanceForAnimation = 0;

		Play.Visit(p, 5);
		Assert.False(glow.activeSelf);
		Play.Visit(p, 8);
		Assert.True(glow.activeSelf);
		Play.Visit(p, 11);
		Host.Seconds(0.5f);
		// The reveal brings the wall's alpha to about half by 0.5 s and to 0 by 1.1 s.
		Assert.InRange(wall.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
		Host.Seconds(0.6f);
		Assert.Equal(0, wall.GetComponent<SpriteRenderer>().color.a);
		Play.Visit(p, 14);
		Assert.False(never.GetComponent<Animator>().GetBool("Blink"));
		// Fired with a chance of 0, it plays no Blink and is expected to be disabled afterwards.
		Assert.False(never.enabled);
		Play.Visit(p, 17);
		Assert.Equal(1, phases.phase);
		Assert.False(GameObject.Find("Kid 0"));
		Assert.True(GameObject.Find("Kid 1"));
		Assert.Equal(0.5f, never.chanceForAnimation);
		Play.Visit(p, 32);
		// The watcher has range 0 and onCameraEnter, and the player at x 32 is eight units away,
		// so its Blink comes from entering the camera's view.
		Assert.True(camera.GetComponent<Animator>().GetBool("Blink"));
		Play.NoErrors();
	}
}
