/*
 * Moves the player to another place, either instantly on contact or through a screen fade after an
 * Action press. Start resolves newPosition once. Instant mode treats it as an offset added to
 * newPositionTarget when one is set, while fade mode replaces it with the target's position.
 * Activate teleports with CameraSettings disabled around the move, or hands the position to
 * FadeLoader.FadeScreens.
 */
using UnityEngine;

public class ScreenChangeAction : Trigger
{
    public Vector2 newPosition;
    public Transform newPositionTarget;
    private Vector2 offset;

    public bool instant;

    public AudioClip transitionSound;

    public float fadeDuration = 1;
    public float blackDuration = 0.5f;

    // Use this for initialization
    public override void Start()
    {
        if (!instant)
        {
            SetInteract();
        }
        if (instant)
        {
            // offset keeps the raw configured value; a zero on an axis makes that axis follow the
            // player's position relative to the trigger.
            offset = newPosition;
            if(newPositionTarget)
            {
                newPosition += (Vector2)newPositionTarget.position;
            }
        }
        else
        {
            newPosition = newPositionTarget.position;
        }
        base.Start();
    }

    protected override bool CheckForActivate()
    {
        bool inRange = base.CheckForActivate();
        if(instant)
        {
            return inRange;
        }
        interact.SetBool("Hidden", !inRange);
        if (!InputHandler.GetButton(Button.Action, ButtonState.Down))
        {
            return false;
        }
        return inRange;
    }

    protected override void Activate()
    {
        if (interact)
        {
            interact.SetTrigger("Press");
            interact.SetBool("Hidden", true);
        }
        if (transitionSound)
        {
            AudioPool.PlayOneShot(transitionSound, 1, 1, false, 0, true);
        }
        if (instant)
        {
            Camera.main.GetComponent<CameraSettings>().disabled = true;
            Vector2 newPos = newPosition;
            // Example: with offset.x 0, the trigger at x 10, the player at x 11 and newPosition x
            // 50, the player lands at x 51.
            if(offset.x == 0)
            {
                newPos.x += NewPlayer.p.transform.position.x - transform.position.x;
            }
            if(offset.y == 0)
            {
                newPos.y += NewPlayer.p.transform.position.y - transform.position.y;
            }
            NewPlayer.p.Teleport(new Vector3(newPos.x, newPos.y, NewPlayer.p.transform.position.z));
            Camera.main.GetComponent<CameraSettings>().disabled = false;
        }
        else
        {
            FadeLoader.fl.StartCoroutine(FadeLoader.FadeScreens(newPosition, fadeDuration, blackDuration));
        }
    }
}
