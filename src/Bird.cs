/*
 * Makes a single bird that bobs in its cage until freed, then trails the player with an easing
 * follow. Update picks caged or free movement each frame. While free it can carry a hook object
 * that tilts with its sideways motion.
 */
using UnityEngine;

public class Bird : MonoBehaviour {

	[SerializeField] Sprite[] frames;
	[SerializeField] float animSpeed;
	[SerializeField] AudioClip gateUnlock;
	int animFrame = 0;

	[SerializeField]
	Vector2 rootOffset;
	Vector2 offset;

	Transform player, hook;
	float dist, speed, flip, dir;

	float minSpeed = 0.5f, maxSpeed = 2f;
	float minDist = 0.5f;

	[SerializeField]
	public bool free;

	public static Bird b;

	// Use this for initialization
	void Start () {
		if (b == null) {
			b = this;
		} else {
			Destroy(gameObject);
		}

		player = GameObject.Find("Player").transform;
		// Caged bobbing centers on this starting position; FreeBird later replaces it with an
		// offset from the player.
		rootOffset = transform.position;
		offset = rootOffset;
		InvokeRepeating("Animate", 0, animSpeed);
	}

	void Update () {
		// Eases toward the player's facing at rate 5, so the bird swaps sides smoothly when the
		// player turns.
		flip = Mathf.Lerp(flip, player.GetComponent<NewPlayer>().faceDir, Time.deltaTime * 5);
		if (free) {
			Flutter();
			FollowPlayer();
		} else {
			CagedFlutter();
		}
		if (hook != null) {
			SwingHook();
		}
	}

	void Flutter () {
		offset.y = rootOffset.y + (Mathf.Sin(Time.time * 3f) / 1.5f);
		// With rootOffset (-0.75, 0.75) and flip 1, the bird hovers 0.75 left of the player,
		// swaying up to 0.5 sideways and about 0.67 vertically.
		offset.x = (flip * rootOffset.x) + (Mathf.Cos(Time.time * 1.15f) / 2f);
	}

	void Animate () {
		animFrame++;
		animFrame = animFrame % frames.Length;
		GetComponent<SpriteRenderer>().sprite = frames[animFrame];
	}

	void CagedFlutter () {
		// The caged bob is only 1/6 high and is set in world space, not relative to the player.
		offset.y = rootOffset.y + (Mathf.Sin(Time.time * 3f) / 6f);
		transform.position = offset;
	}

	public void FreeBird () {
		free = true;
		AudioPool.PlayOneShot(gateUnlock);

		b.transform.SetParent(null);
		if (this == b) DontDestroyOnLoad(this);

		var sprRend = GetComponent<SpriteRenderer>();
		var diaPar = GetComponent<DialogueParser>();
		var diaTrig = GetComponent<DialogueTrigger>();

		sprRend.sortingLayerName = "Player";
		sprRend.sortingOrder = 0;
		diaPar.enabled = false;
		diaTrig.DestroyInteract();
		diaTrig.enabled = false;
		rootOffset = new Vector2(-0.75f, 0.75f);
	}

	public void SetHook (bool enable) {
		if (enable) {
			hook = GameObject.Find("Insulin Graphic").transform;
			// The BoneFollower is turned off so it no longer moves the hook once it is parented to
			// the bird.
			hook.GetComponent<Spine.Unity.BoneFollower>().enabled = false;
			hook.localScale *= 0.75f;
			hook.SetParent(b.transform);
			hook.localPosition = Vector3.zero;
			hook.GetComponentInChildren<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
			hook.GetComponentInChildren<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder;
		} else {
			Destroy(hook.gameObject);
			hook = null;
		}
	}

	void FollowPlayer () {
		Vector2 target = (Vector2)player.position + offset;
		dist = ((Vector2)transform.position - target).sqrMagnitude;
		// dist is squared, so the 0.5 threshold is about 0.71 units: farther away, speed eases
		// toward 2; closer, toward 0.5.
		speed = dist > minDist ? Mathf.Lerp(speed, maxSpeed, Time.deltaTime) : Mathf.Lerp(speed, minSpeed, Time.deltaTime);
		Vector3 pos = (Vector2.Lerp(transform.position, (Vector2)player.position + offset, Time.deltaTime * speed));
		// Old minus new x over the frame time, so moving right at 1 unit per second gives dir -1,
		// and SwingHook tilts the hook toward -5 degrees.
		dir = (transform.position.x - pos.x) / Time.deltaTime;
		transform.position = pos;
	}

	void SwingHook () {
		hook.localRotation = Quaternion.Lerp(hook.localRotation, Quaternion.Euler(0f, 0f, dir * 5f), Time.deltaTime);
	}
}
