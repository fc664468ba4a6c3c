using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Player singleton: the first instance to reach Start becomes NewPlayer.p and persists across
/// scene loads; later copies destroy themselves.
/// </summary>
public class NewPlayer : Attackable
{
	public static NewPlayer p;
	
	PlayerAnimator anim;
	
	public Transform pushbox;
	BloomOptimized bloom;

	//Various flags
	public bool disabled; //Fully disables Player controls
	public bool hasSword; //Allows player to swing

	bool attackedUpInAir; //Ensures Player will not swing upward in air mulitiple times

	public bool jumping; //Stuck in air from jump
	bool prevOnGround; //Previous frame ground state

	/// <summary>
	/// True only on the first frame OnGround turns true after being false; landing also gives
	/// control back by clearing outOfControl.
	/// </summary>
	public bool HitGround() {
		bool ret = OnGround() && !prevOnGround;
		if (ret) {
			outOfControl = false;
		}
		return ret;
	}

	/// <summary>
	/// Ground state is smoothed over the last five FixedUpdate samples, so one grounded sample in
	/// that window counts as grounded. Being attached to a tether always counts as grounded.
	/// </summary>
	public bool OnGround() {
		if (tether) return true;

		bool ret = false;
		for (int i = 0; i < onGroundList.Count; i++) {
			ret = ret || onGroundList[i];
		}
		return ret;
	}

	public List<bool> onGroundList = new List<bool>();

	public bool wasJumping {get; private set;}

	public float dir; //Current horizontal direction
	bool flip;
	public int faceDir = 1; //Last horizontal direction

	[HideInInspector]
	public bool outOfControl; //Player is free from control
	
	public float moveSpeed = 3; //Movement speed
	public float jumpForce = 10; //Vertical jump force

	/// <summary>
	/// Seconds after a hit during which input is ignored; the bloom pulse also runs over half of
	/// this, 0.15s.
	/// </summary>
	private float iMovement = 0.3f;

	private float cameraEffectStart = -1f;

	[SerializeField]
	public AudioClip[] jumpSound;
	[SerializeField]
	public AudioClip[] attackSounds;
	[SerializeField]
	public AudioClip[] hitSounds;
	
	public Stepper step; //Stepper being walked on, if there is one
	
	public Transform swingBox; //Detection box for sword
	static public float swingDuration = 0.15f; //Duration of swing

	[SerializeField]
	float swingForce = 0.15f;
	
	Vector2 swingOffset; //Central offset of swing
	Vector2 currentSwingOffset; //Central offset of swing as it is moved towards swingOffset

	int attackDirection; //Randomly decided direction of swing, default swing is 1, down

	private float attackInertia = 3.0f; //Force added to player when they attack

	float lastAttack; //Timing of last attack
	public bool isAttacking; //Swing has been activated within its time frame
	
	float startThreshold;
	float startIntensity;
	float endThreshold;
	float endIntensity = 1.0f;

	protected override void SetRaycasts ()
	{
		AddRaycaster(Vector2.zero, Vector2.up, mask);
		AddRaycaster(Vector2.zero, Vector2.down, mask, true);
		AddRaycaster(Vector2.zero, Vector2.left, mask);
		AddRaycaster(Vector2.zero, Vector2.right, mask);
	}

	float mainFriction;
	float mainMaxSpeed;
	float mainMaxFall;
	float mainMaxSlope;
	float mainFullStickSlope;
	float mainStickRange;

	public bool onTether;
	public Transform tether;

	protected override void Start ()
	{
		mainFriction = friction;
		mainMaxFall = maxFall;
		mainMaxSpeed = maxSpeed;
		mainMaxSlope = maxSlope;
		mainFullStickSlope = fullStickSlope;
		mainStickRange = stickRange;

		// Bloom presets are read only once a load finishes, because the camera component is
		// fetched through CameraMovement.c.
		FadeLoader.fl.onLoad += GetBloomPresets;

		attackLayer = "Enemy";

		//Can not be attacked for iTimer duration after being attacked: invincibility
		iDuration = 0.75f;
		
		base.Start ();

		// The base Start above has already run for a duplicate before it is destroyed here.
		if (p == null) {
			DontDestroyOnLoad(this);
			p = this;
		} else {
			FadeLoader.fl.onLoad -= GetBloomPresets;
			Destroy(this.gameObject);
		}

		CreateSwingBox();
		
		anim = GetComponent<PlayerAnimator>();

		pushbox = transform.Find("PushBox");
		
		GameMaster.frameActivators.Add(p.transform);
	}

	public void GetBloomPresets() {
		bloom = CameraMovement.c.GetComponent<BloomOptimized>();
		startIntensity = bloom.intensity;
		startThreshold = bloom.threshold;
	}
	
	//Generate swing hitbox, off by default
	void CreateSwingBox ()
	{
		BoxCollider2D bc = new GameObject ("Swingbox", typeof(BoxCollider2D)).GetComponent<BoxCollider2D> ();
		bc.size = new Vector2 (box.y, box.y);
		bc.gameObject.layer = LayerMask.NameToLayer ("Swing");
		swingBox = bc.transform;
		swingBox.position = transform.position;
		swingBox.SetParent (transform);
		swingBox.gameObject.SetActive (false);
	}

	public void ForceJump(float v, float h = 1, bool playAnims = true) {
		jumping = true;
		// ModifyForce cancels current and pending velocity, so the jump replaces motion instead of
		// adding to it.
		AddImpulse(ModifyForce(new Vector2(0, v * Time.fixedDeltaTime), this));
		velocity.x *= h;
		if (playAnims) {
			anim.PlayAnim(0, "Stand");
			anim.PlayAnim(0, "Jump");
			anim.PlayAnim(1, "Y Bounce");
		}
	}

	public bool CanMove() {
		return (!step || !step.slippery || jumping) && !outOfControl;
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		// Falling below y = -30 puts the player 5 units above the active camera target, keeping
		// the same x.
		if (transform.position.y < -30) {
			Teleport(new Vector3(transform.position.x, CameraMovement.c.active.transform.position.y + 5, transform.position.z));
		}
		
		CheckSlippery();
		GetInput ();
		
		//Move pushbox to match walking angle
		if (!followSlope) {
			// The normal is rotated by -90 degrees so that an upward normal (0,1) gives the
			// pushbox 0 degrees of rotation.
			if (groundNormal.sqrMagnitude != 0) {
				float ang = (Mathf.Atan2(groundNormal.y, groundNormal.x) * Mathf.Rad2Deg) - 90;
				pushbox.localRotation = Quaternion.Euler(0, 0, ang);
			}
		}
		
		//Offset swingbox from player
		if (swingBox.gameObject.activeInHierarchy) {
			swingBox.position = transform.position + (Vector3)currentSwingOffset;
		}

		if (cameraEffectStart > 0) {
			// perc goes from 0 to 1 over iMovement/2. CamSetBloom then takes sin(perc*PI), which
			// rises to the end values at 0.5 and returns to the start values at 1.
			float perc = (Time.time - cameraEffectStart) / (iMovement / 2);
			if (Time.time - cameraEffectStart < iMovement / 2) {
				CamSetBloom(perc);
			} else {
				CamSetBloom(1);
				cameraEffectStart = -1;
			}
		}

		if (tether) {
			tether.GetComponent<PhysicsBase>().Teleport(transform.position);
			transform.localRotation = tether.transform.rotation;
		}
	}

	void CamSetBloom(float perc) {
		bloom.intensity = Mathf.Sin(perc * Mathf.PI) * (endIntensity - startIntensity) + startIntensity;
		bloom.threshold = Mathf.Sin(perc * Mathf.PI) * (endThreshold - startThreshold) + startThreshold;
	}
	
	void CheckSlippery() {
		// On slippery steps or a tether, slope sticking and friction are turned off. followSlope
		// records which set of stats is active, so each switch happens only once.
		if ((step && step.slippery && OnGround()) || onTether) {
			if (!followSlope) {
				SetFreeStats();
			}
			return;
		}
		if (followSlope) {
			SetDefaultStats();
		} else if (OnGround() && (!step || !step.slippery)) {
			// Back on plain ground, limits a slide's launch left loose return to the inspector's.
			maxFall = mainMaxFall;
			maxSpeed = mainMaxSpeed;
		}
	}
	
	void SetFreeStats() {
		Debug.Log("Set to free");
		maxSlope = 0;
		maxFall = 30;
		maxSpeed = 10;
		friction = 0;
		fullStickSlope = 0;
		stickRange = 0;
		followSlope = true;
		pushbox.localRotation = Quaternion.identity;
	}
	
	void SetDefaultStats() {
		Debug.Log("Set to default");
		maxSlope = mainMaxSlope;
		// Fall and speed limits stay loose while still on a slippery step, so a slide keeps its
		// momentum after the free stats are dropped.
		if (!step || !step.slippery) {
			maxFall = mainMaxFall;
		}
		if (!step || !step.slippery) {
			maxSpeed = mainMaxSpeed;
		}
		friction = mainFriction;
		fullStickSlope = mainFullStickSlope;
		stickRange = mainStickRange;
		followSlope = false;
	}
	
	void GetInput ()
	{
		//Check for user input
		bool left;
		bool right;
		bool jumpKey;
		// iTimer is the time of the last hit; input reads as nothing until iMovement seconds have
		// passed.
		if (Time.time - iTimer > iMovement) {
			left = InputHandler.GetAxis (Axis.Horizontal, AxisState.State) < 0 && CanMove();
			right = InputHandler.GetAxis (Axis.Horizontal, AxisState.State) > 0 && CanMove();
			jumpKey = InputHandler.GetButton (Button.Jump, ButtonState.Down);
		} else {
			left = false;
			right = false;
			jumpKey = false;
		}
		
		//Determine horizontal direction
		if (!left || !right) {
			flip = false;
			dir = left ? -1 : right ? 1 : 0;
		}
		//Flip direction if you input opposite while holding
		else if (!flip) {
			flip = true;
			dir *= -1;
		}

		if (PlayerStats.inDialogue) {
			dir = 0;
			jumpKey = false;
		}
		
		//Check for player jump
		CheckPlayerJump (jumpKey);
		
		// While sliding, the player faces the direction of travel rather than the input.
		if (step && step.slippery) {
			faceDir = (int)Mathf.Sign(velocity.x);
		} else if (dir != 0) {
			//Very Important, fixes spasming animation.
			//Previously, animation would swap between left and right on flat plane
			faceDir = (int)dir;
		}
		
		//Player has already initiated a swing, progress the swing
		if (isAttacking) {
			//Percentage of swing time completed
			float per = (Time.time - lastAttack) / swingDuration;
			
			//Move swing offset towards neutral if the attack was downward
			currentSwingOffset = Vector2.MoveTowards(currentSwingOffset, (attackDirection == 1) ? Vector2.zero : swingOffset, box.y * (1 / swingDuration) * Time.deltaTime);
			
			//End attack if 100% done with swing
			if (per >= 1) {
				EndAttack();
			}
		}
		//Attempt to activate swing if it hasn't been already
		else if (hasSword && InputHandler.GetButton (Button.Attack, ButtonState.Down) && Time.time - iTimer > iMovement
		         && !PlayerStats.inDialogue) {
			//Get vertical to determine direction
			float vert = InputHandler.GetAxis (Axis.Vertical, AxisState.State);
			//Swing upwards if vertical is ABOVE threshold
			bool up = vert > 0;
			
			// Up attacks happen only while standing still. A neutral or downward input, or any
			// movement, produces a horizontal swing.
			int vUp = up ? 1 : 0;
			
			//Determine swing direction
			Vector2 atkDir = Vector2.zero;
			//If player is not moving horizontally
			if (dir == 0) {
				//Swing up or down
				if (vUp == 0) {
					atkDir.x = faceDir;
				} else {
					atkDir.y = vUp;
				}
			}
			//If player is moving horizontally
			else {
				atkDir.x = dir;
			}
			
			//Enable attack
			Attack (atkDir);
		}
	}
	
	//Jump when pressing player button
	void CheckPlayerJump (bool jumpKey)
	{
		wasJumping = jumping;
		//Make sure player is on ground
		if (jumpKey && OnGround () && !jumping) {

			//Primitive way to check for boxes blocking a space.
			//Look at pairs of points colliding, if the point vectors are differently vectored, player is bounded.
			if (colNormals.Count > 1) {

				float maxAngle = 0;
				for (int i = 0; i < colNormals.Count; i++) {
					for (int a = 0; a < colNormals.Count; a++) {
						maxAngle = Mathf.Max(maxAngle, Mathf.Abs(Mathf.DeltaAngle(Mathf.Atan2(colNormals[i].y, colNormals[i].x) * Mathf.Rad2Deg, Mathf.Atan2(colNormals[a].y, colNormals[a].x) * Mathf.Rad2Deg)) * Mathf.Deg2Rad);
						if (maxAngle > Mathf.PI / 4) {
							PlayerJump();
							return;
						}
					}
				}
			}

			// The limit is mainMaxSlope, not maxSlope, because the free stats set maxSlope to 0.
			if (Mathf.Abs(angle) < mainMaxSlope) {
				PlayerJump ();
			}
		}
	}
	
	//Actually make player jump
	void PlayerJump ()
	{
		if (jumping)
			return;

		jumping = true;
		
		if (tether) {
			// The speed limit after leaving a chain follows the swing speed, but never falls below
			// half the normal maximum.
			maxSpeed = Mathf.Clamp(mainMaxSpeed / 2, velocity.magnitude / Time.fixedDeltaTime, maxSpeed);
			tether.GetComponent<ChainNode>().DetachPlayer();
			faceDir = (int)Mathf.Sign(velocity.x);
		}
		
		//Set vertical velocity to jump force
		velocity.y = jumpForce * Time.fixedDeltaTime;
		
		//Animate
		anim.PlayAnim(0, "Jump");
		anim.PlayAnim(1, "Y Bounce");
	}
	
	protected override void TriggerAttackedCollision (PhysicsBase pb) {
		//Screen bloom:
		cameraEffectStart = Time.time;
		
		if (hitSounds.Length > 0) {
			AudioPool.PlayOneShot(hitSounds[Random.Range(0, hitSounds.Length)]);
		}

		EnemyBase eb = pb.GetComponent<EnemyBase>();
		if (eb && eb.attackHitSound) {
			AudioPool.PlayOneShot(eb.attackHitSound);
		}
		
		//Don't do knockback if  kinematic
		if (kinematic)
			return;
		
		//Calculate new velocity based on attacker's position
		Vector2 newV = ((Vector2)transform.position - (Vector2)pb.transform.position).normalized + normalAdjust.normalized + pb.velocity.normalized;
		//Normalize to get direction
		Vector2 nor = newV.normalized;
		//Multiply force for knockback velocity
		newV = nor * Mathf.Clamp(pb.velocity.magnitude, 2 * Time.fixedDeltaTime, 12 * Time.fixedDeltaTime);

		// Velocities here are per physics step, so the floors are 5 units/s upward and 8 units/s
		// sideways, taking the sign of the knockback direction.
		newV.y = Mathf.Max(newV.y, 5 * Time.fixedDeltaTime); //Ensure player is enough off the ground
		if (Mathf.Abs(newV.x) < 8 * Time.fixedDeltaTime) {
			newV.x = 8 * Time.fixedDeltaTime * Mathf.Sign(nor.x);
		}
		
		
		AddImpulse (ModifyForce(newV, pb));
	}
	
	protected override Vector2 ModifyForce (Vector2 force, PhysicsBase pb)
	{
		// This returns an impulse that cancels all current and queued velocity, leaving `force` as
		// the resulting velocity.
		return -velocity - nextPendingVelocity - pendingVelocity + force;
	}
	
	protected override void Recover ()
	{
		bloom.intensity = startIntensity;
		bloom.threshold = startThreshold;
		base.Recover ();
	}
	
	void Attack (Vector2 av)
	{
		//Activate box
		isAttacking = true;
		swingBox.gameObject.SetActive (true);
		
		//Place "box" at players feet
		swingOffset = Vector2.Scale (av, box / 2 + Vector2.one * (box.y / 2)); //Factor in swingBox width
		lastAttack = Time.time;
		
		Vector2 boost = av * Time.fixedDeltaTime * attackInertia;
		
		//Cancel vertical boost if on ground or already attacked upward in air
		if (attackedUpInAir || OnGround ())
			boost = new Vector2 (boost.x, 0);
		
		//If the step exists and slippery, don't apply impulse, don't override step gliding
		if (!step || !step.slippery) {
			AddImpulse (boost);
		}
		
		//Set upwards attack falg
		if (!OnGround () && av == Vector2.up)
			attackedUpInAir = true;
		
		//Pick swing direction at random
		attackDirection = Random.Range (1, 3);
		// A type 1 swing starts at the full offset and then moves toward zero; a type 2 swing
		// starts at the centre and moves out.
		currentSwingOffset = (attackDirection == 1 && av.y <= 0) ? swingOffset : Vector2.zero;
		
		//Tell player animator what to play based on attack
		if (av == Vector2.left || av == Vector2.right) {
			swingBox.localScale = new Vector3 (1.3f, 1, 1);
			anim.PlayAnim (2, "Attack" + attackDirection);
		} else if (av == Vector2.up) {
			attackDirection = 2;
			swingBox.localScale = new Vector3 (1, 1.3f, 1);
			anim.PlayAnim (2, "Attack Up");
		}
	}
	
	//End attack, return to neutral
	void EndAttack ()
	{
		isAttacking = false;
		swingOffset = Vector2.zero;
		currentSwingOffset = Vector2.zero;
		swingBox.gameObject.SetActive (false);
	}
	
	protected override void FixedUpdate ()
	{
		if (disabled) {
			velocity = Vector2.zero;
			return;
		}
		// prevOnGround has to be sampled before the new ground sample is added, or HitGround would
		// never fire.
		prevOnGround = OnGround();
		UpdateOnGround();
		if (tether && dir != 0) {
			HandleSwinging();
		} else {
			AddImpulse(new Vector2(dir * Time.fixedDeltaTime * moveSpeed, 0), true);
		}
		base.FixedUpdate ();
		
		// The stepper is taken only from the first collider contacted this step.
		if (normalAdjust != Vector2.zero && cols.Count > 0) {
			//Get Stepper on boundary with Player
			step = cols[0].GetComponent<Stepper>();
		}
		//Reset jump if player lands or touches the ground
		if (HitGround() || (OnGround() && jumping && velocity.y <= 0)) {
			// Landing fills all five samples, so the smoothing window cannot report airborne just
			// after touchdown.
			SetOnGround(true);
			
			// onTether is kept until landing after a detach, which keeps the free stats active
			// through the flight off the chain.
			if (onTether && !tether) {
				onTether = false;
			}

			jumping = false;
			
			attackedUpInAir = false;
			
			anim.HandleLanding();
			if (step) {
				step.TriggerStep();
			}
		}
		
		//Play slide sound if sliding
		if (OnGround() && step && step.slippery) {
			step.PlaySlideSound(Mathf.Clamp01(velocity.magnitude / 2));
		}
		
		//Check use of slide jump if player is close enough
		if (step && step.slippery && !jumping && ((Vector2)transform.position - (Vector2)step.jumpPoint.position).sqrMagnitude < 1) {
			ForceJump(step.bestJump.y * jumpForce, step.bestJump.x, false);
			jumping = true;
		}
	}
	
	void HandleSwinging ()
	{
		float f = dir * swingForce;
		AddImpulse(new Vector2(f * Time.fixedDeltaTime, 0), true);
	}
	
	//Set on ground flag based on last FixedUpdate collisions
	void UpdateOnGround ()
	{
		//In order to be on ground, the player must:
		//Be colliding with something
		//Have a "flat" normal (pointed up) OR have been on ground last frame
		AddToGround(cols.Count > 0 && ((normalAdjust != groundNormal && cols.Count < 2) ? groundNormal.y > 0 || Mathf.Abs(normalAdjust.x) < 0.0001f : groundNormal.y >= 0));
	}
	
	public override void Teleport (Vector3 pos)
	{
		base.Teleport (pos);
		if (Bird.b && Bird.b.free) {
			Bird.b.transform.position = transform.position;
		}
	}

	void AddToGround(bool set) {
		onGroundList.Add(set);
		while (onGroundList.Count > 5) {
			onGroundList.RemoveAt(0);
		}
	}

	void SetOnGround(bool set) {
		onGroundList.Clear();
		for (int i = 0; i < 5; i++) {
			onGroundList.Add(set);
		}
	}
}
