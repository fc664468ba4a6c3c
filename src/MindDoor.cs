/*
 * One button in a letter-sequence puzzle. Every door shares the static openedDoors string, which
 * grows while the pressed letters follow sequence from its start and clears on a wrong letter. A
 * correct door stays marked and refuses presses until a later press leaves some other letter last,
 * and then it plays its reset animation. Animation events call PlayDoorbell, which fires the
 * parent door's finale once the whole sequence is in.
 */
using UnityEngine;

public class MindDoor : Trigger 
{
    [SerializeField]
    private string letter;
    public static string openedDoors=string.Empty;
    public static string sequence="debab";
    [SerializeField]
    private Animator parentDoor;
    [SerializeField]
    private AnimValue triggerAnim;
    [SerializeField]
    private AnimValue resetAnim;
    [SerializeField]
    private AnimValue wrongAnim;
    [SerializeField]
    private AudioClip doorbellSound;
    [SerializeField]
    private AudioClip finalDoorbell;
    private bool lastCorrect;
    private float activeTime = 1.5f;
    private float activeStart = -1;
    private bool final;

    private Animator anim;
	public override void OnEnable () 
    {
        if (lastCorrect)
        {
            // Catches progress that changed while disabled; Play with time 1 jumps to the end of
            // the chosen state.
            if (openedDoors.Length< 1 || openedDoors[openedDoors.Length-1]!=letter[0])
            {
                anim.Play("buttonReset", -1, 1);
                GetComponent<SpriteRenderer>().color = Color.white;
                lastCorrect = false;
            }
            else
            {
                anim.Play("buttonRight",-1,1);
            }
        }
        base.OnEnable();
	}
	// Use this for initialization
	public override void Start () 
    {
        SetInteract();
        anim = GetComponent<Animator>();
        refresh = TriggerRefresh.Persistent;
        isVisual = true;
        base.Start();
	}
	
    //Override so you cant interact with it again once activated
    protected override bool CheckForActivate()
    {
        // Computed before the Action check so the prompt's Hidden flag updates every frame, not
        // only on a press; an activeStart below 0 means the 1.5 second cooldown is over.
        bool openable = !lastCorrect && base.CheckForActivate() && activeStart < 0;
        interact.SetBool("Hidden", !openable);
        if (!InputHandler.GetButton(Button.Action, ButtonState.Down))
        {
            return false;
        }
        return openable;
    }
	public override void Update () 
    {
        if (lastCorrect)
        {   //wrong letter  
            if (openedDoors.Length<1 || openedDoors[openedDoors.Length-1]!=letter[0])
            {
                resetAnim.SetValue(anim);
                lastCorrect = false;
            }
        }
        if (activeStart>0 && Time.time-activeStart>activeTime)
        {
            activeStart = -1;
        }
        base.Update();
	}
    protected override void Activate()
    {
        activeStart = Time.time;
        if (openedDoors!=sequence)
        {
            // IndexOf returns 0 only when the extended string is a prefix of sequence, e.g. "de"
            // plus "b" gives "deb" and is kept, while "de" plus "a" clears all progress.
            if (sequence.IndexOf(openedDoors+letter)==0)
            {
                openedDoors += letter;
                lastCorrect = true;
                triggerAnim.SetValue(anim);                
            }
            else
            {
                openedDoors = string.Empty;
                wrongAnim.SetValue(anim);
            }

        }
        interact.SetTrigger("Press");
    }
    //welcome to animation events
    public void PlayDoorbell()
    {
        // The finale needs the full sequence entered and this door's letter to match its last
        // letter, and final keeps it to once per door.
        if (finalDoorbell && openedDoors==sequence && !final && sequence[sequence.Length-1]==letter[0])
        {
            parentDoor.SetTrigger("Peak");
            AudioPool.PlayOneShot(finalDoorbell,1,1,false,0,true);
            final = true;
        }
        else if (((Vector2)(NewPlayer.p.transform.position-transform.position)).sqrMagnitude<4)
        {
            AudioPool.PlayOneShot(doorbellSound,1,1,false,0,true);            
        }
    }
}
