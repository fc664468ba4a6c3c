/*
 * A physics body that spins its art as it rolls and knocks the player back when it is squeezed
 * against them. Its transform joins GameMaster.frameActivators on start and leaves it on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class RollableFatty : PhysicsBase {

	Transform art;
	Vector2 prevPos;
	bool hasBouncedOffWall;

	protected override void Start () {
		art = transform.Find("Art");
		GameMaster.frameActivators.Add(transform);
		base.Start();
	}

	protected override void SetRaycasts () {
		// The order matters: FixedUpdate pairs indices 2–3, 4–5 and 6–7, each two opposite
		// directions. Only the down ray counts as ground.
		AddRaycaster(Vector2.zero, Vector2.up, mask, isGround: false);
		AddRaycaster(Vector2.zero, Vector2.down, mask, isGround: true);
		AddRaycaster(Vector2.zero, Vector2.left, mask, isGround: false);
		AddRaycaster(Vector2.zero, Vector2.right, mask, isGround: false);

		AddRaycaster(Vector2.zero, new Vector2(1.0f, 1.0f), mask, isGround: false);
		AddRaycaster(Vector2.zero, new Vector2(-1.0f, -1.0f), mask, isGround: false);
		AddRaycaster(Vector2.zero, new Vector2(-1.0f, 1.0f), mask, isGround: false);
		AddRaycaster(Vector2.zero, new Vector2(1.0f, -1.0f), mask, isGround: false);
	}

	protected override void Update() {
		base.Update();

		// box.x serves as the diameter: with 1, circ ≈ 3.14, so moving 0.314 turns the art 36
		// degrees, clockwise when moving right.
		float circ = Mathf.PI * box.x;

		if (velocity.x != 0) {
			art.localEulerAngles = new Vector3(
				0,
				0,
				art.localEulerAngles.z + (prevPos - (Vector2)transform.position).magnitude / circ * 360f * -Mathf.Sign(velocity.x)
			);
		}

		prevPos = transform.position;
	}

	protected override void FixedUpdate () {
		if (!hasBouncedOffWall) {
			bool collided = false;
			for (int i = 2; i < 7; i+=2) {
				if (normalEffects[i] != Vector2.zero && normalEffects[i + 1] != Vector2.zero) {
					// Triggers when both rays of an opposite pair report normals more than 120
					// degrees apart while the player's pushbox is among the touching colliders.
					if (cols.Contains(NewPlayer.p.pushbox.GetComponent<Collider2D>()) && Mathf.Abs(Vector2.Angle(normalEffects[i], normalEffects[i + 1])) > 120) {
						collided = true;
						hasBouncedOffWall = true;

						// Points from the fatty to the player, tilted up before normalizing. The
						// player's share is clamped so it never pushes down and stays at or below
						// 10 × fixedDeltaTime upward.
						Vector2 normVec = ((Vector2)(NewPlayer.p.transform.position - transform.position).normalized + Vector2.up / 2f).normalized * Time.fixedDeltaTime * 20f;

						NewPlayer.p.outOfControl = true;
						NewPlayer.p.AddImpulse(-NewPlayer.p.velocity, true);
						NewPlayer.p.AddImpulse(new Vector2(normVec.x, Mathf.Clamp(normVec.y, 0, 10 * Time.fixedDeltaTime)), true);

						Invoke("ResetWallBool", 0.5f);

						base.FixedUpdate();
						AddImpulse(-velocity, false);
						AddImpulse(normVec * 2, false);
						break;
					}
				}
			}
			if (!collided) {
				base.FixedUpdate();
			}
		} else {
			base.FixedUpdate();
		}

		if (hasBouncedOffWall) {
			// For 0.5 s after a bounce, horizontal speed is forced toward the player and any
			// upward speed is removed.
			velocity.x = ((Vector2)(NewPlayer.p.transform.position - transform.position).normalized * Time.fixedDeltaTime * 3f).x;
			velocity.y = Mathf.Min(velocity.y, 0);
		}
	}

	void ResetWallBool () {
		hasBouncedOffWall = false;
	}

	void OnDestroy () {
		GameMaster.frameActivators.Remove(transform);
	}
}
