/*
 * Builds a rope from child physics nodes by tethering each node to its neighbours and to the
 * chain's transform, and draws it with a LineRenderer through the node positions. AttachPlayer
 * splits the nodes at an index and tethers the player to the anchor. It then rebuilds the left
 * part between the anchor and the player, and the right part hanging from the player. DetachPlayer
 * clears all tethers and rebuilds the single chain. Update also turns each child to face along the
 * line between its neighbours.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Chain : MonoBehaviour {
	public string sortingLayerName;
	public int sortingOrder;
	public string fruitLayerName;
	public int fruitOrder;

	Transform player;
	LineRenderer line;
	bool attached;
	/// <summary>
	/// Rest distance between adjacent nodes; every anchor distance is a multiple of it.
	/// </summary>
	float radius = 1f;

	List<PhysicsBase> allNodes = new List<PhysicsBase> ();


	void Start () {
		line = GetComponent<LineRenderer> ();

		line.useWorldSpace = true;

		line.sortingLayerName = sortingLayerName;
		line.sortingOrder = sortingOrder;

		for (int i = 0; i < transform.childCount; i++) {
			allNodes.Add (transform.GetChild (i).GetComponent<PhysicsBase>());
		}

		SetupChain (allNodes, transform, 0f);

		line.positionCount = allNodes.Count;
		// Width comes from the texture height; for example, a 90-pixel texture gives 0.5 world
		// units.
		line.startWidth = line.material.mainTexture.height / 180f;
		line.endWidth = line.startWidth;
	}

	public void AttachPlayer (int nodeIndex) {
		if (attached) {
			return;
		}

		attached = true;

		List<PhysicsBase> leftChain = new List<PhysicsBase> ();
		List<PhysicsBase> rightChain = new List<PhysicsBase> ();

		// The player's tether to the anchor is (nodeIndex - 1) node spacings long.
		player.GetComponent<PhysicsBase> ().AddTether(transform, ((nodeIndex - 1) * radius));
		player.GetComponent<NewPlayer> ().onTether = true;

		for (int i = 0; i < allNodes.Count; i++) {
			allNodes [i].RemoveAllTethers ();
			if (i < nodeIndex) {
				leftChain.Add (allNodes [i]);
			} else {
				rightChain.Add (allNodes [i]);
			}
		}

		Transform anchor = transform;
		SetupChain (leftChain, anchor, 0f, player, 0f);
		SetupChain (rightChain, player, radius);
	}

	public void DetachPlayer () {
		if (!attached) {
			return;
		}

		attached = false;

		player.GetComponent<PhysicsBase> ().RemoveAllTethers();
		player.GetComponent<NewPlayer> ().tether = null;
		for (int i = 0; i < allNodes.Count; i++) {
			allNodes [i].RemoveAllTethers ();
		}

		SetupChain (allNodes, transform, 0f);
	}

	void SetupChain (List<PhysicsBase> nodes, Transform anchor1, float radius1, Transform anchor2 = null, float radius2 = 0f) {
		for (int i = 0; i < nodes.Count; i++) {
			if (i > 0) {
				nodes [i].AddTether (nodes [i - 1].transform, radius);
			}
			if (i < nodes.Count - 1) {
				nodes [i].AddTether (nodes [i + 1].transform, radius);
			} 
			if (i > 0 && i < nodes.Count) {
				if (anchor2) {
					// With two anchors, node i is tethered i spacings from the first and (count -
					// i - 1) spacings from the second. For example, with 4 nodes, node 1 is 1 from
					// the anchor and 2 from the player.
					nodes [i].AddTether (anchor1, radius * i);
					nodes [i].AddTether (anchor2, radius * (nodes.Count - i - 1));
				} else {
					// While attached, this branch builds the part hanging from the player, and
					// each node sits one spacing further out. For example, node 2 is tethered 3 ×
					// radius from the player, after node 0 at radius1.
					nodes [i].AddTether (anchor1, radius * (i + (attached ? 1 : 0)));
				}
			}
			if (i == 0) {
				nodes [i].AddTether (anchor1, radius1);
			} 
			if (anchor2 && i == nodes.Count - 1) {
				nodes [i].AddTether (anchor2, radius2);
			}
		}
	}

	void Update () {
		if (!player) {
			player = PlayerStats.Instance.transform;
		}

		for (int i = 0; i < transform.childCount; i++) {
			// Clamping makes each end node use itself as one neighbour, so it faces toward its
			// single real neighbour.
			int before = Mathf.Clamp (i - 1, 0, transform.childCount - 1);
			int after = Mathf.Clamp (i + 1, 0, transform.childCount - 1);

			Vector2 normal = transform.GetChild (before).position - transform.GetChild (after).position;
			float angle = Mathf.Atan2 (normal.y, normal.x) * Mathf.Rad2Deg - 90;
			transform.GetChild (i).eulerAngles = new Vector3 (0f, 0f, angle);
		}

		UpdateLine ();
	}

	void UpdateLine () {
		for (int i = 0; i < allNodes.Count; i++) {
			line.SetPosition (i, allNodes [i].transform.position);
		}
	}

	void OnDrawGizmos () {
		Gizmos.color = Color.green;		
		for (int i = 0; i < transform.childCount; i++) {
			Transform e = transform.GetChild (Mathf.Max (i - 1, 0));
			Transform s = transform.GetChild (i);

			Gizmos.DrawWireSphere (s.position, 0.15f);
			Gizmos.DrawLine (s.position, e.position);
		}
	}
}
