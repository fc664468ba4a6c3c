/*
 * Makes a physics body react to contact with objects on the attack layer. CollideWith sends those
 * contacts to GetHit, and all other collisions go to the base physics. GetHit ignores a repeat hit
 * inside the invulnerability window. Otherwise it applies knockback scaled by the attacker's mass
 * and takes the attack layer out of every raycaster's mask, until Recover adds it back iDuration
 * seconds later.
 */
using UnityEngine;

public class Attackable : PhysicsBase {
	/// <summary>
	/// Time of the last accepted hit. Starting at -1 means the first hit passes the window check
	/// once Time.time + 1 reaches iDuration.
	/// </summary>
	protected float iTimer = -1f;
	[SerializeField]
	protected float iDuration = 1f;
	
	protected string attackLayer = "Swing";
	Color defColor;


	protected override void Start () {
		mask |= 1 << LayerMask.NameToLayer (attackLayer);
		ignoreLayers |= 1 << LayerMask.NameToLayer (attackLayer);

		base.Start ();
	}

	protected override void CollideWith (PhysicsBase pb, Collider2D hit) {
		if (hit.gameObject.layer == LayerMask.NameToLayer (attackLayer)) {
			GetHit (pb);
		} else {
			base.CollideWith(pb, hit);
		}
	}

	protected virtual void GetHit (PhysicsBase pb) {
		if (Time.time - iTimer < iDuration) {
			return;
		}

		TriggerAttackedCollision (pb);

		foreach (Raycaster r in raycasters) {
			r.RemoveFromMask (attackLayer);
		}
		Invoke ("Recover", iDuration);
		iTimer = Time.time;

		Vector2 adjForce = ((Vector2)transform.position - (Vector2)pb.transform.position).normalized + normalAdjust.normalized;
		adjForce = adjForce.normalized;
		// The horizontal push is a unit vector times fixedDeltaTime. y is then fixed to
		// fixedDeltaTime, so every accepted hit also gives a small upward nudge.
		adjForce *= Time.fixedDeltaTime;
		adjForce.y = Time.fixedDeltaTime;

		AddImpulse (adjForce, true);
	}

	protected virtual void TriggerAttackedCollision (PhysicsBase pb) {
		if (kinematic) {
			return;
		}

		Vector2 inVelocity = ((Vector2)transform.position - (Vector2)pb.transform.position).normalized + normalAdjust.normalized + pb.velocity.normalized;
		inVelocity = inVelocity.normalized;
		Vector2 adjForce = inVelocity * pb.velocity.magnitude;


		// Vertical knockback is kept between 3 and 6 times fixedDeltaTime, and horizontal
		// knockback is at least 4 times fixedDeltaTime. A slow attacker still knocks the body up
		// and sideways.
		adjForce.y = Mathf.Clamp (adjForce.y, 3f * Time.fixedDeltaTime, 6f * Time.fixedDeltaTime);

		if (Mathf.Abs (adjForce.x) < 4f * Time.fixedDeltaTime) {
			adjForce.x = 4f * Time.fixedDeltaTime * Mathf.Sign (inVelocity.x);
		}

		AddImpulse (ModifyForce (adjForce, pb), false);
	}

	protected virtual Vector2 ModifyForce (Vector2 force, PhysicsBase pb) {
		// Example: attacker mass 2 and own mass 1 give force × 2 / 1 × 0.5, which is the force
		// unchanged.
		return force * pb.mass / mass * 0.5f;
	}

	protected virtual void Recover () {
		foreach (Raycaster r in raycasters) {
			r.AddToMask (attackLayer);
		}
	}


}
