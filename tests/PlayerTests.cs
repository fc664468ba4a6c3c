using StandIn;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void J03_PlayerRunsJumpsAndLandsOnGround()
	{
		NewPlayer p = Play.Area();
		var spine = p.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		float ground = Play.Pos(p).y;
		Assert.True(p.OnGround());
		Assert.Equal("Stand", spine.AnimationName);

		float x = Play.Pos(p).x;
		Host.Hold(KeyCode.RightArrow);
		Host.Frames(30);
		Assert.True(Play.Pos(p).x > x + 2);
		Assert.Equal("Run", spine.AnimationName);
		Host.Release(KeyCode.RightArrow);

		Host.Press(KeyCode.Z);
		Host.Frames(10);
		Assert.True(p.jumping);
		Assert.True(Play.Pos(p).y > ground + 0.5f);
		Assert.Equal("Jump", spine.AnimationName);
		Assert.Equal("Y Bounce", spine.state.GetCurrent(1).AnimationName);

		Host.Seconds(1);
		Assert.False(p.jumping);
		Assert.True(p.OnGround());
		Assert.Equal(ground, Play.Pos(p).y, 2);
		Play.NoErrors();
	}
}
