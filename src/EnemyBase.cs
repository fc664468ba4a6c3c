/*
 * Drives an enemy that wakes when the player is within activateRange, steers by ray probes and
 * leaps at the player. In each physics step within range, CheckProbes casts every probe, merges
 * the results per Probe.Type into probeTriggers and calls the Trigger methods, which set
 * currentInput. ApplyMovement then turns currentInput into an impulse. An attack either sets the
 * animator's Charge trigger or waits attackReadyTime in a coroutine before Attack sets a leap
 * input. Being hit cancels an attack, and breaking moves the enemy and all its children to the
 * Default layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyBase : Breakable
{
	public float movementSpeed = 5f;
	public float activateRange = 12;
	public AudioClip attackHitSound;
	public Animator anim;
	public bool isAttacking;
	public float attackStart;
	protected NewPlayer player;

	private List<Probe> probes = new List<Probe>();
	private bool[] probeTriggers = new bool[5];

	protected Vector2 currentInput = Vector2.zero;
	protected Vector2 prevInput = Vector2.zero;

	protected float attackReadyTime = 1f;

	protected override void Start()
	{
		base.Start();
		anim = GetComponent<Animator>();
		player = NewPlayer.p;
		// Squared once so FixedUpdate can compare it with sqrMagnitude; a range of 12 becomes 144.
		activateRange *= activateRange;
		CreateProbes();
	}

	protected virtual void CreateProbes()
	{
		// Left and Right cast diagonally downward, Down casts only a short extra distance, and the
		// two Attack probes reach 5 extra units sideways.
		AddProbe(Vector2.zero, new Vector2(-2, -1), Probe.Type.Left, false, 3f);
		AddProbe(Vector2.zero, new Vector2(2, -1), Probe.Type.Right, false, 3f);
		AddProbe(Vector2.zero, Vector2.down, Probe.Type.Down, false, 0.25f);
		AddProbe(Vector2.zero, Vector2.up, Probe.Type.Up);
		AddProbe(Vector2.zero, Vector2.left, Probe.Type.Attack, false, 5);
		AddProbe(Vector2.zero, Vector2.right, Probe.Type.Attack, false, 5);
	}

	protected void AddProbe(Vector2 origin, Vector2 direction, Probe.Type type, bool invert = false, float length = 0)
	{
		// Only attack probes also hit the Player layer; the other probes use the body's own mask.
		LayerMask m = (type == Probe.Type.Attack) ? (LayerMask)(mask | (1 << LayerMask.NameToLayer("Player"))) : mask;
		bool ground = (type == Probe.Type.Down);

		Probe p = new Probe(type, new Raycaster(), invert);
		p.raycaster.Init(m, origin + boxOffset, direction, box, transform);
		p.raycaster.SetAsGround(ground);
		// A length of zero keeps the raycaster's own distance, and positive values extend it.
		if (length > 0)
			p.raycaster.distance += length;

		probes.Add(p);
	}

	protected override void BreakObject(PhysicsBase pb)
	{
		base.BreakObject(pb);
		SetLayer("Default", gameObject);
	}

	/// <summary>
	/// Recurses through the whole hierarchy so that every descendant changes layer.
	/// </summary>
	private void SetLayer(string layer, GameObject go)
	{
		int l = LayerMask.NameToLayer(layer);
		go.gameObject.layer = l;
		for (int i = 0; i < go.transform.childCount; i++)
		{
			SetLayer(layer, go.transform.GetChild(i).gameObject);
		}
	}

	protected override void Update()
	{
		if (anim)
			anim.SetBool("Moving", !(currentInput.x == 0));

		if (!player)
			player = NewPlayer.p;

		base.Update();
	}

	protected override void FixedUpdate()
	{
		// Saved before the early return so that prevInput always holds the previous step's input.
		prevInput = currentInput;
		if (!player)
			return;
		
		if (((Vector2)player.transform.position - (Vector2)transform.position).sqrMagnitude < activateRange)
		{
			CheckProbes();
			ApplyMovement();
		}
		else
			currentInput = Vector2.zero;

		// When in range, ApplyMovement has already used the input by this point, so a leap set by
		// Attack is applied in one step and then cleared.
		if (isAttacking)
			currentInput = Vector2.zero;

		base.FixedUpdate();
	}

	protected virtual void CheckProbes()
	{
		// Non-attack slots start true and are ANDed, so they fire only when every probe of that
		// type hits. Attack starts false and is ORed, so either attack probe is enough. Indices
		// follow Probe.Type: Up, Down, Left, Right, Attack.
		probeTriggers = new bool[]{true, true, true, true, false};
		for (int i = 0; i < probes.Count; i++)
		{
			if (probes[i].type == Probe.Type.Attack)
				probeTriggers[(int)probes[i].type] = probes[i].CheckProbe() || probeTriggers[(int)probes[i].type];
			else
				probeTriggers[(int)probes[i].type] = probes[i].CheckProbe() && probeTriggers[(int)probes[i].type];
		}

		// The order matters: Left and Right read the Down flag and each other's flag, and
		// TriggerLeft can clear the Left flag before TriggerRight reads it.
		if (probeTriggers[(int)Probe.Type.Up])
			TriggerUp();
		if (probeTriggers[(int)Probe.Type.Down])
			TriggerDown();
		if (probeTriggers[(int)Probe.Type.Left])
			TriggerLeft();
		if (probeTriggers[(int)Probe.Type.Right])
			TriggerRight();
		if (probeTriggers[(int)Probe.Type.Attack])
			TriggerAttack();
	}

	protected bool GetProbe(Probe.Type type)
	{
		return probeTriggers[(int)type];
	}

	protected void SetProbe(Probe.Type type, bool value)
	{
		probeTriggers[(int)type] = value;
	}

	protected override void GetHit(PhysicsBase pb)
	{
		if (isAttacking)
		{
			isAttacking = false;
			StopAllCoroutines();
		}
		base.GetHit(pb);
	}

	protected virtual void TriggerUp()
	{
	}

	protected virtual void TriggerDown()
	{
		// Ends an attack once Down fires and more than attackReadyTime + 0.25 s has passed since
		// attackStart; the default of 1 s gives 1.25 s.
		if (isAttacking && (Time.time - attackStart) > (attackReadyTime + 0.25f))
			isAttacking = false;
	}

	protected virtual void TriggerLeft()
	{
		if (isAttacking)
			return;

		if (!GetProbe(Probe.Type.Down))
			return;

		// The left screen edge is the active box's centre x minus half its width; past it, the
		// Left flag is cleared instead of moving.
		ScreenBox box = CameraMovement.c.active;

		// Outside of screen
		if (transform.position.x <= (box.transform.position.x - box.width/2))
			SetProbe(Probe.Type.Left, false);
		// No attacking off of a ledge
		else if (GetProbe(Probe.Type.Right) && (currentInput.x == 1))
			return;
		else
			currentInput.x = -1;
	}

	protected virtual void TriggerRight()
	{
		if (isAttacking)
			return;

		if (!GetProbe(Probe.Type.Down))
			return;

		// Mirrors TriggerLeft, using the right screen edge.
		ScreenBox box = CameraMovement.c.active;

		// Outside of screen
		if (transform.position.x >= (box.transform.position.x + box.width/2))
			SetProbe(Probe.Type.Right, false);
		// No attacking off of a ledge
		else if (GetProbe(Probe.Type.Left) && (currentInput.x == -1))
			return;
		else
			currentInput.x = 1;
	}

	protected virtual void TriggerAttack()
	{
		if (isAttacking)
			return;

		isAttacking = true;
		// Recorded here so that TriggerDown can time the end of the attack.
		attackStart = Time.time;

		// With a Charge parameter only the trigger is set, and Attack is left to StartAttack.
		// Otherwise the target is the player's position now, not when the wait ends.
		if (anim && HasParameter("Charge"))
		{
			anim.SetTrigger("Charge");
		}
		else
		{
			StartCoroutine(WaitForAttack(player.transform.position));
		}
	}

	protected virtual IEnumerator WaitForAttack(Vector2 target)
	{
		yield return new WaitForSeconds(attackReadyTime);
		Attack(target);
	}

	protected virtual void Attack(Vector2 target)
	{
		// Sets a leap: y is 10 and x is ±15 toward the target. Mathf.Sign gives 1 for zero, so a
		// target straight above gives +15.
		currentInput.y = 10;
		currentInput.x = Mathf.Sign(target.x - transform.position.x) * 15;
	}

	protected virtual void ApplyMovement()
	{
		// Scales by the fixed step, so an input of 15 at 0.02 s adds 0.3.
		AddImpulse(currentInput * Time.fixedDeltaTime, true);
	}

	public virtual void StartAttack()
	{
		Attack(NewPlayer.p.transform.position);
	}

	private bool HasParameter(string p)
	{
		foreach (AnimatorControllerParameter param in anim.parameters)
		{
			if (param.name == p)
				return true;
		}
		return false;
	}

	protected class Probe
	{
		public enum Type
		{
			Up,
			Down,
			Left,
			Right,
			Attack
		}

		public Raycaster raycaster;
		public Type type;
		public bool inverted;

		public Probe(Type t, Raycaster r, bool invert = false)
		{
			type = t;
			raycaster = r;
			inverted = invert;
		}

		public bool CheckProbe()
		{
			bool hit;
			Vector2 pos = raycaster.parent.position;
			// Casts from the parent's current position plus the stored origin, so the probe moves
			// with the enemy.
			Collider2D t = raycaster.Raycast(pos + raycaster.mainOrigin, raycaster.mainDirection).collider;

			// Attack probes count only Player-layer hits, while the other probes count any
			// collider; inverted flips the result afterwards.
			if ((type == Type.Attack) && t)
				hit = t.gameObject.layer == LayerMask.NameToLayer("Player");
			else
				hit = t != null;

			if (inverted)
				return !hit;
			return hit;
		}
	}
}
