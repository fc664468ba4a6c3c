/*
 * Removes its GameObject on the first frame after play starts.
 */
using UnityEngine;

public class DestroyOnPlay : MonoBehaviour 
{

    private void Update()
    {
        Destroy(gameObject);
    }
}
