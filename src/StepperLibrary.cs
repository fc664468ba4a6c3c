/*
 * Holds per-surface step presets, meaning sounds and particle prefabs, behind a static instance.
 * Once the player exists, it spawns each preset's particle emitters as children of the player,
 * pinned to the "Base" bone of the player's skeleton. The created ParticleSystems are stored back
 * into the presets for playback elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class StepperLibrary : MonoBehaviour {
	public static StepperLibrary sl;

	bool particlesSet;

	public List<StepperObject> stepperPresets = new List<StepperObject>();


	void Start () {
		// The first instance to start becomes the shared one, and later instances leave it
		// unchanged.
		if (!sl) {
			sl = this;
		}
	}

	void Update () {
		if (particlesSet) {
			return;
		}

		// Waits frame by frame until the player instance exists, then runs once.
		if (!NewPlayer.p) {
			return;
		}

		for (int i = 0; i < stepperPresets.Count; i++) {
			// slidePrefab is passed as the bool through Unity's object-to-bool conversion, so a
			// slide emitter is made only when that prefab is assigned.
			CreateParticles (stepperPresets [i], stepperPresets [i].slidePrefab);
		}

		particlesSet = true;
	}

	void CreateParticles (StepperObject s, bool makeSlideEmitter) {
		List<BoneFollower> bfList = new List<BoneFollower>();
		List<GameObject> createdEmitter = new List<GameObject>();

		createdEmitter.Add(Instantiate(s.particlePrefab, NewPlayer.p.transform).gameObject);
		bfList.Add(createdEmitter [0].GetComponent<BoneFollower>());
		createdEmitter [0].name = s.name + " Emitter";

		if (makeSlideEmitter) {
			createdEmitter.Add(Instantiate(s.slidePrefab, NewPlayer.p.transform).gameObject);
			bfList.Add(createdEmitter [1].GetComponent<BoneFollower>());
			createdEmitter [1].name = s.name + " Slide Emitter";
		}

		for (int i = 0; i < bfList.Count; i++) {
			if (!bfList [i]) {
				// Adds a BoneFollower when the prefab lacks one. The indices of bfList and
				// createdEmitter line up.
				bfList [i] = (BoneFollower)createdEmitter [i].AddComponent (typeof(BoneFollower));
			}

			bfList [i].skeletonRenderer = NewPlayer.p.transform.Find ("Spine GameObject (PeteSkeleton)").GetComponent<SkeletonRenderer> ();
			bfList [i].boneName = "Base";
			// Only position follows the bone; rotation, depth, scale and flip are left alone.
			bfList [i].followBoneRotation = false;
			bfList [i].followZPosition = false;
			bfList [i].followLocalScale = false;
			bfList [i].followSkeletonFlip = false;
		}

		s.stepEmitter = createdEmitter [0].GetComponent<ParticleSystem> ();
		// The step emitter prefab must contain a child named "Step Poof Emitter".
		s.poofEmitter = createdEmitter [0].transform.Find ("Step Poof Emitter").GetComponent<ParticleSystem> ();
		if (makeSlideEmitter) {
			s.slideEmitter = createdEmitter [1].GetComponent<ParticleSystem> ();
		}
	}

	[System.Serializable]
	public class StepperObject {
		public string name;
		public List<AudioClip> stepSounds = new List<AudioClip>();
		public List<AudioClip> jumpSounds = new List<AudioClip>();
		public List<AudioClip> landSounds = new List<AudioClip>();
		public AudioClip slideSound;
		public Transform particlePrefab;
		public Transform slidePrefab;
		[HideInInspector]
		public ParticleSystem stepEmitter;
		[HideInInspector]
		public ParticleSystem poofEmitter;
		[HideInInspector]
		public ParticleSystem slideEmitter;

		/// <summary>
		/// Each random picker needs a non-empty list. The int overload of Random.Range excludes the
		/// upper bound, so the index is always in range.
		/// </summary>
		public AudioClip RandomStepSound () {
			return stepSounds [Random.Range (0, stepSounds.Count)];
		}

		public AudioClip RandomJumpSound () {
			return jumpSounds [Random.Range (0, jumpSounds.Count)];
		}

		public AudioClip RandomLandSound () {
			return landSounds [Random.Range (0, landSounds.Count)];
		}
	}
}
