/*
 * Opens a SwordOverlay when the player presses Action in range and outside dialogue. It shows
 * overlayImage with an icon chosen from actionIcons by the current control scheme. Being
 * Persistent, it can be reopened any number of times.
 */
using UnityEngine;

[RequireComponent(typeof(SwordOverlay))]
public class OverlayTrigger : Trigger
{
    private SwordOverlay overlay;
    [SerializeField]
    private Sprite overlayImage;
    [SerializeField]
    private Sprite[] actionIcons;

    // Use this for initialization
    public override void Start()
    {
        SetInteract();
        overlay = GetComponent<SwordOverlay>();
        refresh = TriggerRefresh.Persistent;
        isVisual = true;
        base.Start();
    }

    protected override bool CheckForActivate()
    {
        bool inRange = (!PlayerStats.inDialogue) && base.CheckForActivate();

        interact.SetBool("Hidden", !inRange);

        if (!InputHandler.GetButton(Button.Action, ButtonState.Down))
        {
            return false;
        }
        return inRange;
    }

    protected override void Activate()
    {
        interact.SetTrigger("Press");
        overlay.overlay.sprite = overlayImage;
        // actionIcons is indexed by the integer value of InputHandler.control, so it needs an
        // entry for each scheme in use.
        overlay.icon = actionIcons[((int)InputHandler.control)];
        overlay.FadeIn();
    }
}
