/*
 * Marks an object's position in the editor with a cyan wire cube when selected.
 */
using UnityEngine;

public class JumpTrigger : MonoBehaviour {

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        // The cube is one unit per side, centred on the position.
        Gizmos.DrawWireCube(transform.position, Vector3.one);
    }
}
