/*
 * Makes an object wobble when the player first comes within range of its offset point, and break
 * if the player enters again within 2 s of that wobble. Breaking also disables a Breakable on the
 * same object. Once broken, re-enabling the object jumps to the end of BreakLeft and destroys its
 * children.
 */
using UnityEngine;

public class Knockable : MonoBehaviour
{
	[SerializeField] private float range;
	[SerializeField] private Vector2 offset;

	private Animator anim;
	private bool inTrigger;
	private bool wasInTrigger;
	private bool broken;
	private float wobbleStart = -1f;

	private void Start()
	{
		// Squared to match the sqrMagnitude comparison.
		range *= range;
		anim = GetComponent<Animator>();
	}

	private void OnEnable()
	{
		if (broken)
		{
			anim.Play("BreakLeft", -1, 1);
			foreach (Transform t in transform)
				Destroy(t.gameObject);
		}
	}

	private void FixedUpdate()
	{
		if (broken)
			return;

		if (wobbleStart > 0 && (Time.time - wobbleStart) > 2)
			wobbleStart = -1f;

		Vector2 diff = transform.position + (Vector3)offset - NewPlayer.p.transform.position;
		wasInTrigger = inTrigger;
		inTrigger = diff.sqrMagnitude < range;

		// Only do checks if entering trigger
		if (!inTrigger || wasInTrigger)
			return;

		// If not wobbling, wobble
		if (wobbleStart < 0)
		{
			// diff.x < 0 means the player's x is greater than the point's x.
			anim.SetTrigger((diff.x < 0) ? "KnockLeft" : "KnockRight");
			wobbleStart = Time.time;
		}
		// Else break
		else
		{
			anim.SetTrigger((diff.x < 0) ? "BreakLeft" : "BreakRight");
			broken = true;
			if (GetComponent<Breakable>())
				GetComponent<Breakable>().enabled = false;
		}
	}
}
