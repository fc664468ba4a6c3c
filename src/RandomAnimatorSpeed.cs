/*
 * Gives the Animator on this object a random playback speed between 0.3 and 1.5 at start.
 */
using UnityEngine;

public class RandomAnimatorSpeed : MonoBehaviour {

    Animator animator;

	// Use this for initialization
	void Start () {
        animator = GetComponent<Animator>();
        animator.speed = Random.Range(0.3f, 1.5f);
	}
}
