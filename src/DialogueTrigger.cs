/*
 * Starts a conversation from the attached DialogueParser when the player comes within range,
 * without using the Trigger base class. Start creates an interact icon and squares range so that
 * Update can compare squared distances. Each frame Update marks the dialogue finished once a
 * negative talk value is stored for its file, keeps the icon in place, and asks StartInteract
 * whether to enter dialogue. That happens on an Action press normally, or once per entry into
 * range when automatic is set.
 */
using UnityEngine;

[RequireComponent (typeof(DialogueParser))]
public class DialogueTrigger : MonoBehaviour
{
    [SerializeField]
    private AudioClip startSound;
    [SerializeField]
    public float range;

    [SerializeField]
    public bool automatic;

    [HideInInspector]
    public bool useInteractOffset;
    [HideInInspector]
    public Vector2 interactOffset;

    public bool canStart;
    private bool hasTriggered;

    private Transform player;
    private Animator interact;
    private DialogueParser dp;

    private void OnEnable()
    {
        HideInteract();
    }

    // Use this for initialization
    void Start ()
    {
        interact = Instantiate(InputHandler.interactPrefab).GetComponent<Animator>();
        if (!useInteractOffset)
        {
            // The default icon sits range + 1 units above the object, using range before Start
            // squares it.
            interactOffset = new Vector3(0, range + 1, transform.position.z);
        }
        interact.transform.position = transform.position + (Vector3)interactOffset;
        interact.transform.parent = transform.root;
        HideInteract();

        dp = GetComponent<DialogueParser>();

        // From here on range holds the squared radius, which Update compares with sqrMagnitude.
        range *= range;
    }

    private void OnDisable()
    {
        HideInteract();
    }

    // Update is called once per frame
    protected virtual void Update ()
    {
		if(!player)
        {
            player = NewPlayer.p.transform;
        }

        // A negative stored talk value for this file counts as finished, which keeps the icon
        // hidden while in range.
        if(!dp.finished && PlayerStats.Instance.GetTalk(dp.filePath) < 0)
        {
            dp.finished = true;
        }

        if (interact)
        {
            interact.transform.position = transform.position + (Vector3)interactOffset;
            interact.transform.rotation = Quaternion.identity;
        }
        bool inRange = ((Vector2)(transform.position - player.position)).sqrMagnitude < range;
        if (inRange && !PlayerStats.inDialogue)
        {
            if (StartInteract())
            {
                if (!automatic)
                {
                    interact.SetTrigger("Press");
                }
                dp.EnterDialogue(startSound);
                // hasTriggered stays set until the player leaves range, so an automatic dialogue
                // starts only once per visit.
                hasTriggered = true;
            }
            else if (!dp.finished)
            {
                interact.SetBool("Hidden", false);
            }
            else
            {
                interact.SetBool("Hidden", true);
            }
        }
        else
        {
            interact.SetBool("Hidden", true);
            if(!inRange)
            {
                hasTriggered = false;
            }
            // canStart is set on every frame that is out of range or inside dialogue.
            canStart = true;
        }
    }

    public void HideInteract()
    {
        if (!interact || !interact.gameObject.activeInHierarchy)
        {
            return;
        }
        // Moves the icon far off-screen and jumps its Hide state to the last frame.
        interact.transform.position = new Vector3(9001, 9001);
        interact.SetBool("Hidden", true);
        interact.Play("Hide", -1, 1);
    }

    public void DestroyInteract()
    {
        if(interact)
        {
            Destroy(interact.gameObject);
        }
    }

    private bool StartInteract()
    {
        // A dialogue exit consumes one frame: the flag is cleared and false returned, so dialogue
        // is not re-entered on the frame it ends.
        if(dp.justExited)
        {
            return dp.justExited = false;
        }
        if(PlayerStats.inDialogue)
        {
            return false;
        }
        if(!automatic)
        {
            return InputHandler.GetButton(Button.Action, ButtonState.Down);
        }
        return (!hasTriggered && canStart);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, range);
        if(useInteractOffset)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position + (Vector3)interactOffset, 0.25f);
        }
    }
}
