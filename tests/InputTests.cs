/*
 * Checks the input layer that scripts read instead of raw keys. It covers press, hold and release
 * edges, positive axis edges, and the switch of control scheme when joystick names change. It also
 * covers the older handler's restart, quit and idle rules. A Probe reads input inside each frame's
 * Update, so the recorded lists show what a script sees frame by frame.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

public class InputTests
{
	[Fact]
	public void KeyboardAndGamepadReadThroughOneApi()
	{
		Play.Area();
		var seen = new List<string>();
		// Each frame logs a press edge, every held frame, a release edge, and a positive vertical
		// edge with the plain axis value.
		Probe.Each(() =>
		{
			if (InputHandler.GetButton(Button.Action, ButtonState.Down)) seen.Add("down");
			if (InputHandler.GetButton(Button.Action)) seen.Add("held");
			if (InputHandler.GetButton(Button.Action, ButtonState.Up)) seen.Add("up");
			if (InputHandler.GetAxis(Axis.Vertical, AxisState.Positive) == 1) seen.Add("+" + InputHandler.GetAxis(Axis.Vertical));
		});
		Host.Frames(1);
		Host.Press(KeyCode.Space, 2);
		Host.Press(KeyCode.UpArrow, 2);
		// Space held 2 frames gives down and held, then held, then up on release. Up held 2 frames
		// logs +1 only once, so the positive state fires on the edge alone.
		Assert.Equal(new[] { "down", "held", "held", "up", "+1" }, seen);

		Spine.Skeleton icon = Object.Instantiate(InputHandler.interactPrefab).GetComponent<Spine.Unity.SkeletonAnimator>().skeleton;
		Assert.Equal("Action - PC", icon.skin.name);
		// Once a pad name appears, about two seconds later the control type and the prompt skin
		// both switch to match it.
		Host.SetJoysticks("Controller (Xbox One For Windows)");
		Host.Seconds(2.1f);
		Assert.Equal(InputHandler.ControlType.Xbox, InputHandler.control);
		Assert.Equal("Action - Xbox", icon.skin.name);

		seen.Clear();
		// On this pad, button b3 reads as Action, and axis a2 at -1 counts as a positive vertical
		// edge.
		Host.SetAxis("b3", 1);
		Host.SetAxis("a2", -1);
		Host.Frames(3);
		Assert.Equal(new[] { "down", "held", "+1", "held" }, seen);

		Host.SetJoysticks("Wireless Controller");
		Host.Seconds(2.1f);
		Assert.Equal(InputHandler.ControlType.PS4, InputHandler.control);
		// On the second pad, b1 reads as Jump and as raw A. A 0.1 tilt on a7 comes through raw as
		// Dx, but the Horizontal axis stays 0.
		Host.SetAxis("b1", 1);
		Host.SetAxis("a7", 0.1f);
		Host.Frames(2);
		Assert.True(InputHandler.GetButton(Button.Jump));
		Assert.True(InputHandler.GetButtonRaw("A"));
		Assert.Equal(0.1f, InputHandler.GetAxisRaw("Dx"));
		Assert.Equal(0, InputHandler.GetAxis(Axis.Horizontal));
		Play.NoErrors();
	}
}

public class InputRuleTests
{
	[Fact]
	public void TheKeyboardReadsAxisEdgesAtOnceAfterAGamepadThatWasThereAtStart()
	{
		Play.Fresh();
		// A pad present at boot sets that control type before the first frame. After it is
		// unplugged while up is held, the switch back to keyboard yields exactly one positive
		// edge.
		Host.SetJoysticks("Controller (Xbox One For Windows)");
		Host.Boot(Scenes.FirstArea);
		Host.Frames(1);
		Assert.Equal(InputHandler.ControlType.Xbox, InputHandler.control);
		int ups = 0;
		Probe.Each(() => { if (InputHandler.GetAxis(Axis.Vertical, AxisState.Positive) == 1) ups++; });
		Host.SetJoysticks();
		Host.Hold(KeyCode.UpArrow);
		Host.Seconds(2.1f);
		Assert.Equal(InputHandler.ControlType.PC, InputHandler.control);
		Assert.Equal(1, ups);
		Play.NoErrors();
	}
}

public class OldInputHandlerTests
{
	/// <summary>
	/// Adds an OldInputHandler to a fresh area and lets it start for one frame.
	/// </summary>
	static void AreaWithOldInput()
	{
		Play.Area();
		Scenes.Make("Old Input", null, typeof(OldInputHandler));
		Host.Frames(1);
	}

	[Fact]
	public void HeldStartOrCtrlSpaceRestartsAndEscapeQuits()
	{
		AreaWithOldInput();
		// Holding Start keeps the area at 2.9 seconds, and by 3.1 seconds the menu has loaded.
		Host.SetAxis("Start", 1);
		Host.Seconds(2.9f);
		Assert.Equal(Scenes.FirstArea, Play.Scene());
		Host.Seconds(0.2f);
		Assert.Equal(Scenes.Menu, Play.Scene());

		AreaWithOldInput();
		Host.Hold(KeyCode.LeftControl);
		Host.Press(KeyCode.Space);
		Assert.Equal(Scenes.Menu, Play.Scene());

		AreaWithOldInput();
		Host.Press(KeyCode.Escape);
		Assert.True(Host.Quit);
	}

	[Fact]
	public void IdleRestartsOnceOnlyAfterSomeInput()
	{
		AreaWithOldInput();
		// With 0.1 second frames, 125 idle seconds before any input restart nothing. After one
		// press, the menu comes between 119 and 121 idle seconds.
		Host.FrameTime = 0.1f;
		Host.Seconds(125);
		Assert.Equal(Scenes.FirstArea, Play.Scene());
		Host.Press(KeyCode.RightArrow);
		Host.Seconds(119);
		Assert.Equal(Scenes.FirstArea, Play.Scene());
		Host.Seconds(2);
		Assert.Equal(Scenes.Menu, Play.Scene());
	}

	[Fact]
	public void StaticGettersReadKeysOrThePad()
	{
		AreaWithOldInput();
		Host.Hold(KeyCode.LeftArrow);
		Host.Hold(KeyCode.W);
		Assert.True(OldInputHandler.GetLeft());
		Assert.True(OldInputHandler.GetUp());
		Assert.False(OldInputHandler.GetRight());

		// With a pad present, axis A at 1 reads as up, and as an up edge only in the frame it
		// changed.
		Host.SetJoysticks("pad");
		Host.SetAxis("A", 1);
		Host.Release(KeyCode.W);
		Host.Hold(KeyCode.DownArrow);
		Assert.True(OldInputHandler.GetUp());
		Assert.True(OldInputHandler.GetUpDown());
		Host.Frames(1);
		Assert.False(OldInputHandler.GetUpDown());
		// In dialogue a pad's up is the Vertical axis below the dead zone.
		PlayerStats.inDialogue = true;
		Host.SetAxis("A", 0);
		Assert.True(OldInputHandler.GetUp());
		Assert.False(OldInputHandler.GetDown());
	}
}
