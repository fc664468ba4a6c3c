/*
 * Rings the doorbell through the MindDoor on this object if there is one. Otherwise it plays one
 * of two AnimatorFunctions sounds, chosen by whether the opened doors match the sequence.
 */
using UnityEngine;

public class DoorbellSound : MonoBehaviour {

    MindDoor md;

    void Start() {
        md = GetComponent<MindDoor>();
    }
    // Use this for initialization
    public void PlayDoorbellSound () {
        if (md) md.PlayDoorbell();
        else if (MindDoor.sequence == MindDoor.openedDoors) GetComponent<AnimatorFunctions>().PlaySound4();
        else GetComponent<AnimatorFunctions>().PlaySound1();
	}
}
