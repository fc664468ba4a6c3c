/*
 * Test controller on PhysicsBase. After the base update it reads raw input and sets a horizontal
 * move unless the slope is too steep. It also handles jumps, and holding down switches off
 * friction and slope sticking for a slide. The move is handed over through pendingVelocity each
 * frame.
 */
using UnityEngine;

public class TestBox : PhysicsBase 
{
    public float jumpVelocity=15;
    public Vector2 move;
    private float prevJump;
    private bool jumping;
    private float d_Friction;
    private float d_maxSlope;
    private float d_fullStickSlope;
    private float d_stickRange;
    protected override void Start()
    {
        // The defaults saved here are restored whenever down is released.
        d_Friction = friction;
        d_maxSlope = maxSlope;
        d_fullStickSlope = fullStickSlope;
        d_stickRange = stickRange;

        base.Start();
    }

    protected override void Update()
    {
        base.Update();
        if (angle < maxSlope)
        {
            move = new Vector2(Input.GetAxis("Horizontal2")*Time.fixedDeltaTime,0);
        }
        else
        {
            move = Vector2.zero;
        }
        // Jumps only when the axis crosses 0.5 upward, and jumping blocks another jump for 0.25
        // seconds until ResetJump runs.
        if (Input.GetAxis("Jump")>0.5f && prevJump<=0.5f && !jumping)
        {

            // A falling body has its vertical speed replaced rather than added to, so the fall
            // does not weaken the jump.
            if (velocity.y<0)
            {
                velocity.y = jumpVelocity * Time.fixedDeltaTime;
            }
            else
            {
                velocity.y += jumpVelocity * Time.fixedDeltaTime;
            }
            jumping = true;
            Invoke("ResetJump", .25f);
        }
        if (Input.GetAxis("Vertical2")<-0.5f)
        {
            friction = 0;           
            maxSlope = 0;
            fullStickSlope = 0;
            stickRange = 0;
            GetComponent<SpriteRenderer>().color = Color.blue;
        }
        else
        {
            friction = d_Friction;
            maxSlope = d_maxSlope;
            fullStickSlope = d_fullStickSlope;
            stickRange = d_stickRange;
            GetComponent<SpriteRenderer>().color = new Color(0,.5f,0);
        }

        prevJump = Input.GetAxis("Jump");
        pendingVelocity = move;
    }
    private void ResetJump()
    {
        jumping = false;
    }
}
