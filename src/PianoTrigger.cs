/*
 * A standalone interact point that calls PianoHandler.Activate on an Action press within range.
 * Start builds an icon from Resources with a skin for the current control scheme, and it squares
 * range for squared-distance checks.
 */
using UnityEngine;

public class PianoTrigger : MonoBehaviour
{
    [SerializeField]
    private float range;

    private Transform player;
    private Animator interact;
    private bool wasInDialogue;

    private void Start()
    {
        interact = Instantiate(Resources.Load<GameObject>("Prefabs/Interact Icon")).GetComponent<Animator>();
        interact.GetComponent<Spine.Unity.SkeletonAnimator>().initialSkinName = "Action - " + InputHandler.control.ToString();
        // The icon sits two ranges above the object, measured before range is squared.
        interact.transform.position = (Vector2)transform.position + new Vector2(0, range * 2);
        interact.transform.parent = transform;
        interact.SetBool("Hidden", true);

        player = GameObject.Find("Player").transform;
        range *= range;
    }

    // Update is called once per frame
    void Update ()
    {
        if (PlayerStats.inDialogue)
        {
            interact.SetBool("Hidden", true);
            // wasInDialogue carries the dialogue flag into the next frame, so an Action press on
            // the first frame after a dialogue ends is ignored.
            wasInDialogue = PlayerStats.inDialogue;
            return;
        }
        if ((transform.position - player.position).sqrMagnitude < range)
        {
            interact.SetBool("Hidden", false);
            // The press also needs the player not disabled.
            if (InputHandler.GetButton(Button.Action, ButtonState.Down) && !NewPlayer.p.disabled && !wasInDialogue)
            {
                interact.SetTrigger("Press");
                PianoHandler.Activate();
            }
        }
        else
        {
            interact.SetBool("Hidden", true);
        }
        wasInDialogue = PlayerStats.inDialogue;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, range);
    }
}
