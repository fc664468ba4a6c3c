/*
 * Tests Stepper surfaces with the player and physics bodies. It covers step sounds and dust from
 * the surface preset, ice that frees the player and launches at its lip, walls on ice, a sled's
 * limits after leaving ice, a bounce pad and bodies with their own movement. Ice builds a slippery
 * Stepper box and places its jump point.
 */
using System.Linq;
using Spine.Unity;
using StandIn;
using UnityEngine;
using Xunit;

public class SurfaceTests
{
	/// <summary>A slippery surface on the ground, centred at x, with the jump point at its lip.</summary>
	static Stepper Ice(float x, float width, Vector3 lip)
	{
		// The box spans y 0 to 0.5, so a player standing on it sits at y 1.4, 0.9 above its top.
		Stepper ice = Play.Box("Ice", new Vector2(x, 0.25f), new Vector2(width, 0.5f), "Ground").AddComponent<Stepper>();
		ice.slippery = true;
		ice.jumpPoint = Scenes.Make("Lip", null).transform;
		ice.jumpPoint.position = lip;
		return ice;
	}

	[Fact]
	public void StepsSoundAndRaiseDustFromTheSurfacesPreset()
	{
		NewPlayer p = Play.Area();
		StepperLibrary.StepperObject preset = StepperLibrary.sl.stepperPresets[0];
		Transform emitter = p.transform.Find("Ground Emitter");
		BoneFollower follower = emitter.GetComponent<BoneFollower>();
		// The ground emitter follows the skeleton's "Base" bone without its rotation, and the
		// first preset's emitters are the player's own.
		Assert.Same(p.transform.Find("Spine GameObject (PeteSkeleton)").GetComponent<SkeletonRenderer>(), follower.skeletonRenderer);
		Assert.Equal("Base", follower.boneName);
		Assert.False(follower.followBoneRotation);
		Assert.Same(emitter.GetComponent<ParticleSystem>(), preset.stepEmitter);
		Assert.Same(emitter.Find("Step Poof Emitter").GetComponent<ParticleSystem>(), preset.poofEmitter);
		Assert.Same(GameObject.Find("Ground").GetComponent<Stepper>(), p.step);

		SkeletonAnimation spine = p.GetComponentInChildren<SkeletonAnimation>();
		spine.state.FireEvent("Footstep");
		Assert.True(Play.Sounding("step"));
		Assert.InRange(preset.stepEmitter.particleCount, 5, 7);
		Assert.InRange(preset.poofEmitter.particleCount, 1, 2);
		spine.state.FireEvent("Jump");
		Assert.True(Play.Sounding("blank"));
		spine.state.FireEvent("Land");
		// After Footstep, Jump and Land the test expects three sources named "step".
		Assert.Equal(3, Play.Sources("step").Length);
		// An animation may call a new surface before its Start.
		Play.Box("Step", new Vector2(-10, 0), Vector2.one, "Ground").AddComponent<Stepper>().AdvanceSound(Soundtype.land);
		Assert.Equal(4, Play.Sources("step").Length);
		Play.NoErrors();
	}

	[Fact]
	public void ASlipperySurfaceFreesThePlayerPlaysTheSlideAndLaunchesAtItsJumpPoint()
	{
		// The slide emitter's prefab carries its own BoneFollower.
		Transform slidePrefab = null;
		NewPlayer p = Play.Area((name, root) =>
		{
			slidePrefab = Host.Prefab("Slide Emitter", e => e.AddComponent<BoneFollower>()).transform;
			GameObject.Find("StepperLibrary").GetComponent<StepperLibrary>().stepperPresets[0].slidePrefab = slidePrefab;
		});
		Assert.Equal("Base", p.transform.Find("Ground Slide Emitter").GetComponent<BoneFollower>().boneName);
		// The player's slide emitter is its own object, set to follow "Base", while the prefab's
		// follower keeps no bone name.
		Assert.Null(slidePrefab.GetComponent<BoneFollower>().boneName);
		StepperLibrary.sl.stepperPresets[0].slideSound = Play.Clip("slide");
		Stepper slide = Ice(10, 10, new Vector3(13, 1.4f, 0));
		// The ice spans x 5 to 15, so x 6 is over its left end at standing height.
		p.Teleport(new Vector3(6, 1.4f, 0));
		Host.Frames(5);
		Assert.Same(slide, p.step);
		Assert.Contains("Set to free", Host.Log);
		Assert.Equal(0, p.friction);
		Assert.True(Play.Sounding("slide"));
		// Input doesn't steer on ice; the player arrives with speed and slides to the lip.
		p.velocity = new Vector2(0.1f, 0);
		// The loop ends on launch or after 120 frames, so a missed launch fails the next assertion
		// instead of looping on.
		for (int i = 0; i < 120 && !p.jumping; i++) Host.Frames(1);
		Assert.True(p.jumping);
		Assert.True(p.velocity.y > 0);
		// Steered off the ice in the air, the player lands on plain ground with the inspector's limits.
		Host.Hold(KeyCode.RightArrow);
		// Right arrow stays held until the player is neither airborne nor on the ice, for at most
		// 180 frames.
		for (int i = 0; i < 180 && (p.jumping || p.step == slide); i++) Host.Frames(1);
		Host.Release(KeyCode.RightArrow);
		Host.Frames(2);
		Assert.NotSame(slide, p.step);
		Assert.Equal(5, p.maxSpeed);
		Assert.Equal(15, p.maxFall);
		Play.NoErrors();
	}

	[Fact]
	public void OnIceThePlayerSlidesUpToAWall()
	{
		NewPlayer p = Play.Area();
		Ice(10, 10, new Vector3(30, 1.4f, 0));
		Play.Box("Wall", new Vector2(12, 2), new Vector2(1, 3), "Ground");
		p.Teleport(new Vector3(8, 1.4f, 0));
		Host.Frames(5);
		p.velocity = new Vector2(0.1f, 0);
		Host.Seconds(1);
		// The wall's face is at 11.5, so a stop at 11.1 keeps the same 0.4 gap as on plain ground.
		// The lip at x 30 lies past the ice and is never reached.
		Assert.Equal(11.1f, Play.Pos(p).x, 1);
		Assert.Equal(1.4f, Play.Pos(p).y, 1);
		Play.NoErrors();
	}

	[Fact]
	public void ASquisherLaunchedOffIceGetsItsLimitsBackOnPlainGround()
	{
		Play.Area();
		// The ice spans x 0 to 4 with its lip at 3.5, and the sled starts on it at x 3.
		Ice(2, 4, new Vector3(3.5f, 1, 0));
		PhysicsBase pb = Play.Prop<PhysicsBase>("Sled", new Vector2(3, 1));
		pb.mask = 1 << LayerMask.NameToLayer("Ground");
		pb.maxSpeed = 5;
		pb.maxFall = 15;
		Squisher squish = pb.gameObject.AddComponent<Squisher>();
		Scenes.Set(squish, "squishObject", Scenes.Make("Art", pb.gameObject).transform);
		Scenes.Set(squish, "pb", pb);
		pb.gameObject.SetActive(true);
		Host.Frames(1);
		pb.velocity = new Vector2(0.1f, 0);
		Host.Frames(3);
		// On ice the sled's top speed is 30. Two seconds later it is past the ice's right end at
		// 4, and its own limit of 5 and friction of 0.25 are back.
		Assert.Equal(30, pb.maxSpeed);
		Host.Seconds(2);
		Assert.True(Play.Pos(pb).x > 4.5f);
		Assert.Equal(5, pb.maxSpeed);
		Assert.Equal(0.25f, pb.friction);
		Play.NoErrors();
	}

	[Fact]
	public void ABouncePadThrowsThePlayerUpAndSquashesBack()
	{
		NewPlayer p = Play.Area();
		GameObject pad = Play.Box("Pad", new Vector2(10, 0.25f), new Vector2(2, 0.5f), "Ground");
		pad.SetActive(false);
		pad.AddComponent<Stepper>();
		Transform img = Scenes.Make("Pad Art", pad).transform;
		ButtBouncer bouncer = pad.AddComponent<ButtBouncer>();
		Scenes.Set(bouncer, "img", img);
		pad.SetActive(true);
		Host.Frames(2);
		// The pad spans x 9 to 11 with its top at 0.5, and the player drops onto it from y 3.
		p.Teleport(new Vector3(10, 3, 0));
		float top = 0;
		for (int i = 0; i < 90; i++)
		{
			Host.Frames(1);
			// Only heights above 1.5 are tracked, and the peak must pass 4, above the starting
			// height of 3, so only a bounce can pass the check.
			if (Play.Pos(p).y > 1.5f) top = Mathf.Max(top, Play.Pos(p).y);
		}
		Assert.True(top > 4);
		Assert.NotEqual(Vector3.one, img.localScale);
		p.Teleport(new Vector3(-5, 0.9f, 0));
		Host.Seconds(10);
		Assert.Equal(Vector3.one, img.localScale);

		Scenes.Set(bouncer, "requireJump", true);
		p.Teleport(new Vector3(10, 3, 0));
		Host.Seconds(2);
		// With requireJump set, a plain landing doesn't bounce, and the player rests 0.9 above the
		// pad's top, at 1.4.
		Assert.Equal(0.5f + 0.9f, Play.Pos(p).y, 1);
	}

	[Fact]
	public void SquishersRollingFattiesAndTestBoxesMoveByTheirOwnRules()
	{
		NewPlayer p = Play.Area();
		GameObject body = Scenes.Make("Squishy", null);
		body.SetActive(false);
		body.transform.position = new Vector3(-8, 0.6f, 0);
		TestBox box = body.AddComponent<TestBox>();
		box.mask = 1 << LayerMask.NameToLayer("Ground");
		box.maxSpeed = 5;
		box.maxFall = 15;
		body.AddComponent<SpriteRenderer>();
		Transform art = Scenes.Make("Art", body).transform;
		Squisher squish = body.AddComponent<Squisher>();
		Scenes.Set(squish, "squishObject", art);
		Scenes.Set(squish, "pb", box);
		body.SetActive(true);
		// The block's left face is at -6, two units right of the body.
		Play.Box("Block", new Vector2(-5.5f, 2), new Vector2(1, 4), "Ground");
		Host.Seconds(0.5f);
		float x = Play.Pos(box).x, widest = 1;
		// Horizontal2, Jump and Vertical2 are set as raw axes, not keys, so these moves come from
		// the TestBox's own input.
		Host.SetAxis("Horizontal2", 1);
		for (int i = 0; i < 120; i++)
		{
			Host.Frames(1);
			widest = Mathf.Max(widest, art.localScale.x);
		}
		Assert.True(Play.Pos(box).x > x + 0.3f);
		Assert.True(widest > 1.3f);
		Host.SetAxis("Horizontal2", 0);
		Host.Seconds(3);
		Assert.Equal(1, art.localScale.x, 2);
		Host.SetAxis("Jump", 1);
		Host.Frames(5);
		Assert.True(box.velocity.y > 0);
		Host.SetAxis("Jump", 0);
		Host.SetAxis("Vertical2", -1);
		Host.Frames(1);
		Assert.Equal(0, box.friction);
		Assert.Equal(Color.blue, body.GetComponent<SpriteRenderer>().color);

		GameObject fat = Scenes.Make("Rollable", null);
		fat.SetActive(false);
		fat.transform.position = new Vector3(3, 0.5f, 0);
		Transform fatArt = Scenes.Make("Art", fat).transform;
		RollableFatty roll = fat.AddComponent<RollableFatty>();
		// The fatty collides with ground and the player, and the wall's face is at 3.7. The player
		// walks right from x 0 until put out of control, or for at most 120 frames.
		roll.mask = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("Player"));
		roll.maxSpeed = 5;
		fat.SetActive(true);
		Play.Box("Wall", new Vector2(4.2f, 2), new Vector2(1, 4), "Ground");
		p.Teleport(new Vector3(0, 0.9f, 0));
		Host.Hold(KeyCode.RightArrow);
		for (int i = 0; i < 120 && !p.outOfControl; i++) Host.Frames(1);
		Host.Release(KeyCode.RightArrow);
		Assert.True(p.outOfControl);
		Assert.NotEqual(0, fatArt.localEulerAngles.z);
		Play.NoErrors();
	}
}
