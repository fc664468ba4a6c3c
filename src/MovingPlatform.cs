using UnityEngine;

/// <summary>
/// Runs an elevator platform that moves between bottomY and topY using the spring inherited from
/// Springer. FixedUpdate advances the spring and writes the physics position to nextPos. Update
/// eases the transform toward prevPos, turns both gears by their vertical travel, emits gear
/// particles and plays the stop sounds at either end. Player contact reaches CheckDrop through the
/// Stepper's stepActions and sinks the platform, while Release drives it back up to topY. On screen
/// transitions, SetPlatformPos snaps it to whichever end is nearer the player unless it is moving.
/// </summary>
public class MovingPlatform : Springer
{
	public float releaseVelocity = 2;
	public float dropVelocity = 2, dropAccel = 5, dropMaxSpeed = 6, dropAmount = 1.5f;
	private float jumpDelay = -1;
	public float emissionRate = 10, jumpEmissionMult = 3;
	public float topY, bottomY;
	private float targetY;
	private float initFrequency, initReduction;
	private float activeEmissionRate;
	private float lastEmission;
	private float lastHit;
	private float dropTime = -1;
	private bool releasing;
	private bool atBottom;

	public Transform leftGear;
	private float lPrevY;
	private ParticleSystem leftEmitter;
	public Transform rightGear;
	private float rPrevY;
	private ParticleSystem rightEmitter;

	[SerializeField] private AudioClip squeak;
	[SerializeField] private AudioClip stop;
	[SerializeField] private AudioClip moving;
	[SerializeField] private AudioClip launching;

	private float gearSize;
	private Vector3 nextPos, prevPos;

	public bool autoDrop;

	private Collider2D box;
	private Vector2 defaultOffset;

	[HideInInspector] public bool setTop;
	[HideInInspector] public bool setBottom;
	[HideInInspector] public float tempPos;

	private Stepper s;

	protected override void Start()
	{
		UpdateMath();

		Lever l = GetComponentInChildren<Lever>();
		if (l)
			l.isElevator = true;

		// Circumference of the left gear sprite, its width times pi; both gears use it.
		gearSize = leftGear.GetComponent<SpriteRenderer>().sprite.bounds.extents.x * 2 * Mathf.PI;
		leftEmitter = leftGear.GetComponentInChildren<ParticleSystem>();
		rightEmitter = rightGear.GetComponentInChildren<ParticleSystem>();

		box = GetComponent<Collider2D>();
		defaultOffset = box.offset;

		// Kept so that SetDefaultMath can restore them and SetStartMath can scale them.
		initFrequency = frequency;
		initReduction = reduction;

		s = GetComponent<Stepper>();

		nextPos = transform.position;
		prevPos = nextPos;
		targetY = nextPos.y;
		current = nextPos.y;

		// Unsubscribed in OnDestroy.
		CameraMovement.onScreenTransition += SetPlatformPos;
	}

	private void OnDestroy()
	{
		CameraMovement.onScreenTransition -= SetPlatformPos;
	}

	private void Update()
	{
		// Computed on the first Update, when jumpDelay is still negative. For example, jumpForce
		// 10, persistentForce.y -1 and a step of 0.02 give -2*10/-1*0.02 = 0.4.
		if (jumpDelay < 0)
			jumpDelay = -2 * NewPlayer.p.jumpForce / NewPlayer.p.persistentForce.y * Time.fixedDeltaTime;

		// Clears atBottom once the platform is closer to topY than to bottomY.
		if (atBottom && (Mathf.Abs(transform.position.y-topY) < Mathf.Abs(transform.position.y-bottomY)))
			if (atBottom)
				atBottom = false;

		// Adds CheckDrop only while stepActions has no handlers.
		if (s.stepActions == null)
			s.stepActions += CheckDrop;

		lPrevY = leftGear.position.y;
		rPrevY = rightGear.position.y;

		// The step is the full gap times deltaTime/fixedDeltaTime, so a frame as long as a fixed
		// step closes the gap at once.
		if (transform.position != prevPos)
			transform.position = Vector3.MoveTowards(transform.position, prevPos,
				(transform.position-prevPos).magnitude * (Time.deltaTime / Time.fixedDeltaTime));

		// activeEmissionRate is the interval in seconds between particles; zero stops emission.
		if (activeEmissionRate > 0 && (Time.time - lastEmission > activeEmissionRate))
		{
			if (leftEmitter)
				leftEmitter.Emit(1);
			if (rightEmitter)
				rightEmitter.Emit(1);

			lastEmission = Time.time;
		}

		if (releasing)
		{
			// Release ends within 0.01 of topY or once the spring value reaches topY. lastHit is
			// then pushed ahead by the player's remaining rise time, delaying CheckDrop.
			if ((Mathf.Abs(transform.position.y-topY) < 0.01f) || (current >= topY))
			{
				releasing = false;
				dropTime = -1;

				if (moving)
					AudioPool.PlayLoop(moving, "moving" + name, 1, 0, 0.01f, true);
				if (launching)
					AudioPool.PlayLoop(launching, "launching" + name, 1, 0, 0.01f, true);

				if (stop)
					AudioPool.PlayOneShot(stop, 1, 1, false, 0, true);

				float delay = NewPlayer.p.velocity.y / (-2 * NewPlayer.p.persistentForce.y * Time.fixedDeltaTime);
				lastHit = Time.time + delay;
			}
		}
		else if (!atBottom)
		{
			// Arrival at the bottom uses a tighter tolerance of 0.0001.
			if (Mathf.Abs(transform.position.y - bottomY) < 0.0001f)
			{
				atBottom = true;
				if (moving)
					AudioPool.PlayLoop(moving, "moving" + name, 1, 0, 0.01f, true);
				if (launching)
					AudioPool.PlayLoop(launching, "launching" + name, 1, 0, 0.01f, true);

				if (stop)
					AudioPool.PlayOneShot(stop, 1, 1, false, 0, true);
			}
		}

		// Shifts the collider by nextPos minus the transform position, so the collider sits at the
		// physics position while the sprite eases behind it.
		box.offset = defaultOffset + (Vector2)(nextPos - transform.position);

		// Turns each gear by its travel divided by the circumference, times 360; travel of 0.5 on
		// a circumference of 2 gives 90 degrees. The right gear uses the opposite sign.
		leftGear.localEulerAngles = new Vector3(0, 0, 
			leftGear.localEulerAngles.z + (leftGear.position.y-lPrevY) / gearSize * 360);

		rightGear.localEulerAngles = new Vector3(0, 0, 
			rightGear.localEulerAngles.z + (rPrevY-rightGear.position.y) / gearSize * 360);
	}

	private void FixedUpdate()
	{
		// Zero when not moving; 1/(emissionRate*jumpEmissionMult) while releasing or within
		// jumpDelay of a hit; otherwise 1/emissionRate. The defaults give 1/30 s and 1/10 s.
		if ((prevPos - nextPos).sqrMagnitude < 0.0001f)
			activeEmissionRate = 0;
		else if (((Time.time - lastHit < jumpDelay) || releasing))
			activeEmissionRate = 1/(emissionRate*jumpEmissionMult);
		else
			activeEmissionRate = 1/emissionRate;

		prevPos = nextPos;

		// In auto-drop, the spring runs toward 0. Before dropTime, its change is added to nextPos.
		// After dropTime, the size of that change plus a speed that grows with time is subtracted:
		// 1 s in, -(2+5) is capped at -6, or -0.12 per 0.02 s step. The result never goes below
		// bottomY.
		if (dropTime > 0 && !releasing)
		{
			float p = current;
			SpringStep(0, 0, 9999f);
			if (dropTime <= Time.time)
			{
				float n = Time.fixedDeltaTime * Mathf.Max(-dropVelocity - (Time.time-dropTime) * dropAccel, -dropMaxSpeed);
				nextPos.y = Mathf.Max(nextPos.y - Mathf.Abs(current-p) + n, bottomY);
			}
			else
				nextPos.y = Mathf.Max(nextPos.y + (current-p), bottomY);
		}
		else
		{
			// Springs toward targetY, and the result is clamped to the range.
			SpringStep(targetY, releaseVelocity, topY + 0.25f);
			nextPos = new Vector3(prevPos.x, Mathf.Clamp(current, bottomY, topY), prevPos.z);
		}
	}

	public void Release()
	{
		// Does nothing when the platform is already within 0.01 of topY.
		if (Mathf.Abs(transform.position.y-topY) < 0.01f)
			return;

		SetDefaultMath();
		if (launching)
			AudioPool.PlayLoop(launching, "launching" + name, 1, 1, 1, true);

		// The spring starts from the present height.
		current = transform.position.y;
		targetY = topY;
		releasing = true;
		atBottom = false;

		dropTime = -1;
	}

	public void CheckDrop()
	{
		if (releasing || atBottom)
			return;

		// A drop counts only after jumpDelay has passed since the last contact and while the
		// player's y velocity is below 3. lastHit is updated on every call, so steady contact
		// keeps pushing the window back.
		if ((Time.time - lastHit > jumpDelay) && (NewPlayer.p.velocity.y < 3))
		{
			if (squeak && !atBottom)
				AudioPool.PlayOneShot(squeak, 1, 1, false, 0, true);

			if (autoDrop)
			{
				// dropAmount, or half of it when dropTime is not yet set.
				current = dropAmount * ((dropTime > 0) ? 1 : 0.5f);
				if (dropTime > 1)
				{
					dropTime--;
					SetDefaultMath();
				}
				else
				{
					SetStartMath();
					// FixedUpdate starts the fall half a jumpDelay later.
					dropTime = Time.time + jumpDelay/2;

					if (moving)
						if (Mathf.Abs(transform.position.y - bottomY) > 0.01f)
							AudioPool.PlayLoop(moving, "moving" + name, 1, 1, 1, true);
				}
			}
			else
			{
				// Without autoDrop, the spring restarts at the current height and targets
				// dropAmount lower, clamped to the range.
				current = prevPos.y;
				targetY = Mathf.Clamp(prevPos.y-dropAmount, bottomY, topY);
			}
		}

		lastHit = Time.time;
	}

	private void SetDefaultMath()
	{
		frequency = initFrequency;
		reduction = initReduction;
		UpdateMath();
	}

	private void SetStartMath()
	{
		// Frequency becomes 1.5 times higher, and reduction moves halfway to 1, so an
		// initReduction of 0.2 gives 0.6.
		frequency = initFrequency*1.5f;
		reduction = 0.5f + 0.5f*initReduction;
		UpdateMath();
	}

	public void SetPlatformPos()
	{
		// Skips the snap while releasing, while auto-dropping above the bottom, or within
		// jumpDelay + 2 s of a hit; a lastHit of 0 means there has been no hit yet.
		if (releasing || ((dropTime > 0 && !atBottom) || ((Time.time - lastHit < jumpDelay + 2) && lastHit != 0)))
			return;
		dropTime = -1;

		// Squared distances from the player to each end at the platform's x; a tie picks the
		// bottom.
		float yTop = ((Vector2)NewPlayer.p.transform.position - new Vector2(transform.position.x, topY)).sqrMagnitude;
		float yBottom = ((Vector2)NewPlayer.p.transform.position - new Vector2(transform.position.x, bottomY)).sqrMagnitude;

		if (yTop < yBottom)
		{
			current = topY;
			atBottom = false;
			if (moving)
				AudioPool.PlayLoop(moving, "moving" + name, 0, 0, 0.01f, true);
		}
		else
		{
			current = bottomY;
			atBottom = true;
			if (moving)
				AudioPool.PlayLoop(moving, "moving" + name, 0, 0, 0.01f, true);
		}

		// Writes the chosen end to nextPos, to the transform and to targetY.
		nextPos = new Vector3(transform.position.x, current, transform.position.z);
		transform.position = nextPos;
		targetY = current;
	}

	public void OnDrawGizmos()
	{
		Vector3 topPos = new Vector3(transform.position.x, topY, transform.position.z);
		Vector3 bottomPos = new Vector3(transform.position.x, bottomY, transform.position.z);
		// tempPos previews an edit to one end; setTop takes precedence over setBottom.
		if (setTop)
			topPos += new Vector3(0, tempPos, 0);
		else if (setBottom)
			bottomPos += new Vector3(0, tempPos, 0);

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(topPos, Vector3.one * 0.5f);
		Gizmos.DrawWireCube(bottomPos, Vector3.one * 0.5f);
		Gizmos.DrawLine(topPos, bottomPos);
	}
}
