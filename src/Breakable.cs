/*
 * Gives an attackable object a hit count. Each accepted hit lowers health, plays a random hit
 * sound and knocks the object back. The hit that takes health to zero hides the renderer and
 * collider and scatters the children as launched physics pieces. Children start disabled, and a
 * "Hit Particles" child is detached while a hit plays and reattached in Recover. Re-enabling an
 * object that still has health restores full health at its spawn position.
 */
using System.Collections.Generic;
using UnityEngine;

public class Breakable : Attackable {
	public int health;
	[SerializeField]
	public int maxHealth = 1;
	[SerializeField]
	protected List<AudioClip> hitSounds = new List<AudioClip>();
	[SerializeField]
	protected AudioClip deathSound;
	[SerializeField]
	float maxLaunchForce = 0.75f;
	[SerializeField]
	float minLaunchForce = 0.25f;
	[SerializeField]
	float deathVolume = 1f;
	[SerializeField]
	private bool disableAnimationOnDeath = false;

	protected Vector3 spawnPos = new Vector3();

	/// <summary>
	/// Set only at the end of Start. Unity calls OnEnable before Start on first activation, so
	/// without this flag the object would teleport before spawnPos is recorded.
	/// </summary>
	bool init;

	GameObject hitParticles;
	Vector3 defHitPos;


	protected override void Start () {
		if (transform.Find ("Hit Particles")) {
			hitParticles = transform.Find ("Hit Particles").gameObject;
			defHitPos = hitParticles.transform.localPosition;
			hitParticles.SetActive (false);
		}

		spawnPos = transform.position;
		health = maxHealth;

		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).gameObject.SetActive (false);
		}
		base.Start ();
		init = true;
	}

	protected virtual void OnEnable () {
		if (!init) {
			return;
		}

		if (health > 0) {
			health = maxHealth;
			Teleport (spawnPos);
		}
	}

	protected override void GetHit (PhysicsBase pb) {
		if (hitParticles) {
			hitParticles.SetActive (true);
			hitParticles.transform.SetParent (null);
		}

		// Health drops only outside the invulnerability window. A hit inside the window still
		// shows particles and plays a sound, then base.GetHit rejects the knockback.
		if (Time.time - iTimer > iDuration) {
			health -= 1;
		}

		if (health > 0f) {
			if (hitSounds.Count > 0) {
				AudioPool.PlayOneShot (hitSounds [Random.Range (0, hitSounds.Count)], 1f, Random.Range (0.8f, 1.1f));
			}
			base.GetHit (pb);
		} else {
			BreakObject(pb);
		}
	}

	protected virtual void BreakObject (PhysicsBase pb) {
		if (deathSound) {
			AudioPool.PlayOneShot (deathSound, deathVolume, Random.Range (0.8f, 1.1f));
		}

		Vector2 toPlayer = new Vector2 (transform.position.x - pb.transform.position.x, 0f);

		if (GetComponent<SpriteRenderer> ()) {
			GetComponent<SpriteRenderer> ().enabled = false;
		} else {
			GetComponent<MeshRenderer> ().enabled = false;
		}

		if (disableAnimationOnDeath && GetComponent<Animator> ()) {
			GetComponent<Animator> ().enabled = false;
		}

		GetComponent<BoxCollider2D> ().enabled = false;
		foreach (Raycaster r in raycasters) {
			r.RemoveFromMask ("Swing");
		}

		float launchForce = Random.Range (minLaunchForce, maxLaunchForce);
		// The true argument includes inactive children, which Start disabled. The loop skips the
		// object's own Transform.
		Component[] breakParts = gameObject.GetComponentsInChildren (typeof(Transform), true);
		foreach (Transform t in breakParts) {
			if (t == transform) {
				continue;
			}
			t.gameObject.SetActive (true);
			PhysicsBase p = t.GetComponent<PhysicsBase>();
			if (p) {
				p.Teleport (t.transform.position);

				// Each piece flies along its local offset from the centre, blended with
				// normalAdjust and the horizontal direction away from the attacker. One random
				// force is shared by all pieces.
				Vector2 launchDir = ((Vector2)t.localPosition.normalized + normalAdjust.normalized + toPlayer.normalized).normalized;
				Vector2 toApply = launchDir * launchForce;

				p.AddImpulse (toApply, false);
				p.AddRotation (Random.Range (-180f, 180f));
			}
		}

		enabled = false;
	}

	protected override void Recover () {
		if (hitParticles) {
			hitParticles.transform.SetParent (transform);
			hitParticles.transform.localPosition = defHitPos;
			hitParticles.SetActive (false);
		}

		base.Recover ();
	}
}
