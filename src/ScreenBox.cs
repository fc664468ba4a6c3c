/*
 * Defines a rectangular screen area for the camera. Start enlarges foreground children, hides all
 * children until CameraMovement.SetParallax reactivates them, and derives min and max. Each Update
 * tests GameMaster.frameActivators against those bounds. The player entering makes this the
 * camera's active box, and other activators switch on children with 2D colliders. lastCamPos lets
 * the camera resume where it left this box.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenBox : MonoBehaviour
{
    public enum CameraSize { Default, ZoomIn, ZoomOut, Custom }
	[HideInInspector]public CameraSize cameraSize = CameraSize.Default;

	[HideInInspector]public float width;  //exact measurement
	[HideInInspector]public float height; //exact measurement
    [HideInInspector]public Vector2 center; //exact measurement
    [HideInInspector]public float camOrtho;

	Transform player;

	[HideInInspector]public Vector2 min, max; //result
    public enum BoxSize { MatchCameraSize, SlightParallax, Large, Custom }
	[HideInInspector]public BoxSize boundingSize = BoxSize.Custom;
	[HideInInspector]public Vector2 focusOffset = Vector2.zero;
	public Vector2 playerOffset = Vector2.zero;

	[HideInInspector]public bool moveFocus = false, moveWithTransform = true;
	[HideInInspector]public Vector3 lastCamPos;
	[HideInInspector]public bool collidersActive;

    // Start is called before the first frame update
    void Start()
    {
		//set all children inactive, set their size normally (in transition)
		CameraSettings camset = CameraMovement.c.camset;
		// Needs CameraMovement.c and its camset already set. Copying the children first keeps the
		// reparenting below from disturbing the enumeration.
		List<Transform> children = new List<Transform>();
		foreach (Transform t in transform)
		{
			children.Add(t);
		}
		//make foreground huge
		for (int i = 0; i < children.Count; i++)
		{
			if (children[i].GetComponent<Transition>()) continue; //automatically handled
			if (children[i].position.z < camset.orthoZero && children[i].name != "ProceduralForegroundContainer")
			{
				// Children in front of orthoZero get a negative share and drift against the
				// camera, so their container grows with that drift. With orthoZero 0, orthoBack 30
				// and z -6, percent is 0.2. A box 40 wide with a 20 wide view gives distW 4, and
				// if that beats distH, the scale is 1 + 4/40 × 1.1 = 1.11.
				float percent = (camset.orthoZero - children[i].position.z) / (camset.orthoBack - camset.orthoZero);
				float distW = (percent * (width - CameraMovement.c.size.x));
				float distH = (percent * (height - CameraMovement.c.size.y));
				bool wRelevant = distW > distH
                    ;
                //parent container
                GameObject container = new GameObject("ProceduralForegroundContainer");
				container.transform.SetParent(transform);
				// The container is placed at the child's z and at the box's center on the chosen
				// axis, so scaling spreads evenly along that axis.
				container.transform.localPosition = new Vector3(0, 0, children[i].position.z);
				container.transform.localPosition += wRelevant ? new Vector3(0, children[i].localPosition.y, 0) :
					new Vector3(children[i].localPosition.x, 0, 0);
				children[i].SetParent(container.transform);

				float dist = wRelevant ? distW / width : distH / height;
				float leftPadding = 0.1f;

				container.transform.localScale = Vector3.one * (1 + dist * (1 + leftPadding));

				container.SetActive(false);
			}
			else
			{
				children[i].gameObject.SetActive(false);
			}
		}

		min = new Vector2(center.x - width / 2, center.y - height / 2);
		max = new Vector2(center.x + width / 2, center.y + height / 2);

		// The first visit starts the camera at center plus focusOffset.
		lastCamPos = center + focusOffset;
	}

	// Update is called once per frame
	void Update()
	{
		// The first frame only caches the player, so CheckActive begins on the next one.
		if (player == null)
		{
			player = NewPlayer.p.transform;
			return;
		}
		CheckActive();
    }

	void CheckActive()
	{
		bool inside = false;
		//if player inside this, setactive, else setcolliders
		for (int i = 0; i < GameMaster.frameActivators.Count; i++)
		{
			// Bounds are strict: an activator exactly on an edge counts as outside.
			if (GameMaster.frameActivators[i].position.x > min.x)
			{
				if (GameMaster.frameActivators[i].position.x < max.x)
				{
					if (GameMaster.frameActivators[i].position.y > min.y)
					{
						if (GameMaster.frameActivators[i].position.y < max.y)
						{
							inside = true;
							if (GameMaster.frameActivators[i] == NewPlayer.p.transform)
							{
								if (CameraMovement.c.active == this)
								{
									// Saved every frame so SetActive can restore this spot on
									// re-entry.
									lastCamPos = CameraMovement.c.transform.position;
								}
								else
								{
									CameraMovement.c.SetActive(this);
								}
							}
							else if (!collidersActive)
							{
								collidersActive = true;
								SetColliders(transform, true);
							}
						}
					}
				}
			}
		}
		// The player counts as inside but never turns colliders on by itself.
		if (!inside && collidersActive)
		{
			collidersActive = false;
			SetColliders(transform, false);
		}
    }

	void SetColliders(Transform t, bool enabled)
	{
		// The camera's active box keeps its colliders on. Children that have children are recursed
		// with true, and a child is toggled when it or a descendant has a Collider2D.
		if (CameraMovement.c.active == this) enabled = true;
		foreach (Transform tt in t)
		{
			if (tt.childCount > 0) SetColliders(tt, true);//always active for children
			if (tt.GetComponent<Collider2D>() || tt.GetComponentInChildren<Collider2D>())
			{
				tt.gameObject.SetActive(enabled);
			}
		}
	}

	private void OnDrawGizmos()
    {
        if (Application.isEditor)
        {
            // Recomputed on every editor draw so the outline follows inspector edits; yellow marks
            // the starting camera point.
            min = new Vector2(center.x - width / 2, center.y - height / 2);
            max = new Vector2(center.x + width / 2, center.y + height / 2);
        }

        //draw edges / controls
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(center, 0.25f);

        Gizmos.DrawLine(min, new Vector2(min.x, max.y));
        Gizmos.DrawLine(new Vector2(min.x, max.y), max);
        Gizmos.DrawLine(max, new Vector2(max.x, min.y));
        Gizmos.DrawLine(new Vector2(max.x, min.y), min);

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(center + focusOffset, 0.25f);
    }

	private void OnDrawGizmosSelected()
	{
		// Same drawing in green while selected.
		if (Application.isEditor)
		{
			min = new Vector2(center.x - width / 2, center.y - height / 2);
			max = new Vector2(center.x + width / 2, center.y + height / 2);
		}

		//draw edges / controls
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(center, 0.25f);

		Gizmos.DrawLine(min, new Vector2(min.x, max.y));
		Gizmos.DrawLine(new Vector2(min.x, max.y), max);
		Gizmos.DrawLine(max, new Vector2(max.x, min.y));
		Gizmos.DrawLine(new Vector2(max.x, min.y), min);

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(center + focusOffset, 0.25f);
	}
}
