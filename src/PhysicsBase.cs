using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Movement runs on fixed steps: FixedUpdate resolves collisions and sets nextPosition, and Update
/// eases the transform toward it. Velocity is a displacement per physics step, not per second.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class PhysicsBase : MonoBehaviour 
{
    [SerializeField]
    public Vector2 persistentForce = new Vector2(0, -0.75f);             //Direction and magnitude of natural downward velocity

    public float mass = 1.0f;                                           //Magnitude of resistance against velocities (will be massed against velocities when adding)
    public float friction = 0.25f;                                      //Magnitude of friction
    public float maxSlope = 60;                                         //Max angle at which player can walk
    public float maxSpeed = 0.5f;                                       //Max horizontal velocity
    public float maxFall = 0.75f;                                       //Max falling velocity

    public LayerMask mask;                                              //Mask defining collidable objects
    public LayerMask ignoreLayers;
    [SerializeField]
    protected bool followSlope = false;
    public bool kinematic = false;


    [SerializeField]                                                    //Reorientation occurs only after player has stood on that angle/surface for a short amount of time
    protected float fullStickSlope;                                     //Prevents player from jerking around from one surface to another and reorienting position
    [SerializeField]
    protected float stickRange;

    protected Vector2 box;                                              //Internal box collider dimensions
    protected Vector2 boxOffset;                                        //Internal box collider offset
    protected Vector2 normalAdjust;                                     //Total normal adjustments
    protected float angle;                                              //Angle relative to normal

    private static float fDTSquared = 0;

    protected List<Raycaster> raycasters = new List<Raycaster>();       //Rays projecting from the object

    protected List<Vector2> normalEffects = new List<Vector2>();        //Vector2's parallel with raycasters and denoting resulting normal adjustment per each raycast (increases processing efficency)

    protected Vector3 nextPosition;                                     //Internal variable for defining object's desired position at next Update
    public Vector2 velocity;                                            //Object's velocity per physics frame
    public Vector2 pendingVelocity;                                     //Objects velocity from external sources, accumulated for next physics frame
    protected Vector2 nextPendingVelocity;                              //Object's velocity that will be appended to pending velocity


    public Vector2 startLocation { get; private set; }                  //Original position of object

    public Vector2 groundNormal { get; protected set; }                 //Normal vector of collided ground

    public List<Collider2D> cols { get; protected set; }                //Currently colliding objects

    public List<Vector2> colNormals { get; protected set; }

    private List<Vector2> tetherFocus = new List<Vector2>();
    private List<Transform> tetherObject = new List<Transform>();
    private List<float> tetherRadius = new List<float>();
    private bool tethered = false;
    protected List<Collider2D> childColliders = new List<Collider2D>();
    private List<int> groundVals = new List<int>();

    protected float rotationPerFrame;


    protected virtual void Start ()                                     //Called when object is spawned in
    {
        startLocation = transform.position;
        colNormals = new List<Vector2>();
        cols = new List<Collider2D>();
        // Cached once for every instance through the static field. Zero is the unset marker, so a
        // changed fixedDeltaTime after the first Start is never seen.
        if(fDTSquared == 0)
            fDTSquared = Time.fixedDeltaTime * Time.fixedDeltaTime;

        BoxCollider2D box = GetComponent<BoxCollider2D>();

        nextPosition = transform.position;

        // Ray lengths come from this scaled size, so a later scale change leaves them stale until
        // SetRaycasts runs again.
        this.box = Vector2.Scale(box.size, transform.localScale);
        this.boxOffset = box.offset;

        SetRaycasts();

        childColliders = new List<Collider2D>(transform.GetComponentsInChildren<Collider2D>());
    }

    protected virtual void SetRaycasts()
    {
        AddRaycaster(Vector2.zero, Vector2.up, mask);
        AddRaycaster(Vector2.zero, Vector2.down, mask, true);
        AddRaycaster(Vector2.zero, Vector2.left, mask);
        AddRaycaster(Vector2.zero, Vector2.right, mask);
    }
	

	protected virtual void Update ()                                    //Called per graphical frame
    {
        // The step is scaled by the frame's share of a physics step, so the transform covers about
        // one velocity length per fixed step.
        if(transform.position != nextPosition)
            transform.position = Vector3.MoveTowards(transform.position, nextPosition, velocity.magnitude * (Time.deltaTime / Time.fixedDeltaTime));

        if(rotationPerFrame != 0)
        {
            transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + rotationPerFrame * Time.deltaTime);
        }

        
        if(followSlope)                                           //Goal is to visibly rotate encapsulating gameobject to normal (physics-wise, collider does not actually rotate)
        {                                                                   
            Quaternion q;

            // A zero ground normal means no ground was hit, so the sprite eases back upright. The
            // -90 turns the normal's angle into an upright rotation.
            if (groundNormal != Vector2.zero)
                q = Quaternion.Euler(0, 0, Mathf.Atan2(groundNormal.y, groundNormal.x) * Mathf.Rad2Deg - 90);              
            else                                                                                                    
                q = Quaternion.identity;

            transform.localRotation = Quaternion.Lerp(transform.localRotation, q, Time.deltaTime * 10);             
        }


        tethered = tetherFocus.Count > 0;    
        if (tethered)                                                       //If tethered, move tether to follow specified object
        {
            for (int i = 0; i < tetherObject.Count; i++)
                if (tetherObject[i])
                    tetherFocus[i] = tetherObject[i].position;
        }
    }

    protected virtual void FixedUpdate()                                //Called per physics frame
    {
        // Impulses added while this step runs land in nextPendingVelocity and apply one step
        // later, so a collision response never feeds back into the same step.
        pendingVelocity += nextPendingVelocity;                         //Clears next pending velocity
        nextPendingVelocity = Vector2.zero;

        // Snaps to the target even if Update's easing fell short, so collisions are always cast
        // from where the last step placed the object.
        transform.position = nextPosition;

        if (!kinematic)
            velocity = CalcPhysics(velocity + pendingVelocity);     //Imparts new velocity and gets new velocity from physics calcs
        else 
            velocity = CalcPhysics(velocity);                       

        // For example, a residue of 1e-5 per axis squares to 2e-10, below the cutoff, so the
        // object stops instead of creeping into a collider.
        if (velocity.sqrMagnitude < 1e-08f) velocity = Vector2.zero;  //Decimal cleanup (prevents object from being locked on collider)

        pendingVelocity = Vector2.zero;
	}

    //Adds a raycaster to the object with defined offset. // SHOULD BE ONLY ACCESSED DURING START()
    protected void AddRaycaster(Vector2 origin, Vector2 dir, LayerMask mask, bool isGround = false)
    {
        // Kinematic objects never register ground casts, so they get no groundNormal, no slope
        // behaviour, and no ground priority in CheckBadRaycasts.
        if (kinematic)
            isGround = false;

            Raycaster r = new Raycaster();

            r.Init(mask, origin, dir, box, transform);

            r.SetAsGround(isGround);            //Marks 'down'-facing raycasts

            raycasters.Add(r);                                                                               
            // normalEffects stays index-parallel with raycasters, and groundVals stores indices
            // into both, so the three must only be appended together.
            normalEffects.Add(Vector2.zero);

            if (isGround)
                groundVals.Add(normalEffects.Count - 1);           
    }                       //ground casts mark the downward casts for determining slopes and initiating terrain-specific behaviors

    protected void AddRaycaster(Vector2 origin, Vector2 dir)
    {
        // -1 sets every bit, so this overload casts against all layers.
        LayerMask mask = -1;

        AddRaycaster(origin, dir, mask, false);
    }

    public Vector2 CalcPhysics(Vector2 v)                               //Central method for handling physics
    {
        // The slope angle is signed by the side the last correction pushed from. It is read from
        // the previous step's normalAdjust, before this step's collisions are found.
        if (normalAdjust != Vector2.zero)                                   //Determines angle of nearest surface for tilt effects (friction code occurs later in method)                
            angle = Vector2.Angle(persistentForce, -normalAdjust) * -Mathf.Sign(normalAdjust.x);
        else
            angle = 0;
        

        Vector2 add = v + AddPersistentForce(angle);                        //Adds in constant downforce

        if (tethered)                                                       //Adjusts for any tethers affecting velocity
            add = AdjustForTethers(add);

        //////////////////////////////////////////////////////////////////////////////////
        //Effectively calculates frame's velocity by trimming any velocity that would collide objects
        //////////////////////////////////////////////////////////////////////////////////

        float incrDist = Mathf.Min(box.x, box.y) / 2;
        // Sweep in steps of half the smaller box side so a fast object cannot skip a thin
        // collider. For example, a 1x2 box moving 1.3 tests at 0.5, 1.0 and 1.3, and stops at the
        // first step that returns a normal.
        int multiplier = 0;
        Vector2 finalAdd = Vector2.zero;
        Vector2 n = Vector2.zero;
        
        while (add.magnitude >= multiplier * incrDist && n == Vector2.zero) //Gets intended velocity (adds smaller increments for granualarity of intended vector detection)
        {                                                                   //Returns at first collision to save significant checks/processing
            multiplier++;
            finalAdd = add.normalized * Mathf.Min(multiplier * incrDist, add.magnitude);   
            Vector2 pos2 = (Vector2)transform.position + this.boxOffset + finalAdd;
            CheckCollisions(pos2, out n);                                   
        }


        normalAdjust = n;

        add = finalAdd;

        // normalAdjust is already set to this step's sum, so CheckBadRaycasts trims it in place.
        CheckBadRaycasts();                                                 //Clears out incorrect normal adjustments from raycasts for clean and predictable physics resolution

        Vector2 futureDisp = add + normalAdjust;                            //futureDisp refers to 'future displacement'

        nextPosition = transform.position + (Vector3)futureDisp;            //Sets the next position for when 'Move()' is called in Update

        //Corrects for skipping over towards collider previously causing issues by casting with under footprint for one frame
        if((normalAdjust + add).sqrMagnitude - add.sqrMagnitude < 1e-7f || (cols.Count > 0 && cols[0].tag == "Moving" && Mathf.Abs(Vector2.Angle(cols[0].offset, futureDisp)) < 90))  
            v = futureDisp;    



        // Steeper than maxSlope, no friction is applied and both axes are clamped to maxFall, so
        // the object slides.
        if (Mathf.Abs(angle) > maxSlope)                                    //Checks for max slope
            return ClampSpeed(v, maxFall, maxFall);

        if (tethered)                                                       //If tethered, do not alter velocity in any way (tether has already been resolved - see AdjustForTethers() )
            return v;



        //Reduces horizontal velocity by friction or (surface-relative) tilt force

        float frictionDelta = 0;
        if (normalAdjust != Vector2.zero)                                   //If the object is in collision with platform, then it has "platform friction"
            frictionDelta = friction * Time.fixedDeltaTime * Mathf.Sign(v.x);

        // Friction may bring x to zero but never reverses it. For example, v.x = 0.002 with a
        // delta of 0.005 gives exactly zero.
        if ((v.x - frictionDelta) * v.x <= 0)
            frictionDelta = v.x;


        return ClampSpeed(v - new Vector2(frictionDelta, 0), maxSpeed, maxFall);           
    }

    private Vector2 AdjustForTethers(Vector2 add)                           //Adjusts velocity based on any tethers upon object
    {
        //Calculates how to 'push' the object into tether or how to trim the velocity so that the object does not pass the tether

        for (int i = 0; i < tetherFocus.Count; i++)                         
        {
            Vector2 temp = Vector2.zero;                                          

            Vector2 pos = (Vector2)transform.position + this.boxOffset + add;                      //Gets future position without any normal adjustments

            float dist = (pos - tetherFocus[i]).magnitude;                                         //Distance between future position and point of tether origin
            if (dist > tetherRadius[i])                                                            //If the future position is outside of the tether radius
            {
                // Pulls the future position back onto the circle. For example, 3 units from the
                // focus with radius 2 trims 1 unit along the outward direction.
                temp = (pos - tetherFocus[i]).normalized * (dist - tetherRadius[i]);               //Resolves distance trimming into temporary adjustment (normalized direction * overflow)

                add -= temp;    //Trims the add vector so that the pos variable would fit within the tether
            }
        }

        return add;
    }

    private Vector2 AddPersistentForce(float angle)                     //Adds in natural downward velocity and resolves angle-based tilt effects
    {
        if (Mathf.Abs(angle) < fullStickSlope + stickRange)             //Goal is to persist some of the downward velocity in relation to the direction of the slope (true for uphill and downhill)
        {
            Vector2 adjusted = (Vector2)(Quaternion.Euler(0, 0, angle) * (Vector3)persistentForce);       //Resolves how much downforce will be pushing into the slope

            // Up to fullStickSlope the force is fully turned into the slope. Over the next
            // stickRange degrees it blends back to plain persistentForce. For example, with
            // fullStickSlope 30 and stickRange 20, 40 degrees gives t = 0.5.
            float t = Mathf.Abs(angle) <= fullStickSlope ? 1 : 0;               //Calculates interpolant based on how close the angle is far from the max stickSlope angle,
                                                                                //at which point the magnitude of the persistent force will be fully outputted.        
            if (t != 1 && stickRange != 0)
            {
                t = Mathf.Clamp01(1 - (Mathf.Abs(angle) - fullStickSlope) / stickRange);
            }
            
            Vector2 finalDisp = persistentForce * (1 - t) + adjusted * t;  

            return finalDisp * Time.fixedDeltaTime;
        }

        return persistentForce * Time.fixedDeltaTime;
    } 

    private void CheckCollisions(Vector2 pos, out Vector2 n)                    //Performs raycast queries and determines normal adjustments from the object's velocity
    {
        cols.Clear();
        colNormals.Clear();

        n = Vector2.zero;
        this.groundNormal = Vector2.zero;

        bool collided = true;
        RaycastHit2D hit = new RaycastHit2D();                      //Placeholder
        int safeOffset = 0;

        // Each pass casts again with the normal built so far. Three passes at most, so contacts
        // that push back and forth still end.
        while(collided && safeOffset < 3)                           //Ensures that iterations cease if any infinite calculations occur, and casts off of temporary adjusted normal
        {
            safeOffset++;

            collided = false;                                       //Resets collided for calculating further normal adjusts

            //FOR EACH RAYCASTER
            for(int i = 0; i < raycasters.Count; i++)               
            {
                // groundNormal is rebuilt during these passes, so rays tilt with the ground found
                // in earlier casts of the same query. The -90 turns the normal's angle into a tilt
                // from upright, and no ground found leaves the rays upright.
                Quaternion q = groundNormal == Vector2.zero ? Quaternion.identity : Quaternion.Euler(0, 0, Mathf.Atan2(groundNormal.y, groundNormal.x) * Mathf.Rad2Deg - 90);           

                Vector2 dir = followSlope ? (Vector2)(q * raycasters[i].mainDirection) : raycasters[i].mainDirection;      

                //Raycasts each query note with no ignore layers (rightside)
                hit = raycasters[i].Raycast(pos + raycasters[i].mainOrigin + n, dir);     

                if (hit.collider == null || childColliders.Contains(hit.collider))                               //Checks for no collision or child collider collision
                {
                    normalEffects[i] = Vector2.zero;                                                             //Zeros out corresponding normal effect
                    continue;
                }

                
                if (rotationPerFrame != 0) rotationPerFrame = 0;                                                 //Resets rotationPerFrame if a any collisions occur

                PhysicsBase pb = hit.collider.GetComponent<PhysicsBase>();                                       //Gets collided PhysicsBase class to call respective methods for both PhysicsBase objects

                // The hit's layer is in ignoreLayers. It still gets a CollideWith, then the ray is
                // cast again without those layers to find real geometry.
                if ((ignoreLayers & 1 << hit.collider.gameObject.layer) == 1 << hit.collider.gameObject.layer)   //Checks if any surfaces of PhysicsBase object collider are ignore layer 
                {
                    //If the object does not have PhysicsBase class, check parent class (rightside)
                    if (!pb)
                        pb = hit.collider.GetComponentInParent<PhysicsBase>();                                  

                    if (pb) CollideWith(pb, hit.collider);                                                      //Collides with PhysicsBase object; active if pb was detected in last if/else if statement

                    hit = raycasters[i].Raycast(pos + raycasters[i].mainOrigin + n, dir, ignoreLayers);    //Check for collisions (besides the predefined ignore layers) (rightside)
                    if (hit.collider == null)
                    {
                        normalEffects[i] = Vector2.zero;
                        continue;
                    }
                }
                else
                {                                                                                               //Checks to see if hit.collider has own object 
                    if (!pb)
                        pb = hit.collider.GetComponentInParent<PhysicsBase>();

                    // This branch checks pb against this, so an object never collides with its own
                    // PhysicsBase.
                    if (pb && pb != this) CollideWith(pb, hit.collider);
                }


                //If below does not contain fields, cound it as a new collision 
                if (!colNormals.Contains(hit.normal) || !cols.Contains(hit.collider))
                {
                    cols.Add(hit.collider);
                    colNormals.Add(hit.normal);
                }


                //Mark collision for queue to plot in inspector
                collided = true;
                if (!draw) { draw = true; drawPos = pos; }


                // The push equals the unused part of the ray. For example, length 0.5 hit at
                // fraction 0.6 gives 0.2 along the normal.
                normalEffects[i] = hit.normal * ((1 - hit.fraction) * raycasters[i].distance);           //Normal effect is a vector2 fraction of intended direction

                if (groundVals.Contains(i))                                                             //Add to groundNormal if current raycast is marked as a grounding raycast, for slope calculations
                    groundNormal += normalEffects[i];

                n = n + hit.normal * ((1 - hit.fraction) * raycasters[i].distance);                     //Adds normal effect to net normal effect 

            }
        }

    }

    //Clears out trouble normals (trouble normals referring to both facing away from velocity-normal interaction or
    //                                                             to almost perfectly opposing normal-to-normal interaction)
    private void CheckBadRaycasts()                                             
    {
        if (velocity == Vector2.zero) return;

        // Pairs whose effects nearly cancel would trap the object between two faces. One of each
        // pair is taken back out of normalAdjust.
        for(int i = 0; i < normalEffects.Count - 1; i++)
        {
            if (normalEffects[i] == Vector2.zero)                   //Skips any nulls
                continue;

            for(int j = i + 1; j < normalEffects.Count; j++)        //Starts j at one after i, therefore acheiving no double-comparisons
            {
                if ((normalEffects[i] + normalEffects[j]).sqrMagnitude < (0.001f))  //If opposing normal directions are relatively equal
                {
                    // If only one of the pair is a ground cast, the other one is dropped, so
                    // standing wins over a wall push.
                    if (raycasters[i].isGroundCast && !raycasters[j].isGroundCast)     //Prioritizes ground raycasts
                    {
                        normalAdjust -= normalEffects[j];
                        continue;
                    }
                    else if (!raycasters[i].isGroundCast && raycasters[j].isGroundCast)
                    {
                        normalAdjust -= normalEffects[i];
                        continue;
                    }

                    
                    //Calculates angle of normal-effect to velocity
                    float angle1 = Mathf.Atan2(normalEffects[i].y, normalEffects[i].x) * Mathf.Rad2Deg;
                    float angle2 = Mathf.Atan2(normalEffects[j].y, normalEffects[j].x) * Mathf.Rad2Deg;
                    float velAngle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
                    float delta1 = Mathf.Abs(Mathf.DeltaAngle(angle1, velAngle)), delta2 = Mathf.Abs(Mathf.DeltaAngle(angle2, velAngle));  //Gets positive angle difference

                    if (delta1 <= delta2)       //Negates normal component of MORE perpendicular direction, effectively forcing the object off of a collision that it would clip into
                        normalAdjust -= normalEffects[i];
                    else if (delta1 >= delta2)
                        normalAdjust -= normalEffects[j];
                    
                }
            }
        }
    }

    protected virtual void CollideWith(PhysicsBase pb, Collider2D hit)
    {
        DefaultCollision(pb, hit);
    }

    protected void DefaultCollision(PhysicsBase pb, Collider2D hit)
    {
        // Kinematic objects take no push, but they still push others through the other object's
        // own call.
        if (kinematic) return;

        // The direction blends separation, the current surface push and the other object's motion.
        // Its size is the other's speed scaled by mass ratio and halved.
        Vector2 force = ((Vector2)transform.position - (Vector2)pb.transform.position).normalized + normalAdjust.normalized + pb.velocity.normalized;
        force = force.normalized;

        force *= pb.velocity.magnitude;

        AddImpulse(force * pb.mass / this.mass * (1.0f / 2.0f));
    }

    private Vector2 ClampSpeed(Vector2 v, float xLimit, float yLimit)       //Limits speed per frame to defined limits
    {
        float xL = xLimit * Time.fixedDeltaTime, yL = yLimit * Time.fixedDeltaTime;

        // Only downward y is clamped, so upward speed stays unlimited.
        return new Vector2(Mathf.Clamp(v.x, -xL, xL), Mathf.Max(v.y, -yL));
    }

    /***************************EXTERNAL CALLS***************************/
    public void AddImpulse(Vector2 force, bool ignoreKinematic = false)    //Adds impulse for next physics frame
    {
        //No impulse for kinematic objects
        if (!kinematic || ignoreKinematic)
            nextPendingVelocity += force;
    }                                           

    public void AddRotation(float rotation)                         //Sets rotation of object for next graphical frame (for rotating platforms)
    {
        rotationPerFrame = rotation;
    }

    public void AddTether(Transform obj, float radius)              //Adds tether radius on following object radius from origin
    {
        // A Transform already tethered only has its radius updated, so each object holds at most
        // one tether.
        int index = tetherObject.IndexOf(obj);
        if (index > -1)
        {
            tetherRadius[index] = radius;
            return;
        }

        tetherObject.Add(obj);
        tetherRadius.Add(radius);
        // The focus is refreshed from obj each Update while obj is alive. A destroyed obj leaves
        // the focus at its last position.
        tetherFocus.Add(obj.position);
    }

    public void AddTether(Vector2 focus, float radius)              //Overload of AddTether(), adds tether radius to stationary vector 
    {
        // A fixed point is matched by exact Vector2 equality, so RemoveTether must be passed the
        // same value.
        int index = tetherFocus.IndexOf(focus);

        if (index > -1)
        {
            tetherRadius[index] = radius;
            return;
        }

        tetherObject.Add(null);
        tetherRadius.Add(radius);
        tetherFocus.Add(focus);
    }

    public void RemoveTether(Vector2 focus)                         //Takes tether off object when tether radius is entered
    {
        int index = tetherFocus.IndexOf(focus);

        if (index > -1)
        {
            tetherObject.RemoveAt(index);
            tetherRadius.RemoveAt(index);
            tetherFocus.RemoveAt(index);
            return;
        }
    }

    public void RemoveTether(Transform obj)                         //Overload of RemoveTether()
    {
        int index = tetherObject.IndexOf(obj);

        if (index > -1)
        {
            tetherObject.RemoveAt(index);
            tetherRadius.RemoveAt(index);
            tetherFocus.RemoveAt(index);
        }

    }

    public void RemoveAllTethers()                                  //Removes all tethers currently on object
    {
        // tethered is set again from the list count each Update, so Add and Remove take effect on
        // the next frame.
        tethered = false;
        tetherObject.Clear();
        tetherRadius.Clear();
        tetherFocus.Clear();
    }

    public virtual void Teleport(Vector3 pos)                       //Teleports object; hard/non-interpolated snap to position
    {
        nextPosition = pos;
        transform.position = pos;
    }
    
    /**************************INSPECTOR ONLY**************************/
    bool draw = false;                  //Internal variable to check if a new collision occured on the current physics frame
    Vector2 drawPos;                    //Collision origin (for inspector plotting)

    void OnDrawGizmos()
    {
        if (draw)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(drawPos + new Vector2(box.x / 2, box.y / 2), drawPos + new Vector2(box.x / 2, box.y / -2));
            Gizmos.DrawLine(drawPos + new Vector2(box.x / 2, box.y / -2), drawPos + new Vector2(box.x / -2, box.y / -2));
            Gizmos.DrawLine(drawPos + new Vector2(box.x / -2, box.y / -2), drawPos + new Vector2(box.x / -2, box.y / 2));
            Gizmos.DrawLine(drawPos + new Vector2(box.x / -2, box.y / 2), drawPos + new Vector2(box.x / 2, box.y / 2));

            draw = false;
        }

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + (Vector3)velocity / Time.deltaTime);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;

        for (int i = 0; i < tetherFocus.Count; i++)
            Gizmos.DrawWireSphere(tetherFocus[i], tetherRadius[i]);
    }

    private string DebugVector(Vector2 v)
    {
        return "( " + v.x + " , " + v.y + " )";
    }
}
