/*
 * Provides a public method that destroys this object's grandparent and everything under it.
 */
using UnityEngine;


public class DestroyTitle : MonoBehaviour {
	public void Destroy () {
		Destroy (transform.parent.parent.gameObject);
	}
}
