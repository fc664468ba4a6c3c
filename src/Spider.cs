/*
 * Drives a hopping enemy that alternates random-length walk and pause phases while grounded. It
 * picks a direction from the side probes, choosing at random when both or neither are set. At the
 * edge of the active camera box it clears that side's probe. Attack probes lead to a jump toward
 * the target only about 40% of the time; otherwise attacks are ignored for a random 0.5 to 2
 * seconds.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class Spider : EnemyBase {
	bool isMoving;
	float movementToggleTime = 0.5f;
	float minMovementTime = 0.1f;
	float maxMovementTime = 0.5f;
	float minStopTime = 0.5f;
	float maxStopTime = 1f;
	float lastMovementTime;

	float ignoreTimer;
	float ignoreDuration;
	float minIgnore = 0.5f;
	float maxIgnore = 2f;

	bool onGround;

	[SerializeField]
	AudioClip jumpSound;

	protected override void CreateProbes () {
		AddProbe (Vector2.zero, Vector2.left, Probe.Type.Left, true, 0.1f);
		AddProbe (Vector2.zero, Vector2.right, Probe.Type.Right, true, 0.1f);
		AddProbe (Vector2.zero, Vector2.down, Probe.Type.Down, false, 0.25f);
		AddProbe (Vector2.zero, Vector2.up, Probe.Type.Up, false, 0f);
		AddProbe (Vector2.zero, Vector2.left, Probe.Type.Attack, false, 5f);
		AddProbe (Vector2.zero, Vector2.right, Probe.Type.Attack, false, 5f);
	}

	protected override void Update () {
		if (!isMoving && !isAttacking) {
			currentInput.x = 0f;
		}

		base.Update ();

		onGround = false;
	}

	protected override void ApplyMovement () {
		// When the flag is clear, this call only sets it and returns. A movement step runs only on
		// a call where the flag was already set, by TriggerDown or by a previous call.
		if (!onGround) {
			onGround = true;
			return;
		}

		if (Time.time - lastMovementTime > movementToggleTime && !isAttacking) {
			isMoving = !isMoving;

			if (isMoving) {
				movementToggleTime = Random.Range (minMovementTime, maxMovementTime);

				bool left = GetProbe (Probe.Type.Left);
				bool right = GetProbe (Probe.Type.Right);

				if (left == right) {
					// Random.Range with ints returns 0 or 1, which maps to -1 or +1.
					currentInput.x = Random.Range(0, 2) * 2f - 1f;
				} else {
					// Moves toward the side whose probe is set; for example, left only gives -1.
					currentInput.x = (left ? -1f : 0f) + (right ? 1f : 0f);
				}
			} else {
				movementToggleTime = Random.Range (minStopTime, maxStopTime);
				currentInput.x = 0f;
			}

			lastMovementTime = Time.time;
		}

		if (isMoving || isAttacking) {
			base.ApplyMovement ();
		}
	}

	protected override void TriggerLeft () {
		ScreenBox b = CameraMovement.c.active;

		if (transform.position.x <= b.center.x - b.width / 2f) {
			SetProbe (Probe.Type.Left, false);
			return;
		}
	}

	protected override void TriggerRight () {
		ScreenBox b = CameraMovement.c.active;

		if (transform.position.x >= b.center.x + b.width / 2f) {
			SetProbe (Probe.Type.Right, false);
			return;
		}
	}

	protected override void TriggerAttack () {
		if (Time.time - ignoreTimer < ignoreDuration) {
			return;
		}

		// Random.value above 0.4, about 60% of checks, starts an ignore period instead of
		// attacking.
		if (Random.value > 0.4f) {
			ignoreTimer = Time.time;
			ignoreDuration = Random.Range (minIgnore, maxIgnore);
			return;
		}

		base.TriggerAttack ();
	}

	protected override void Attack (Vector2 target) {
		if (jumpSound) {
			AudioPool.PlayOneShot (jumpSound);
		}

		// The jump is driven through currentInput. Update leaves x alone while isAttacking is set.
		currentInput.y = 15f;
		currentInput.x = Mathf.Sign (target.x - transform.position.x) * 30f;

		anim.SetBool ("Jumping", true);
	}

	protected override void TriggerDown () {
		if (!isAttacking) {
			anim.SetBool ("Jumping", false);
		}

		onGround = true;

		base.TriggerDown ();
	}
}
