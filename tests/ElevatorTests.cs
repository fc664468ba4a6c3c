/*
 * Builds an elevator prop and checks its travel between bottomY 0.75 and topY 5. The prop is a
 * moving platform with two gear children, a lever and three named blank clips. The tests read its
 * height and listen for those clips. Heard steps one frame at a time so that a clip that starts
 * and stops between two checks is still caught.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ElevatorTests
{
	static bool Heard(string clip, float seconds)
	{
		bool heard = false;
		// Runs seconds * 60 single frames, so 3 seconds gives 180 checks. The result stays true
		// once any frame has heard the clip.
		for (int i = 0; i < seconds * 60; i++)
		{
			Host.Frames(1);
			heard |= Play.Sounding(clip);
		}
		return heard;
	}


	static MovingPlatform Elevator()
	{
		MovingPlatform lift = Play.Prop<MovingPlatform>("Elevator", new Vector2(8, 0.75f), typeof(BoxCollider2D), typeof(Stepper));
		GameObject g = lift.gameObject;
		g.layer = LayerMask.NameToLayer("Ground");
		g.GetComponent<BoxCollider2D>().size = new Vector2(3, 0.5f);
		lift.topY = 5;
		lift.bottomY = 0.75f;
		foreach (string side in new[] { "Left", "Right" })
		{
			GameObject gear = Scenes.Make(side + " Gear", g, typeof(SpriteRenderer));
			gear.GetComponent<SpriteRenderer>().sprite = new Sprite("gear", 1, 1);
			Scenes.Make("Sparks", gear, typeof(ParticleSystem));
			if (side == "Left") lift.leftGear = gear.transform; else lift.rightGear = gear.transform;
		}
		GameObject lever = Scenes.Make("Lever", g, typeof(Animator));
		lever.transform.localPosition = new Vector3(0, 1, 0);
		// The lever stands 1 above the lift's centre at x 8 with a range of 2. The player placed
		// at x 6.5 is 1.5 to its left, inside that range.
		Scenes.Set(lever.AddComponent<Lever>(), "triggerRange", 2f);
		Scenes.Set(lift, "launching", Play.Clip("launch"));
		Scenes.Set(lift, "stop", Play.Clip("clunk"));
		Scenes.Set(lift, "squeak", Play.Clip("squeak"));
		// Play.Prop built the object inactive, so activating it last lets every component start
		// with the fields set above already in place.
		g.SetActive(true);
		Host.Frames(1);
		return lift;
	}

	[Fact]
	public void TheLeverReleasesTheElevatorAndLandingOnItDropsIt()
	{
		NewPlayer p = Play.Area();
		p.hasSword = true;
		MovingPlatform lift = Elevator();
		Transform gear = lift.leftGear;
		Assert.True(lift.GetComponentInChildren<Lever>().isElevator);
		p.Teleport(new Vector3(6.5f, 0.9f, 0));
		Host.Frames(2);
		// With the sword, X works the lever. The launch clip and Direction 1 show the lift
		// starting up, the clunk shows it stopping near topY, and the gear has turned.
		Host.Press(KeyCode.X);
		Host.Frames(2);
		Assert.True(Play.Sounding("launch"));
		Assert.Equal(1, lift.GetComponentInChildren<Animator>().GetInteger("Direction"));
		Assert.True(Heard("clunk", 3));
		Assert.Equal(5, Play.Pos(lift).y, 1);
		Assert.NotEqual(0, gear.localEulerAngles.z);

		// Dropping the player onto the lift at the top lowers it to about 3.5 with the squeak, and
		// the player rides it, standing roughly 1.05 to 1.25 above.
		p.Teleport(new Vector3(8, 7, 0));
		Assert.True(Heard("squeak", 3));
		Assert.Equal(3.5f, Play.Pos(lift).y, 1);
		Assert.InRange(Play.Pos(p).y, 4.55f, 4.75f);
		Play.NoErrors();
	}

	[Fact]
	public void AnAutoDropFallsToTheBottomAndAScreenChangeSnapsToTheNearerEnd()
	{
		NewPlayer p = Play.Area();
		Play.SecondScreen();
		MovingPlatform lift = Elevator();
		lift.autoDrop = true;
		// With autoDrop set, Release raises the lift, and a player landing on it at the top sends
		// it back down to bottomY.
		lift.Release();
		Host.Seconds(3);
		p.Teleport(new Vector3(8, 7, 0));
		Host.Seconds(4);
		Assert.Equal(0.75f, Play.Pos(lift).y, 1);

		lift.Release();
		Host.Seconds(3);
		Assert.Equal(5, Play.Pos(lift).y, 1);
		// Moving to x 40 puts the player in the second screen, and the lift, last at the top, is
		// found at bottomY 0.75.
		p.Teleport(new Vector3(40, 0.9f, 0));
		Host.Seconds(4);
		Assert.Equal(0.75f, Play.Pos(lift).y, 2);
		Play.NoErrors();
	}
}
