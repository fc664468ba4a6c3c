/*
 * Drives a player through held and pressed keys and stepped frames, then checks position, Spine
 * animation names, collisions and the flags that block control. Each test builds its area with
 * Play.Area.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void PlayerRunsJumpsAndLandsOnGround()
	{
		NewPlayer p = Play.Area();
		var spine = p.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		float ground = Play.Pos(p).y;
		Assert.True(p.OnGround());
		Assert.Equal("Stand", spine.AnimationName);

		float x = Play.Pos(p).x;
		Host.Hold(KeyCode.RightArrow);
		Host.Frames(30);
		// Thirty frames of held right arrow must carry the player more than two units.
		Assert.True(Play.Pos(p).x > x + 2);
		Assert.Equal("Run", spine.AnimationName);
		Host.Release(KeyCode.RightArrow);

		Host.Press(KeyCode.Z);
		Host.Frames(10);
		Assert.True(p.jumping);
		Assert.True(Play.Pos(p).y > ground + 0.5f);
		Assert.Equal("Jump", spine.AnimationName);
		// Animation track 1 carries a second animation during the jump while the main track shows
		// "Jump".
		Assert.Equal("Y Bounce", spine.state.GetCurrent(1).AnimationName);

		Host.Seconds(1);
		Assert.False(p.jumping);
		Assert.True(p.OnGround());
		Assert.Equal(ground, Play.Pos(p).y, 2);
		Play.NoErrors();
	}
}

public class PlayerRuleTests
{
	[Fact]
	public void WallsStopThePlayerAndPlatformsLetThemUpThrough()
	{
		NewPlayer p = Play.Area();
		// Box takes a centre and a size, so the wall's left face is at 3 - 0.5 = 2.5. The expected
		// stop at x 2.1 leaves 0.4 between the player's centre and that face.
		Play.Box("Wall", new Vector2(3, 1), new Vector2(1, 4), "Ground");
		Host.Hold(KeyCode.RightArrow);
		Host.Frames(60);
		Host.Release(KeyCode.RightArrow);
		Assert.Equal(2.1f, Play.Pos(p).x, 1);

		Play.Box("Platform", new Vector2(0, 1.2f), new Vector2(3, 0.2f), "Platform");
		// The platform spans y 1.1 to 1.3, so a player at 0.9 starts beneath it. The jump has to
		// pass up through its underside and land 0.9 above its top, at 2.2.
		p.Teleport(new Vector3(0, 0.9f, 0));
		Host.Frames(5);
		Host.Press(KeyCode.Z);
		Host.Seconds(1);
		Assert.Equal(2.2f, Play.Pos(p).y, 2);
		Assert.True(p.OnGround());

		// A body that collides with every layer lands on a platform too.
		Play.Box("Ledge", new Vector2(-10, 2), new Vector2(3, 0.2f), "Platform");
		PhysicsBase pb = Play.Prop<PhysicsBase>("Crate", new Vector2(-10, 4));
		pb.mask = -1;
		pb.maxFall = 15;
		pb.gameObject.SetActive(true);
		Host.Seconds(1);
		// The ledge top is at 2.1, so the crate settles half a unit above it, at 2.6.
		Assert.Equal(2.6f, Play.Pos(pb).y, 1);
		Play.NoErrors();
	}

	[Fact]
	public void AFallBelowTheScreenPutsThePlayerBackAboveIt()
	{
		NewPlayer p = Play.Area();
		p.Teleport(new Vector3(-10, -31, 0));
		Host.Frames(2);
		// Five units above the active ScreenBox, which stands at the origin.
		Assert.Equal(-10, Play.Pos(p).x);
		Assert.InRange(Play.Pos(p).y, 4.9f, 5);
	}

	[Fact]
	public void NoMoveWhileDisabledOrInDialogue()
	{
		NewPlayer p = Play.Area();
		p.disabled = true;
		Host.Hold(KeyCode.RightArrow);
		Host.Frames(30);
		Assert.Equal(0, Play.Pos(p).x, 3);

		p.disabled = false;
		PlayerStats.inDialogue = true;
		// The x is read only after thirty more frames with the right arrow still held, so the
		// check covers frames where dialogue is already in force.
		Host.Frames(30);
		float x = Play.Pos(p).x;
		Host.Frames(30);
		Assert.Equal(x, Play.Pos(p).x, 3);
		Assert.Equal("Stand", p.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().AnimationName);
	}
}
