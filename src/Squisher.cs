/*
 * Squash and stretch for a body on a PhysicsBase. Each physics step it averages the ground normals
 * the body touches, and a sharp change in that angle while the body slows kicks the inherited
 * spring. The spring value widens and flattens squishObject as it settles back to zero. Slippery
 * Stepper surfaces near their jump point also launch the body by rewriting its velocity and
 * limits.
 */
using UnityEngine;

public class Squisher : Springer
{
    [SerializeField]
    private Transform squishObject;
    [SerializeField]
    private float minAngle = 10;
    [SerializeField]
    private float maxAngle = 90;
    [SerializeField]
    private float minSquish = .5f;
    [SerializeField]
    private float maxSquish = .9f;
    [SerializeField]
    private float baseLaunchForce = 10;
    [SerializeField]
    private PhysicsBase pb;

    private Vector3 defaultScale;
    
    private Vector2 prevV;
    private Vector2 curV;

    private float prevGN;
    private float curGN;

    private float mainFriction;
    private float mainMaxSpeed;
    private bool launching;

    // Use this for initialization
    protected override void Start()
    {
        // Friction and the speed cap are stored here so a launch can restore them.
        defaultScale = squishObject.localScale;
        mainFriction = pb.friction;
        mainMaxSpeed = pb.maxSpeed;
        base.Start();
    }

    void FixedUpdate ()
    {
        prevGN = curGN;
        curGN = GetGroundAngle();

        prevV = curV;
        curV = pb.velocity;

        float angleChange = Mathf.Abs(curGN - prevGN);

        // Only an impact counts: the angle must change by more than minAngle in one step while the
        // speed drops.
        if (angleChange > minAngle && curV.sqrMagnitude<prevV.sqrMagnitude) 
        {
            //squish as a function of angle from min along range
            current = Mathf.Clamp01((angleChange - minAngle) / (maxAngle - minAngle)) * (maxSquish-minSquish) + minSquish;
        }
        // Relaxes the squish toward 0; e.g. a 50 degree change with the default settings starts it
        // at (40/80)·0.4+0.5 = 0.7.
        SpringStep(0,0, 9999);

        // A positive current widens x and shortens y by the same amount.
        squishObject.localScale = new Vector3(defaultScale.x + current, defaultScale.y - current, defaultScale.z);
    }

    float GetGroundAngle()
    {
        Vector2 baseNormal = Vector2.zero;
        int normalCount = 0;

        for (int c = 0; c < pb.cols.Count; c++)
        {
            // Only contacts on the Ground and Platform layers count toward the angle.
            if ((pb.cols[c].gameObject.layer==LayerMask.NameToLayer("Ground") ||pb.cols[c].gameObject.layer==LayerMask.NameToLayer("Platform") ))
            {
                Stepper s = pb.cols[c].GetComponent<Stepper>();
                if ((s && s.slippery) || launching)
                {
                    // Within 1 unit of the jump point, friction is removed and the speed cap
                    // raised once. Both are restored on the next ground away from the point,
                    // slippery or not.
                    if (s && s.slippery && ((Vector2)transform.position-(Vector2)s.jumpPoint.position).sqrMagnitude<1)
                    {
                        if (!launching)
                        {
                            pb.friction = 0;
                            pb.maxSpeed = 30;
                            // Horizontal speed is scaled by bestJump.x, while vertical speed is
                            // replaced by bestJump.y times baseLaunchForce per fixed step.
                            pb.velocity = new Vector2(s.bestJump.x*pb.velocity.x, s.bestJump.y*baseLaunchForce*Time.fixedDeltaTime);
                        }
                        launching = true;
                    }
                    else if (launching)
                    {
                        launching = false;
                        pb.friction = mainFriction;
                        pb.maxSpeed = mainMaxSpeed;
                    }                   
                }
                
                //this ground contributes
                normalCount++;
                baseNormal += pb.colNormals[c];
            }
        }
        //take the average of our normals
        baseNormal /= normalCount;
        // Degrees of the mean normal, e.g. flat ground (0,1) gives 90 and a normal of (1,0) gives
        // 0.
        return Mathf.Atan2(baseNormal.y, baseNormal.x) * Mathf.Rad2Deg;
    }
}
