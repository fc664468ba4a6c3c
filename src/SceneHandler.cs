/*
 * When this object's name matches the active scene name on enable, switches the master audio mixer
 * to the named snapshot. If the audio pool is not ready yet, a coroutine waits frame by frame
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SceneHandler : MonoBehaviour {
	[SerializeField]
	string snapshotName;

	void OnEnable () {
		if (FadeLoader.activeScene == name) {
			Debug.Log ("Setting snapshot to " + snapshotName);
			if (AudioPool.ap) {
				AudioPool.ap.master.FindSnapshot (snapshotName).TransitionTo (0f);
			} else {
				StartCoroutine (WaitForAP ());
			}
		}
	}

	IEnumerator WaitForAP () {
		while (!AudioPool.ap) {
			yield return null;
		}

		AudioPool.ap.master.FindSnapshot (snapshotName).TransitionTo (0f);
	}
}
