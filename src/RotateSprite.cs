/*
 * Turns a list of objects in steps, using its own object when the list is empty. Each time the
 * counter passes tickInterval, every object rotates by speed times one frame's deltaTime about the
 * back axis, a tick sound plays if one is set, and the counter restarts. With tickInterval 0 it
 * turns on every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotateSprite : MonoBehaviour {

    public List<GameObject> whichObjects = new List<GameObject>();

    public float speed;

    [SerializeField] float tickCounter;
    public float tickInterval;
    [SerializeField] AudioClip tickSound;
    [SerializeField] float soundRange = 25;

    // Use this for initialization
    void Start () {
	    if(whichObjects.Count < 1) whichObjects.Add(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
        tickCounter += Time.deltaTime;
        if(tickCounter > tickInterval) {
            for(int i = 0; i < whichObjects.Count; i++)
                whichObjects[i].transform.Rotate(Vector3.back * Time.deltaTime * speed);
            if (tickSound)
                AudioPool.PlayOneShot(tickSound, 0.4f, Random.Range(0.8f, 1.1f), true, soundRange, true);
            tickCounter = 0;
        }
	}
}
