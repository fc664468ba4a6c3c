using UnityEngine;

public class MegaDoorTeleporter : MonoBehaviour {

    [SerializeField] Transform[] targets;

    public void TeleportPlayer() {
        NewPlayer.p.disabled = false;

        // Every target takes the player's position; the player is moved only if listed.
        for (int i = 0; i < targets.Length; i++) {
            targets[i].transform.position = NewPlayer.p.transform.position;
        }
    }
}
