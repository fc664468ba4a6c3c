using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class CombatTests
{

	/// <summary>A breakable standing on the ground, with break parts as children.</summary>
	public static T Breakable<T>(string name, Vector2 at, int health, int parts = 0) where T : Breakable
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		g.AddComponent<SpriteRenderer>();
		T b = g.AddComponent<T>();
		g.transform.position = at;
		b.mask = 1 << LayerMask.NameToLayer("Ground");
		b.maxHealth = health;
		Scenes.Set(b, "hitSounds", new System.Collections.Generic.List<AudioClip> { Play.Clip("hit") });
		Scenes.Set(b, "deathSound", Play.Clip("death"));
		for (int i = 0; i < parts; i++)
		{
			GameObject part = Scenes.Make("Part", g, typeof(PhysicsBase));
			part.transform.localPosition = new Vector3(i - 0.5f, 0.3f, 0);
			part.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
		}
		g.SetActive(true);
		return b;
	}


	/// <summary>
	/// Waits one second in the area before handing over the sword.
	/// </summary>
	static NewPlayer Swordsman()
	{
		NewPlayer p = Play.Area();
		Host.Seconds(1);
		p.hasSword = true;
		return p;
	}

	[Fact]
	public void TheSwordHitsKnocksBackAndBreaksABox()
	{
		NewPlayer p = Swordsman();
		WoodenBox box = Breakable<WoodenBox>("Crate", new Vector2(1.5f, 0.5f), 3, 2);
		Sprite[] states = { new Sprite("cracked", 1, 1), new Sprite("scratched", 1, 1) };
		Scenes.Set(box, "states", states.ToList());
		Host.Frames(2);

		Host.Press(KeyCode.X);
		Assert.True(p.swingBox.gameObject.activeSelf);
		Assert.Equal(LayerMask.NameToLayer("Swing"), p.swingBox.gameObject.layer);
		Host.Frames(2);
		Assert.True(p.swingBox.position.x > Play.Pos(p).x);
		Assert.Equal(2, box.health);
		// The sprite expected is states[health − 1]: health 2 shows "scratched", and health 1 will
		// show "cracked".
		Assert.Same(states[1], box.GetComponent<SpriteRenderer>().sprite);
		Assert.True(Play.Sounding("hit"));
		Host.Seconds(0.2f);
		Assert.False(p.swingBox.gameObject.activeSelf);
		Assert.True(Play.Pos(box).x > 1.55f);

		box.transform.position = new Vector3(1.5f, 0.5f, 0);
		box.Teleport(box.transform.position);
		// A swing straight after the first does not land, and health stays 2. The next press, a
		// second later, does.
		Host.Press(KeyCode.X);
		Host.Frames(2);
		Assert.Equal(2, box.health);

		Host.Seconds(1);
		Host.Press(KeyCode.X);
		Host.Seconds(1.2f);
		Assert.Equal(1, box.health);
		Assert.Same(states[0], box.GetComponent<SpriteRenderer>().sprite);

		box.Teleport(new Vector3(1.5f, 0.5f, 0));
		Host.Frames(1);
		Host.Press(KeyCode.X);
		Host.Frames(2);
		Assert.Equal(0, box.health);
		Assert.True(Play.Sounding("death"));
		// At 0 health the renderer and collider are off, and both parts end up moving.
		Assert.False(box.GetComponent<SpriteRenderer>().enabled);
		Assert.False(box.GetComponent<BoxCollider2D>().enabled);
		PhysicsBase[] parts = box.GetComponentsInChildren<PhysicsBase>().Where(b => b != box).ToArray();
		Assert.Equal(2, parts.Length);
		Host.Frames(3);
		Assert.All(parts, part => Assert.NotEqual(Vector2.zero, part.velocity));
		Play.NoErrors();
	}

	[Fact]
	public void ASwingOverGroundWithNoSurfaceStillSoundsAndClearsItsTrack()
	{
		NewPlayer p = Swordsman();
		Play.Box("Rock", new Vector2(-10, 0.5f), new Vector2(4, 1), "Ground");
		Play.Visit(p, -10, 5);
		// The rock gives the player no step surface, yet the Attack event still plays the "blank"
		// sound.
		Assert.Null(p.step);
		Host.Press(KeyCode.X);
		var spine = p.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		Assert.NotNull(spine.state.GetCurrent(2));
		spine.state.FireEvent("Attack");
		Assert.True(Play.Sounding("blank"));
		spine.state.FireEvent("Clear Track 2");
		Assert.Null(spine.state.GetCurrent(2));
		Play.NoErrors();
	}

	[Fact]
	public void AnUpSwingNeedsUpHeldWhileStandingStill()
	{
		NewPlayer p = Swordsman();
		Host.Hold(KeyCode.UpArrow);
		Host.Press(KeyCode.X);
		// An up swing stretches the swing box to 1.3 in y. When moving, the swing is sideways
		// instead: 1.3 in x and 1 in y.
		Assert.Equal(1.3f, p.swingBox.localScale.y, 3);
		Host.Seconds(0.3f);
		Host.Hold(KeyCode.RightArrow);
		Host.Frames(2);
		Host.Press(KeyCode.X);
		Assert.Equal(1.3f, p.swingBox.localScale.x, 3);
		Assert.Equal(1, p.swingBox.localScale.y, 3);
	}

	[Fact]
	public void BreakingACageFreesTheBird()
	{
		Swordsman();
		Bird bird = ItemTests.MakeBird(new Vector3(6, 2, 0));
		// A cage with health 1 breaks in one swing, which frees the bird and gives the "bird"
		// item.
		Breakable<Cage>("Cage", new Vector2(1.5f, 0.5f), 1);
		Host.Frames(2);
		Host.Press(KeyCode.X);
		Host.Frames(2);
		Assert.True(PlayerStats.Instance.GetItem("bird"));
		Assert.True(bird.free);
	}

	[Fact]
	public void AKnockableWobblesThenBreaksOnASecondEntryWithinTwoSeconds()
	{
		NewPlayer p = Swordsman();
		GameObject vase = Scenes.Make("Vase", null, typeof(Animator), typeof(Knockable));
		vase.transform.position = new Vector3(3, 1, 0);
		Scenes.Set(vase.GetComponent<Knockable>(), "range", 1f);
		Animator anim = vase.GetComponent<Animator>();
		Host.Frames(1);
		Play.Visit(p, 2.5f, 3);
		Assert.True(anim.GetBool("KnockRight"));
		// The long stay at x=0 lets the wobble window pass, so the next entry only wobbles. The
		// short 3-frame stay does not, so that entry breaks the vase.
		Play.Visit(p, 0, 150);
		Play.Visit(p, 3.5f, 3);
		Assert.True(anim.GetBool("KnockLeft"));
		Assert.False(anim.GetBool("BreakLeft"));
		Play.Visit(p, 0, 3);
		Play.Visit(p, 3.5f, 3);
		Assert.True(anim.GetBool("BreakLeft"));
	}
}

public class EnemyTests
{
	/// <summary>
	/// A two-health enemy on the Enemy layer with an Eye child on the same layer, an Animator,
	/// maxSpeed 8 and a bite sound.
	/// </summary>
	static T Enemy<T>(Vector2 at) where T : EnemyBase
	{
		T e = CombatTests.Breakable<T>("Enemy", at, 2);
		e.gameObject.layer = LayerMask.NameToLayer("Enemy");
		Scenes.Make("Eye", e.gameObject).layer = e.gameObject.layer;
		e.gameObject.AddComponent<Animator>();
		e.maxSpeed = 8;
		e.attackHitSound = Play.Clip("bite");
		return e;
	}

	[Fact]
	public void AnEnemyLeapsAtThePlayerKnocksThemBackAndBreaksToDefault()
	{
		NewPlayer p = Play.Area();
		Host.Seconds(1);
		EnemyBase e = Enemy<EnemyBase>(new Vector2(4, 0.5f));
		var bloom = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
		float calm = bloom.intensity;
		Host.Frames(6);
		Assert.True(e.isAttacking);
		float hitAt = -1, bloomPeak = calm;
		// Waits up to 120 frames for the player to be knocked left and records the time of that
		// hit.
		for (int i = 0; i < 120 && hitAt < 0; i++)
		{
			Host.Frames(1);
			if (p.velocity.x < -0.05f) hitAt = Time.time;
		}
		Assert.True(hitAt > 0);
		Assert.Equal(2, AudioPool.ap.GetComponentsInChildren<AudioSource>().Count(s => s.isPlaying));
		for (int i = 0; i < 10; i++)
		{
			Host.Frames(1);
			bloomPeak = Mathf.Max(bloomPeak, bloom.intensity);
		}
		// Bloom rises above its resting intensity within ten frames of the hit and is back at rest
		// afterwards.
		Assert.True(bloomPeak > calm);
		Assert.Equal(calm, bloom.intensity);
		// iTimer is expected to hold the hit time, up to 0.05 s earlier.
		Assert.InRange(Play.Field<float>(p, "iTimer"), hitAt - 0.05f, hitAt);

		p.hasSword = true;
		// Each round waits 1.1 s, puts the player 1.5 units left of the enemy and swings. Two
		// landed hits are enough for its health of 2.
		for (int i = 0; i < 8 && e.health > 0; i++)
		{
			Host.Seconds(1.1f);
			p.Teleport(new Vector3(Play.Pos(e).x - 1.5f, 0.9f, 0));
			Host.Frames(1);
			Host.Press(KeyCode.X);
			Host.Frames(3);
		}
		Assert.Equal(0, e.health);
		// Layer 0 is Unity's Default layer; both the enemy and its Eye return to it.
		Assert.Equal(0, e.gameObject.layer);
		Assert.Equal(0, e.transform.Find("Eye").gameObject.layer);
		Play.NoErrors();
	}

	[Fact]
	public void AnEnemyPacesItsLedgeWithoutFallingOff()
	{
		Play.Area();
		Play.Box("Ledge", new Vector2(10, 1.5f), new Vector2(4, 1), "Ground");
		EnemyBase e = Enemy<EnemyBase>(new Vector2(10, 2.5f));
		float low = 99, high = -99;
		for (int i = 0; i < 600; i++)
		{
			Host.Frames(1);
			low = Mathf.Min(low, Play.Pos(e).x);
			high = Mathf.Max(high, Play.Pos(e).x);
		}
		Assert.True(high - low > 1);
		// The 4-wide ledge centred on x=10 spans 8 to 12. The enemy must move over 1 unit within
		// that span and stay on top at y 2.5.
		Assert.InRange(low, 8, 12);
		Assert.InRange(high, 8, 12);
		Assert.Equal(2.5f, Play.Pos(e).y, 1);
	}

	[Fact]
	public void WithAChargeParameterTheAnimatorAimsTheAttack()
	{
		NewPlayer p = Play.Area();
		Spider s = Enemy<Spider>(new Vector2(4, 0.5f));
		Animator anim = s.GetComponent<Animator>();
		// With a Charge trigger present, Charge is set when the spider attacks. The leap (Jumping,
		// moving left toward the player) starts only on the StartAttack animation event.
		anim.parameters = new[] { new AnimatorControllerParameter { name = "Charge", type = AnimatorControllerParameterType.Trigger } };
		for (int i = 0; i < 900 && !s.isAttacking; i++)
		{
			p.Teleport(new Vector3(Play.Pos(s).x - 2, 0.9f, 0));
			Host.Frames(1);
		}
		Assert.True(anim.GetBool("Charge"));
		Host.Seconds(0.5f);
		Assert.False(anim.GetBool("Jumping"));
		Host.AnimationEvent(s.gameObject, "StartAttack");
		Host.Frames(3);
		Assert.True(anim.GetBool("Jumping"));
		Assert.True(s.velocity.x < 0);
	}
}
