/*
 * Keeps the main camera inside the current ScreenBox and switches parallax layers when the player
 * enters another box. SetActive caches the camera's allowed range and rebuilds
 * CameraSettings.layers from the box's children or from Global Parallax. It then snaps to the
 * box's remembered position, after which Update eases toward MoveCamera's target every frame. The
 * static c hands the camera between FadeLoader's borrow and return calls.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
	private static CameraMovement p_c;
	public static CameraMovement c
	{
		get { return p_c; }
		set
		{
			// Assigning the same camera does nothing; otherwise the old one goes back to
			// FadeLoader and loses its active box before the new one is borrowed.
			if (p_c == value) return;
			if (p_c)
			{
				FadeLoader.fl.ReturnToCamera(p_c);
				p_c.active = null;
			}
			FadeLoader.fl.BorrowFromCamera(value);
			p_c = value;
		}
	}
	public CameraSettings camset { get; private set; }

	public ScreenBox active;
	public NewPlayer player;

	Vector2 min, max;
	Vector2 playerRange;
	Vector2 playerOffset = Vector2.zero;
	public Vector2 size;

	[SerializeField] float cameraEasing = 0.25f, offsetCameraEasing = 5;

	GameObject currentParallax;

	// Use this for initialization
	void Start()
	{
		if (c == null) c = this;
		player = GameObject.Find("Player").GetComponent<NewPlayer>();
		camset = GetComponent<CameraSettings>();
		// The orthographic size is half the view height, so size 5 at 16:9 gives a view 10 high
		// and about 17.78 wide.
		size.y = Camera.main.orthographicSize * 2;
		size.x = size.y * Camera.main.aspect;
		SetGlobal();
	}
	public void SetGlobal()
	{
		if (!GameObject.Find("Global Parallax")) return;
		foreach (Transform t in GameObject.Find("Global Parallax").transform)
		{
			GetComponent<CameraSettings>().layerOrigins.Add(new Vector3(t.position.x, t.position.y, 0));
		}
	}

	private void Update()
	{
		if (!active) return;
		MoveCamera();
	}

	public delegate void ScreenChangeDelegate();
	public static ScreenChangeDelegate onScreenTransition;

	//move camera to specified level bounds
	public void SetActive(ScreenBox sb)
	{
		if (active == sb) return;
		if (active) active.collidersActive = false;
		FadeLoader.RefreshScreenTriggers();

		active = sb;
		playerOffset = sb.playerOffset;
		playerRange = new Vector2(active.max.x - active.min.x, active.max.y - active.min.y);
		// These are limits for the camera center: a box 30 wide centered at 0 with a 20 wide view
		// gives -5 to 5. A box narrower than the view makes the offset negative, and Min/Max then
		// lock that axis to the center.
		min = new Vector2(Mathf.Min(active.center.x - (active.width - size.x) / 2, active.center.x), Mathf.Min(active.center.y - (active.height - size.y) / 2, active.center.y));
		max = new Vector2(Mathf.Max(active.center.x + (active.width - size.x) / 2, active.center.x), Mathf.Max(active.center.y + (active.height - size.y) / 2, active.center.y));

		if (sb.transform.childCount > 0) //has layers
		{
			SetParallax(sb.gameObject);
		}
		else
		{
			SetParallax(GameObject.Find("Global Parallax"));
			camset.UpdateParallax();
		}

		// Restores the box's last camera spot and resets the parallax baseline so the jump isn't
		// applied to layers as movement. It then places the camera without easing.
		SetCamPos(active.lastCamPos);
		camset.SkipParallax();
		MoveCamera(false);
		if (onScreenTransition != null) onScreenTransition();
	}
	void SetCamPos(Vector3 pos)
	{
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }
	void MoveCamera(bool lerp = true)
	{
		Vector2 plPos = (Vector2)player.transform.position + playerOffset;
		Vector2 percentPos = new Vector2((plPos.x - active.min.x) / playerRange.x, (plPos.y - active.min.y) / playerRange.y);
		// Maps the inner 10%-90% of the box to 0-1: 50% stays 0.5, 10% or less gives 0, and 95%
		// gives 1.06, which is clamped to 1.
		percentPos.x = Mathf.Clamp((percentPos.x - 0.1f) / 0.8f, 0, 1);
		percentPos.y = Mathf.Clamp((percentPos.y - 0.1f) / 0.8f, 0, 1);
		Vector2 camPos = Vector2.zero;
		if (playerOffset == Vector2.zero) //use cinematic camera movement
		{
			camPos = new Vector2(percentPos.x * (max.x - min.x) + min.x, percentPos.y * (max.y - min.y) + min.y);
		}
		else
		{
			camPos = new Vector2(Mathf.Clamp(plPos.x, min.x, max.x), Mathf.Clamp(plPos.y, min.y, max.y));
		}
		if (lerp)
		{
			// Closes a fraction of the gap each frame equal to deltaTime times the easing; at 60
			// fps, 0.25 closes about 0.4% and 5 about 8%.
			camPos = Vector2.Lerp((Vector2)transform.position, camPos, Time.deltaTime * (playerOffset != Vector2.zero ? offsetCameraEasing : cameraEasing));
		}
		SetCamPos(camPos);
	}

	void SetParallax(GameObject go)
	{
		//deactivate currentlayers
		if (currentParallax != null)
		{
			foreach (Transform t in currentParallax.transform)
			{
				t.gameObject.SetActive(false);
			}
		}

		currentParallax = go;
		camset.layers = new List<Transform>();

		List<Transform> layers = new List<Transform>();
		foreach (Transform tl in go.transform)
		{
			layers.Add(tl);
		}

		// Top-level children are switched on; those tagged ParallaxGroup are flattened into their
		// layers instead of being moved as one.
		foreach (Transform t in layers)
		{
			t.gameObject.SetActive(true);
			if (t.tag == "ParallaxGroup")
			{
				RecursiveAdd(t);
			}
			else
			{
				camset.layers.Add(t);
			}
		}
	}
	void RecursiveAdd(Transform t) //any groups must be pure (only contain layers)
	{
		foreach (Transform lay in t)
		{
			// An empty tagged group becomes a single layer.
			if (lay.childCount > 0 && lay.tag == "ParallaxGroup")
			{
				RecursiveAdd(lay);
			}
			else
			{
				camset.layers.Add(lay);
			}
		}
	}

	public Vector2 GetSize()
	{
		// Reads the camera on every call, unlike size, which is cached in Start.
		float vSize = Camera.main.orthographicSize * 2;
		return new Vector2(vSize * Camera.main.aspect, vSize);
	}
}
