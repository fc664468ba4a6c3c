using UnityEngine;

//We put this on anything that's supposed to have footsteps
//  We can alter some specifics for that object here.

public class Stepper : MonoBehaviour {
    [SerializeField] float stepVol = 1;
    [SerializeField] float jumpVol = 1;
    [SerializeField] float landVol = 1;
    float[] vols;

    [HideInInspector] public int stepperType = 0;       //index, our public StepperLibrary contains the list
    [HideInInspector] public bool slippery = false;

    [HideInInspector] public Transform jumpPoint;
    [HideInInspector] float slidePitchMin = 0.75f;
    [HideInInspector] float slidePitchMax = 1.2f;
    [HideInInspector] public Vector2 bestJump = new Vector2(1, 1);

    public StepDelegate stepActions;

    StepperLibrary sl;

    void Start() {
        vols = new float[] { stepVol, jumpVol, landVol };
        sl = StepperLibrary.sl;
    }

    //Called via animation. I know it shouldn't be named that, but it serves my need. Sorry! It can also be called directly
    public void AdvanceSound(Soundtype t) {
        // Start's work is done here when this is called first, and the library fetched again if
        // it was missing then.
        if (vols == null) Start();
        if (!sl) sl = StepperLibrary.sl;
        AudioClip soundToPlay;

        if (t.Equals(Soundtype.step)) soundToPlay = sl.stepperPresets[stepperType].RandomStepSound();
        else if (t.Equals(Soundtype.jump)) soundToPlay = sl.stepperPresets[stepperType].RandomJumpSound();
        else if (t.Equals(Soundtype.land)) soundToPlay = sl.stepperPresets[stepperType].RandomLandSound();
        else soundToPlay = sl.stepperPresets[stepperType].RandomStepSound();

        // vols follows the Soundtype order step, jump, land, so (int)t must be 0 to 2.
        AudioPool.PlayOneShot(soundToPlay, vols[(int)t], Random.Range(0.7f, 1.1f), false, 0, true);      //Play the sounds
    }

    public void TriggerStep() {
        if (stepActions != null) stepActions();
    }

    public void PlaySlideSound(float pitch) {
        // Returns early when there is no library or the preset has no slide sound.
        if (!sl || !sl.stepperPresets[stepperType].slideSound) return;
        // Maps pitch 0..1 to 0.75..1.2; 0.5 gives 0.975.
        pitch = slidePitchMin + pitch * (slidePitchMax - slidePitchMin);
        AudioPool.PlayLoop(sl.stepperPresets[stepperType].slideSound, "Sliding", stepVol, stepVol, stepVol, true, pitch, false, 0, true);
    }

    public delegate void StepDelegate();
}
