/*
 * Drives the player's Spine skeleton from NewPlayer's state. Each frame Update mirrors the
 * skeleton by faceDir and picks a looping track-0 animation (Swing, Sliding, Run, Stand, Flip or
 * Jump) from the tether, ground, jumping, dialogue and disabled flags. NewPlayer calls PlayAnim
 * and HandleLanding for one-off animations on tracks 1 and 2. Spine events then play sounds and
 * emit particles taken from the current stepper's preset.
 */
using UnityEngine;

public class PlayerAnimator : MonoBehaviour {

	private NewPlayer pb;
	private Spine.Unity.SkeletonAnimation sa;

	private LayerMask groundLayerMask;

	public float minFallHeight = 2;

	// Use this for initialization
	void Start () {
		pb = GetComponent<NewPlayer>();
		sa = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

		// Sets one bit for each of the Ground and Platform layers; only the fall-height raycast in
		// Update uses this mask.
		groundLayerMask = (1 << LayerMask.NameToLayer("Ground")) + (1 << LayerMask.NameToLayer("Platform"));

		// Crossfade durations in seconds between animation pairs; for example, going from Y Bounce
		// to Stand blends over a full second.
		sa.state.Data.SetMix("Run", "Stand", 0.25f);
		sa.state.Data.SetMix("Run", "Jump", 0.1f);
		
		sa.state.Data.SetMix("Stand", "Run", 0.1f);
		sa.state.Data.SetMix("Stand", "Jump", 0.1f);

		sa.state.Data.SetMix("Jump", "Y Bounce", 0.04f);
		
		sa.state.Data.SetMix("Y Bounce", "Run", 0.2f);
		sa.state.Data.SetMix("Y Bounce", "Stand", 1);
		
		sa.state.Data.SetMix("Stand", "Y Bounce", 0.2f);
		sa.state.Data.SetMix("Run", "Y Bounce", 0.05f);
		
		sa.state.Event += HandleEvent;
	}

	void HandleEvent(Spine.TrackEntry entry, Spine.Event e) {
		// Without a stepper under the player only Attack and Clear Track 2 are handled, because the
		// other events' sounds and emitters come from the stepper's preset.
		if (!pb.step && e.Data.Name != "Attack" && e.Data.Name != "Clear Track 2") return;
		if (e.Data.Name == "Footstep") {
			pb.step.AdvanceSound(Soundtype.step);
			// The integer Random.Range excludes its upper bound, so this emits 5 to 7 step
			// particles.
			StepEmit(Random.Range(5, 8));
			PoofEmit(Random.Range(1, 3));
		}
		if (e.Data.Name == "Slide") {
			SlideEmit(Random.Range(10, 15));
		}
		if (e.Data.Name == "Land") {
			pb.step.AdvanceSound(Soundtype.land);
			StepEmit(5);
			PoofEmit(3);
		}
		if (e.Data.Name == "Jump") {
			pb.step.AdvanceSound(Soundtype.jump);
			StepEmit(5);
			PoofEmit(3);
			AudioPool.PlayLoop(pb.jumpSound[Random.Range(0, pb.jumpSound.Length)], "playerJump", 0.35f, 0.35f);
		}
		if (e.Data.Name == "Jump Trail") {
			PoofEmit(1);
		}
		if (e.Data.Name == "Attack") {
			AudioPool.PlayOneShot(pb.attackSounds[Random.Range(0, pb.attackSounds.Length)], 0.4f);
		}
		if (e.Data.Name == "Clear Track 2") {
			sa.state.ClearTrack(2);
		}
	}
	
	// Update is called once per frame
	void Update () {
		sa.Skeleton.FlipX = (pb.faceDir == -1);
		
		// An airborne player who is not jumping only switches to Jump or Flip when no ground is
		// hit below or it is farther than minFallHeight, so short drops keep the current
		// animation.
		RaycastHit2D hit = Physics2D.Raycast (transform.position, Vector2.down, Mathf.Infinity, groundLayerMask);
		
		if (pb.onTether && !pb.jumping) {
			PlayAnim(0, "Swing", true);
		}
		else if (pb.OnGround () && !pb.jumping && !PlayerStats.inDialogue && !pb.disabled) {
			if (pb.step && pb.step.slippery) {
				PlayAnim(0, "Sliding", true);
			} else {
				if (InputHandler.GetAxis (Axis.Horizontal, AxisState.State) != 0) {
					PlayAnim (0, "Run", true);
				} else {
					PlayAnim (0, "Stand", true);
					sa.state.TimeScale = 1;
				}
			}
		} else if (!pb.OnGround () && !pb.disabled && (pb.jumping || hit.collider == null || hit.distance > minFallHeight)) {
			//Play jump animation if hit by enemy, or jump too slow
			if (pb.step && pb.step.slippery) {
				PlayAnim (0, "Flip", true);
			} else {
				PlayAnim (0, "Jump", true);
			}
		} else if (PlayerStats.inDialogue || pb.disabled) {
			PlayAnim (0, "Stand", true);
		}
	}
	
	public void PlayAnim (int track, string name, bool loop = false)
	{
		//Calls function in spine library to animate player.
		if (!sa.AnimationName.Equals (name) || name.Equals("Y Bounce")) {
			try {
				sa.state.SetAnimation (track, name, loop);
			} catch (System.ArgumentException e) {
				Debug.LogError(e);
			}
		}
	}

	float lastLand;

	public void HandleLanding() {
		// Lets the landing bounce play at most once per half second.
		if (Time.time - lastLand > 0.5f) {
			lastLand = Time.time;
			PlayAnim(1, "Y Bounce", false);
		}
	}

	/// <summary>
	/// Emitters are looked up by the stepper's type.
	/// </summary>
	void StepEmit(int count) {
		StepperLibrary.sl.stepperPresets[pb.step.stepperType].stepEmitter.Emit(count);
	}
	void PoofEmit(int count) {
		StepperLibrary.sl.stepperPresets[pb.step.stepperType].poofEmitter.Emit(count);
	}
	void SlideEmit(int count) {
		StepperLibrary.sl.stepperPresets[pb.step.stepperType].slideEmitter.Emit(count);
	}
}
