using UnityEngine;

public class Raycaster
{
    public RaycastHit2D[] hit { get; private set; }  //Returned by RaycastAll (used for debugging)

    private LayerMask mask;

    public float distance;                          //Calculated distance for raycast (based on length of collider width + collider offset)
    private Vector2 prevOrigin, prevDirection;
    private float prevTime;

    public Vector2 mainOrigin, mainDirection;       //Initial origin and direction of raycast, before distance is added (direction applies it's own distance +/- 1)

    public Transform parent;                        //Object to ignore raycast collisions from

    public bool isGroundCast;                       //Marks rays that determine the ground surface
    private bool canCollideWithPlatform;            //Allows for both smooth passthrough for platforms and smooth decollision from platforms & other surfaces
    private bool badCollide;

    /// <summary>
    /// Init must still run before use, or distance stays zero and every cast is empty.
    /// </summary>
    public Raycaster()                            //Instantiates a raycaster with null values for use in PhysicsBase's AddRaycaster()
    {
        mask = -1;
        prevOrigin = Vector2.zero;
        prevDirection = Vector2.zero;
    }

    public Raycaster(LayerMask mask)               
    {
        this.mask = mask;
        prevOrigin = Vector2.zero;
        prevDirection = Vector2.zero;
    }

	public void Init (LayerMask mask, Vector2 origin, Vector2 direction, Vector2 box, Transform t)      //Proper way to instantiate Raycaster objects (calculates distance)
    {
        this.mask = mask;
        this.parent = t;

        // Direction is normalized first, so distance is a true length from origin to the box edge.
        direction.Normalize();

        this.mainOrigin = origin;
        this.mainDirection = direction;
        
        prevOrigin = (Vector2)t.position + origin;
        prevDirection = direction;
       
        if (direction.x == 0)                                                   //Division by 0 handling
        {
            // For example, a 1x2 box with a downward ray from the centre gives 1.
            this.distance = Mathf.Abs(box.y / 2 * direction.y - origin.y);
            return;
        }

        float slope = direction.y / direction.x;

        if (slope == 0)
        {
            this.distance = Mathf.Abs(box.x / 2 * direction.x - origin.x);
            return;
        }

        //Point/Slope interception
        
        float xBound = box.x / 2 * Mathf.Sign(direction.x);                     //x value of nearest vertical boundary (box length or collider length)
        float xC = box.y / 2 * Mathf.Sign(direction.y);

        float b = origin.y - origin.x * slope;                                  //y-intercept     

        // For a slanted ray both edge crossings are found, and the nearer one is used so the ray
        // stays inside the box.
        float xBd = Vector2.Distance(origin, new Vector2(xBound, slope * xBound + b));      //Distance to "true" y-bounderies (sides)
        float xC2 = Vector2.Distance(origin, new Vector2((xC - b) / slope, xC));            //Distance to "true" x-bounderies (top/bottom)
        this.distance = Mathf.Min(xBd, xC2);                                                //Ensures that neither top/bottom or left/right bounderies are being overflowed by the distance

    }

    public void SetAsGround(bool isGround)                                  //Marks if the raycast is downward-facing (determining the ground)
    {
        isGroundCast = isGround;
    }

    public RaycastHit2D Raycast(Vector2 origin, Vector2 dir, int ignoreLayers = 0)          //Performs a raycast with defined ignore layers, and returns hit
    {
        LayerMask m;

        if (isGroundCast)
        {


            // Layer 9 is treated as one-way platforms. Ground casts see them only while not moving
            // up, or after a real platform contact, so the object can jump up through them.
            if (prevOrigin.y >= origin.y || canCollideWithPlatform)                               //If approaching downward and platform layer (4/9) is within the Mask, include platform layer
                m = mask | (1 << 9);                                                              //Additional checks are for allowing object to smoothly come off of a platform (handling later in code)
            else                                                                                  
                m = mask;                                                                         
        }
        else
            m = mask;


        // Layers are only removed when all bits of ignoreLayers are in m. Otherwise the
        // subtraction could flip unrelated bits.
        if ((m & ignoreLayers) == ignoreLayers)                                 //Ignores predefined layers
            m -= ignoreLayers;                                                  


        hit = Physics2D.RaycastAll(origin, dir, distance, m);                   //Raycasts all colliders in marked mask layers


        // Hits on the owner transform or its direct children are skipped, and the first other hit
        // is returned.
        for (int i = 0; i < hit.Length; i++)                                    //Loop to ensure that all hits are resolved
        {                                                                       /*                      
                                                                                    Since parent checks are done outside this class, we just want to nullify any hits
                                                                                    that would occur from a collision with parent object (which is confirmed outside class in 'parent' var)
                                                                                    and the collider's parent.
                                                                                    
                                                                                    If the raycast detects itself with the parent object
                                                                                    transform, the "hit" is skipped for the next one.
                                                                               */
            if (hit[i].collider != null && hit[i].collider.transform != parent && hit[i].collider.transform.parent != parent)          
            {
                if (hit[i].collider.gameObject.layer == 9)                          //If hit is a platform
                {
                    // A close hit on a non-Moving platform means the ray began inside it. It is
                    // skipped so the object passes through rather than snapping up.
                    if (hit[i].fraction < 0.5f && hit[i].collider.tag != "Moving")  //Checks if the hit is 'real' or if the object has not fully reached without collider (for platforms)
                                                                                    /* 
                     * Since platforms are one-way, we make sure that the raycast doesn't 
                        falsely detect collision when the contact point is much closer than the remaining raycast distance.
                     */             
                    {
                        canCollideWithPlatform = false;                             //Allows passthrough for next iteration
                        badCollide = true;
                    }
                    else 
                    {
                        canCollideWithPlatform = true;                              //On next iteration, casts up will collide with platform

                        prevOrigin = origin;
                        prevDirection = dir;
                        return hit[i];
                    }
                }
                else
                {
                   
                    canCollideWithPlatform = false;                                 //Allows passthrough for next iteration

                    prevOrigin = origin;
                    prevDirection = dir;
                    return hit[i];
                }
            }
            badCollide = false;
        }
        
        prevOrigin = origin;     //For debugging purposes
        prevDirection = dir;
        return new RaycastHit2D();
    }

    public void RemoveFromMask(string layer)                                        //Removes layer from ignore-mask
    {
        // NameToLayer gives -1 for an unknown name, and that shifts to the wrong bit.
        int adder = 1 << LayerMask.NameToLayer(layer);

        if ((mask & adder) == adder)
        {
            mask -= adder;
        }
    }

    public void AddToMask(string layer)                                             //Adds layer to ignore-mask
    {
        int adder = 1 << LayerMask.NameToLayer(layer);

        if ((mask & adder) != adder)
        {
            mask += adder;
        }
    }
	
	void OnDrawGizmos ()                    //For debug via inspector
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(this.prevOrigin, this.prevOrigin + this.prevDirection * this.distance);
	}

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(this.prevOrigin, this.prevOrigin + this.prevDirection * this.distance);
    }
}
