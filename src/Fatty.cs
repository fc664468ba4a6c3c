/*
 * Pops a character out of the way: Shrink plays a sound, turns off its collider and moves it to
 * the foreground. Over the next half second Update eases it to a fixed local spot and scale 0.05,
 * then snaps it to both.
 */
using UnityEngine;

public class Fatty : MonoBehaviour {

	[SerializeField] AudioClip popSound;

	bool shrinking = false;
	float shrinkStart;
	float shrinkTo = 0.05f, shrinkTime = 0.5f;
	Vector2 newPos = new Vector2(5.332f, -9.865f);

	public void Shrink() {
		AudioPool.PlayOneShot(popSound);
		shrinkStart = Time.time;
		shrinking = true;
		GetComponent<BoxCollider2D>().enabled = false;
		GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
		GetComponent<SpriteRenderer>().sortingOrder = 3;
	}

	void Update () {
		if (shrinking) {
            if (Time.time - shrinkStart < shrinkTime) {
                transform.localPosition = Vector2.Lerp(transform.localPosition, newPos, Time.deltaTime * 5f);
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * shrinkTo, Time.deltaTime * 10f);
			} else {
                transform.localPosition = newPos;
                transform.localScale = Vector3.one * shrinkTo;
				shrinking = false;
			}
		}
	}
}
