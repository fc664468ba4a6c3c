/*
 * A button the player presses with Action. It compares MindDoor.openedDoors with
 * MindDoor.sequence: a match opens the mega door, locks the player and marks the button as used,
 * while a mismatch opens and shakes the trap door. The trap door and the dropped platform are put
 * back by handlers that add themselves to CameraMovement.onScreenTransition and remove themselves
 * when they run. That way each reset happens only at the next screen change.
 */
using UnityEngine;
using UnityEngine.UI;

public class MegaDoorButton : Trigger {
    [SerializeField] Animator megaDoorAnim;
    [SerializeField] Animator trapDoor;

    [SerializeField] Transform platform;
    [SerializeField] AudioClip platformDropSound;
    Vector3 defaultPlatformPos;
    bool movingPlatform = false;

    bool correct = false;

    public override void Start () {
        SetInteract();

        Stepper s = trapDoor.GetComponentInChildren<Stepper>();
        // The Stepper under the trap door shakes it on each step. The handler is added only while
        // that delegate is null, so it is not added twice.
        if (s && s.stepActions == null) s.stepActions += ShakeTrapDoor;

        refresh = TriggerRefresh.Persistent;
        isVisual = true;
        defaultPlatformPos = platform.position;

        base.Start();
    }

    protected override bool CheckForActivate() {
        // After a correct press the button stays inactive and its prompt stays hidden. The
        // prompt's Hidden flag is set on every check, before the Action test, so it follows the
        // trigger even when nothing is pressed.
        bool ret = !correct && base.CheckForActivate();

        interact.SetBool("Hidden", !ret);

        if (!InputHandler.GetButton(Button.Action, ButtonState.Down)) return false;

        return ret;
    }

    protected override void Activate() {

        interact.SetTrigger("Press");

        if (MindDoor.openedDoors == MindDoor.sequence) {
            GetComponent<Animator>().SetTrigger("Doorbell");
            OpenMegaDoor();
        }
        else {
            GetComponent<Animator>().SetTrigger("Wrong");
            OpenTrapDoor();
        }
    }

    public override void Update() {
        if (movingPlatform) {
            // The platform moves at 10 units per second toward a point 10 units below its start,
            // so the drop takes about one second.
            platform.position = Vector3.MoveTowards(platform.position, defaultPlatformPos + Vector3.down * 10, Time.deltaTime * 10);
        }
        base.Update();
    }

    void OpenMegaDoor() {
        MindDoor.openedDoors = string.Empty;
        megaDoorAnim.SetTrigger("Open");
        NewPlayer.p.disabled = true;

        correct = true;
    }

    void OpenTrapDoor() {
        trapDoor.SetBool("Open", true);
        trapDoor.SetTrigger("Shake");
        CameraMovement.onScreenTransition += ResetTrapDoor;
    }

    public void ResetTrapDoor() {
        trapDoor.gameObject.SetActive(true);
        trapDoor.SetBool("Open", false);
        CameraMovement.onScreenTransition -= ResetTrapDoor;
    }

    /// <summary>
    /// Lowers the platform 10 units below the place Start recorded; the next screen change puts it
    /// back.
    /// </summary>
    void DropPlatform() {
        movingPlatform = true;
        if(platformDropSound)
            AudioPool.PlayOneShot(platformDropSound, 1, 1, false, 0, true);
        CameraMovement.onScreenTransition += ResetPlatform;
    }

    public void ResetPlatform() {
        movingPlatform = false;
        platform.position = defaultPlatformPos;
        CameraMovement.onScreenTransition -= ResetPlatform;
    }

    public void ShakeTrapDoor() {
        trapDoor.SetTrigger("Shake");
    }
}
