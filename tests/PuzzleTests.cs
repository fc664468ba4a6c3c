/*
 * Tests the piano, the mind-door letter sequence with its mega door, button, trap door and
 * doorbell, and the sword overlay. Helpers build each prop with private fields set through
 * Scenes.Set, or by reflection, before it is activated. PressAt and Quick move the player onto a
 * prop and press Space. The mind-door checks read the static MindDoor.openedDoors, which collects
 * the letters entered from press to press.
 */
using System;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PuzzleTests
{
	/// <summary>
	/// Each sprite is named by prefix plus index, so "action " with 4 gives "action 0" to "action
	/// 3", and a test can tell by name which one is shown.
	/// </summary>
	static Sprite[] Sprites(string prefix, int n) { return Enumerable.Range(0, n).Select(i => new Sprite(prefix + i, 1, 1)).ToArray(); }

	static PianoHandler Piano()
	{
		PianoHandler piano = Scenes.Make("Piano Keys", null).AddComponent<PianoHandler>();
		Image[] keys = Enumerable.Range(0, 7).Select(i => Scenes.Make("Key " + i, piano.gameObject, typeof(Image)).GetComponent<Image>()).ToArray();
		foreach (Image k in keys) k.gameObject.SetActive(false);
		// ImageContainer is a private nested type, so the prompt array is built by reflection. It
		// holds one container for each of the four control types, each with seven sprites named
		// from the control type and key index, such as "PC key 0".
		Type container = typeof(PianoHandler).GetNestedType("ImageContainer", BindingFlags.NonPublic);
		Array prompts = Array.CreateInstance(container, 4);
		for (int i = 0; i < 4; i++)
		{
			object c = Activator.CreateInstance(container);
			Scenes.Set(c, "images", Sprites(((InputHandler.ControlType)i) + " key ", 7));
			prompts.SetValue(c, i);
		}
		Scenes.Set(piano, "keys", keys);
		Scenes.Set(piano, "allPrompts", prompts);
		// Seven clips, "note a" to "note g", one per key in order, so key C is index 2.
		Scenes.Set(piano, "notes", "abcdefg".Select(n => Play.Clip("note " + n)).ToArray());
		// A song is written as its item name and its notes; playing c, a, b in turn is expected to
		// grant "lullaby".
		Scenes.Set(piano, "songs", new System.Collections.Generic.List<string> { "lullaby: cab" });
		return piano;
	}

	[Fact]
	public void PianoKeysPlayNotesAndASongGivesItsItem()
	{
		NewPlayer p = Play.Area();
		PianoHandler piano = Piano();
		GameObject trigger = Scenes.Make("Piano", null);
		trigger.SetActive(false);
		Scenes.Set(trigger.AddComponent<PianoTrigger>(), "range", 1.5f);
		trigger.transform.position = new Vector3(5, 1, 0);
		trigger.SetActive(true);
		Host.Frames(2);
		Animator icon = trigger.GetComponentInChildren<Animator>();
		Assert.True(icon.GetBool("Hidden"));
		// The trigger at x 5 has range 1.5, so x 4.5 is in range and the interaction icon shows.
		p.Teleport(new Vector3(4.5f, 0.9f, 0));
		Host.Frames(1);
		Assert.False(icon.GetBool("Hidden"));

		Host.Press(KeyCode.Space);
		Assert.True(PianoHandler.pianoActive);
		Assert.True(PlayerStats.inDialogue);
		Image key = piano.transform.GetChild(0).GetComponent<Image>();
		Assert.True(key.gameObject.activeSelf);
		Assert.Equal("PC key 0", key.sprite.name);

		Host.Frames(1);
		Host.Hold(KeyCode.C);
		Host.Frames(1);
		Assert.True(Play.Sounding("note c"));
		Image c = piano.transform.GetChild(2).GetComponent<Image>();
		// A held key shrinks to 0.8 and its red drops to 0.5; releasing it restores scale 1.
		Assert.Equal(0.8f, c.transform.localScale.x, 3);
		Assert.Equal(0.5f, c.color.r);
		Host.Release(KeyCode.C);
		Host.Frames(1);
		Assert.Equal(1, c.transform.localScale.x);
		Host.Press(KeyCode.A);
		Assert.False(PlayerStats.Instance.GetItem("lullaby"));
		Host.Press(KeyCode.B);
		Assert.True(PlayerStats.Instance.GetItem("lullaby"));

		Host.Press(KeyCode.Escape);
		Assert.False(PianoHandler.pianoActive);
		Assert.False(PlayerStats.inDialogue);
		Assert.False(key.gameObject.activeSelf);
		Play.NoErrors();
	}

	static MindDoor Door(string letter, float x, Animator parent)
	{
		MindDoor door = Play.Prop<MindDoor>("Door " + letter, new Vector2(x, 1), typeof(Animator), typeof(SpriteRenderer));
		Scenes.Set(door, "letter", letter);
		Scenes.Set(door, "triggerRange", 1f);
		Scenes.Set(door, "parentDoor", parent);
		Scenes.Set(door, "triggerAnim", new AnimValue { valueName = "Right", type = AnimValue.valueType.Trigger });
		Scenes.Set(door, "resetAnim", new AnimValue { valueName = "Reset", type = AnimValue.valueType.Trigger });
		Scenes.Set(door, "wrongAnim", new AnimValue { valueName = "Wrong", type = AnimValue.valueType.Trigger });
		Scenes.Set(door, "doorbellSound", Play.Clip("bell " + letter));
		Scenes.Set(door, "finalDoorbell", Play.Clip("chime"));
		door.gameObject.SetActive(true);
		return door;
	}

	/// <summary>
	/// Quick presses Space and returns at once, while PressAt then waits 1.6 seconds. The door test
	/// uses Quick to press a second door right after the first.
	/// </summary>
	static void Quick(NewPlayer p, Component c)
	{
		p.Teleport(new Vector3(c.transform.position.x, 0.9f, 0));
		Host.Frames(1);
		Host.Press(KeyCode.Space);
	}

	static void PressAt(NewPlayer p, Component c)
	{
		p.Teleport(new Vector3(c.transform.position.x, 0.9f, 0));
		Host.Frames(1);
		Host.Press(KeyCode.Space);
		Host.Seconds(1.6f);
	}

	[Fact]
	public void MindDoorsTakeTheSequenceAndTheButtonOpensTheMegaDoor()
	{
		NewPlayer p = Play.Area();
		Animator mega = Scenes.Make("Mega Door", null, typeof(Animator)).GetComponent<Animator>();
		// The doors stand two units apart with a trigger range of 1, so a player moved onto one is
		// in range of that door alone.
		MindDoor d = Door("d", 2, mega), e = Door("e", 4, mega), b = Door("b", 6, mega), a = Door("a", 8, mega);
		Host.Frames(1);
		PressAt(p, d);
		Assert.Equal("d", MindDoor.openedDoors);
		Assert.True(d.GetComponent<Animator>().GetBool("Right"));
		Quick(p, a);
		// A wrong letter empties the sequence at once and plays Wrong on that door; a frame later
		// the door already opened gets Reset.
		Assert.Equal("", MindDoor.openedDoors);
		Assert.True(a.GetComponent<Animator>().GetBool("Wrong"));
		Host.Frames(1);
		Assert.True(d.GetComponent<Animator>().GetBool("Reset"));
		Quick(p, d);
		Assert.Equal("d", MindDoor.openedDoors);
		Quick(p, a);
		// Pressed straight after d with no wait, a is not added, so the sequence stays "d".
		Assert.Equal("d", MindDoor.openedDoors);

		Host.Seconds(1.6f);
		// The wait lets the earlier press settle. Then e, b, a, b after d make "debab", and the
		// next doorbell event plays the final chime and sets Peak on the mega door.
		foreach (MindDoor door in new[] { e, b, a, b })
			PressAt(p, door);
		Assert.Equal("debab", MindDoor.openedDoors);
		Host.AnimationEvent(b.gameObject, "PlayDoorbell");
		Assert.True(Play.Sounding("chime"));
		Assert.True(mega.GetBool("Peak"));
		// The player still stands at b's x of 6, four units from d, and d's doorbell stays silent;
		// moved to x 2 beside d, the same event sounds.
		Host.AnimationEvent(d.gameObject, "PlayDoorbell");
		Assert.False(Play.Sounding("bell d"));
		p.Teleport(new Vector3(2, 0.9f, 0));
		Host.Frames(1);
		Host.AnimationEvent(d.gameObject, "PlayDoorbell");
		Assert.True(Play.Sounding("bell d"));

		MegaDoorButton button = MegaButton(mega, new Vector2(10, 1));
		PressAt(p, button);
		Assert.True(mega.GetBool("Open"));
		Assert.True(p.disabled);
		Assert.Equal("", MindDoor.openedDoors);

		GameObject mark = Scenes.Make("Mark", null);
		var teleporter = Scenes.Make("Teleporter", null).AddComponent<MegaDoorTeleporter>();
		Scenes.Set(teleporter, "targets", new[] { mark.transform });
		Host.AnimationEvent(teleporter.gameObject, "TeleportPlayer");
		Assert.False(p.disabled);
		Assert.Equal(Play.Pos(p), mark.transform.position);
		Play.NoErrors();
	}

	static MegaDoorButton MegaButton(Animator mega, Vector2 at)
	{
		// The trap door gets a child Stepper so stepping on it can be tested, and the drop
		// platform starts at (12, 3) so its fall and return can be measured.
		MegaDoorButton button = Play.Prop<MegaDoorButton>("Button", at, typeof(Animator));
		Animator trap = Scenes.Make("Trap Door", null, typeof(Animator)).GetComponent<Animator>();
		Scenes.Make("Trap Step", trap.gameObject, typeof(Stepper));
		GameObject platform = Scenes.Make("Drop Platform", null);
		platform.transform.position = new Vector3(12, 3, 0);
		Scenes.Set(button, "triggerRange", 1f);
		Scenes.Set(button, "megaDoorAnim", mega);
		Scenes.Set(button, "trapDoor", trap);
		Scenes.Set(button, "platform", platform.transform);
		button.gameObject.SetActive(true);
		Host.Frames(1);
		return button;
	}

	[Fact]
	public void AWrongButtonPressOpensTheTrapDoorUntilTheNextScreen()
	{
		NewPlayer p = Play.Area();
		Play.SecondScreen();
		Animator mega = Scenes.Make("Mega Door", null, typeof(Animator)).GetComponent<Animator>();
		MegaDoorButton button = MegaButton(mega, new Vector2(10, 1));
		Animator trap = GameObject.Find("Trap Door").GetComponent<Animator>();
		Transform platform = GameObject.Find("Drop Platform").transform;
		// This press counts as wrong: the mega door stays shut, the trap door opens and the button
		// plays Wrong.
		PressAt(p, button);
		Assert.False(mega.GetBool("Open"));
		Assert.True(trap.GetBool("Open"));
		Assert.True(button.GetComponent<Animator>().GetBool("Wrong"));
		// Shake is cleared first, so the assertion passes only if the step sets it again.
		trap.ResetTrigger("Shake");
		trap.GetComponentInChildren<Stepper>().TriggerStep();
		Assert.True(trap.GetBool("Shake"));

		Host.AnimationEvent(button.gameObject, "DropPlatform");
		Host.Seconds(2);
		// Two seconds after the DropPlatform event the platform stands ten units lower, at y -7.
		Assert.Equal(new Vector3(12, -7, 0), platform.position);
		// x 40 is on the second screen; moving there closes the trap and returns the platform to
		// (12, 3).
		p.Teleport(new Vector3(40, 0.9f, 0));
		Host.Frames(3);
		Assert.False(trap.GetBool("Open"));
		Assert.Equal(new Vector3(12, 3, 0), platform.position);

		GameObject bell = Scenes.Make("Bell", null, typeof(AnimatorFunctions), typeof(DoorbellSound));
		Scenes.Set(bell.GetComponent<AnimatorFunctions>(), "audioClip1", Play.Clip("buzz"));
		Scenes.Set(bell.GetComponent<AnimatorFunctions>(), "audioClip4", Play.Clip("ding"));
		Host.Frames(1);
		bell.GetComponent<DoorbellSound>().PlayDoorbellSound();
		Assert.True(Play.Sounding("buzz"));
		// The doorbell plays audioClip1 until openedDoors equals MindDoor.sequence, then
		// audioClip4.
		MindDoor.openedDoors = MindDoor.sequence;
		bell.GetComponent<DoorbellSound>().PlayDoorbellSound();
		Assert.True(Play.Sounding("ding"));
		Play.NoErrors();
	}

	[Fact]
	public void TheOverlayFadesInHoldsPlayAndFadesOutOnAButton()
	{
		NewPlayer p = Play.Area();
		OverlayTrigger t = Play.Prop<OverlayTrigger>("Sword Sign", new Vector2(3, 1));
		Scenes.Set(t, "triggerRange", 1.5f);
		Scenes.Set(t, "overlayImage", new Sprite("sword art", 1, 1));
		Scenes.Set(t, "actionIcons", Sprites("action ", 4));
		Scenes.Set(t.GetComponent<SwordOverlay>(), "activateSound", Play.Clip("shing"));
		t.gameObject.SetActive(true);
		Host.Frames(1);
		p.Teleport(new Vector3(2.5f, 0.9f, 0));
		Host.Frames(1);
		Host.Press(KeyCode.Space);
		Image overlay = FadeLoader.fl.canvas.Find("Overlay").GetComponent<Image>();
		Assert.True(overlay.gameObject.activeSelf);
		Assert.Equal("sword art", overlay.sprite.name);
		Assert.Equal("action 2", GameObject.Find("tempIcon").GetComponent<Image>().sprite.name);
		Assert.True(PlayerStats.inDialogue);
		Host.Seconds(0.6f);
		// The fade-in is about half done at 0.6 s and complete by 1.1 s.
		Assert.InRange(overlay.color.a, 0.5f, 0.7f);
		Assert.True(Play.Sounding("shing"));
		Host.Seconds(0.5f);
		Assert.Equal(1, overlay.color.a);

		Host.Press(KeyCode.Z);
		Host.Seconds(0.4f);
		// After Z the fade-out is about half done at 0.4 s. By 0.8 s the overlay is off, the
		// temporary icon is gone and dialogue has ended.
		Assert.InRange(overlay.color.a, 0.4f, 0.6f);
		Host.Seconds(0.4f);
		Assert.False(overlay.gameObject.activeSelf);
		Assert.Null(GameObject.Find("tempIcon"));
		Assert.False(PlayerStats.inDialogue);

		GameObject sword = Scenes.Make("Sword Pickup", null, typeof(SwordOverlay), typeof(TriggerSword));
		Scenes.Set(sword.GetComponent<TriggerSword>(), "image", new Sprite("sword get", 1, 1));
		Scenes.Set(sword.GetComponent<TriggerSword>(), "attackIcons", Sprites("attack ", 4));
		Host.Frames(1);
		// Called directly, StartOverlay gives the sword both as the player's flag and as an
		// inventory item, and shows the third attack icon.
		sword.GetComponent<TriggerSword>().StartOverlay();
		Assert.True(p.hasSword);
		Assert.True(PlayerStats.Instance.GetItem("sword"));
		Assert.Equal("attack 2", GameObject.Find("tempIcon").GetComponent<Image>().sprite.name);
		Play.NoErrors();
	}
}
