/*
 * Squashes and springs an image when the Stepper on this object fires, and also launches the
 * player with a forced jump. Update adds both handlers once. After that, each frame runs one step
 * of a damped spring on the image's scale until its velocity is almost zero.
 */
using UnityEngine;

public class ButtBouncer : MonoBehaviour {

    [SerializeField] Transform img;
    [SerializeField] float bouncePower = 17;
    [SerializeField] bool requireJump = false;
    float damping = 0.1f;
    Stepper s;

    Vector3 defaultScale;
    float acceleration, velocity;
    float scale;
    bool isBouncing = false;

    // Use this for initialization
    void Start () {
        defaultScale = img.localScale;
        s = GetComponent<Stepper>();
	}
	
	// Update is called once per frame
	void Update () {

        // Handlers are added only while the delegate is null, so they are not added again every
        // frame. If another script hooked this Stepper first, these two are never added.
        if (s.stepActions == null) {
            s.stepActions += PlayerBounce;
            s.stepActions += BounceAnim;
        }

        if (isBouncing) {
            if (Mathf.Abs(velocity) < 0.00001f) {
                isBouncing = false;
                img.localScale = defaultScale;
            }
            else Bounce();
        }
    }

    void BounceAnim() {
        img.localScale = Vector3.one;
        velocity = 0.05f;
        isBouncing = true;
    }

    void PlayerBounce() {
        //if the player has to have jumped to bounce 
        if (!requireJump || NewPlayer.p.wasJumping) NewPlayer.p.ForceJump(bouncePower, 1, true);
    }

    void Bounce() {

        acceleration = -(Time.deltaTime * scale + velocity * damping);
        scale = Mathf.Max(-1, scale + velocity);
        velocity += acceleration;
        img.localScale = new Vector3(scale + defaultScale.x, defaultScale.y - scale, defaultScale.z);
    }
}
