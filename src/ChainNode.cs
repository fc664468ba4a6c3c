/*
 * Turns a chain segment marked as an attach point into a grab point: it grabs the player on
 * contact and passes its one-based position among its siblings to the parent Chain. Nodes that are
 * not attach points ignore collisions in this override.
 */
using UnityEngine;

public class ChainNode : PhysicsBase
{
	public bool attachPoint;

	[SerializeField] public Sprite attachSprite;

	private int childLevel;
	private float tetherTime;

	protected override void Start()
	{
		if (attachPoint)
		{
			Chain c = GetComponentInParent<Chain>();
			// Adds the Player layer to both masks so that attach points detect the player.
			mask = mask | 1 << LayerMask.NameToLayer("Player");
			ignoreLayers = ignoreLayers | 1 << LayerMask.NameToLayer("Player");
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			sr.sprite = attachSprite;
			sr.sortingLayerName = c.fruitLayerName;
			sr.sortingOrder = c.fruitOrder;

			// Stores this node's sibling index plus one, so the third child gives childLevel 3. If
			// the node is not found, the loop leaves childLevel at childCount.
			for (childLevel = 0; childLevel < transform.parent.childCount; childLevel++)
			{
				if (transform.parent.GetChild(childLevel) == transform)
				{
					childLevel++;
					break;
				}
			}
		}

		base.Start();
	}

	protected override void CollideWith(PhysicsBase pb, Collider2D hit)
	{
		if (!attachPoint)
			return;

		if ((hit.gameObject.layer == LayerMask.NameToLayer("Player")) && pb.GetComponent<NewPlayer>())
			InteractWithPlayer(pb.GetComponent<NewPlayer>());
		else
			base.CollideWith(pb, hit);
	}

	private void InteractWithPlayer(NewPlayer p)
	{
		// Each contact while the player is still tethered refreshes tetherTime, so a new grab
		// needs 0.5 s without tethered contact.
		if (p.tether)
			tetherTime = Time.time;
		else if ((Time.time - tetherTime) > 0.5f)
		{
			// Clears upward speed but keeps falling speed before snapping the player onto the
			// node.
			p.velocity.y = Mathf.Min(0, p.velocity.y);
			p.Teleport(transform.position);

			p.tether = transform;
			GetComponentInParent<Chain>().AttachPlayer(childLevel);
		}
	}

	public void DetachPlayer()
	{
		GetComponentInParent<Chain>().DetachPlayer();
	}
}
