/*
 * Base for proximity triggers. Each frame Update calls Activate when CheckForActivate passes, then
 * records the firing according to refresh: Permanent firings go to PlayerStats and the other
 * non-Persistent ones to FadeLoader. Unless customDisable is set, the trigger then switches itself
 * off; visual triggers disable only the component so the object stays active, others deactivate
 * the whole object. Persistent triggers are never recorded and fire on every frame the check
 * holds. Subclasses override CheckForActivate and Activate, and may call SetInteract for an
 * on-screen prompt.
 */
using UnityEngine;

public class Trigger : MonoBehaviour
{
    [HideInInspector]
    protected bool customDisable;
    [SerializeField]
    protected float triggerRange;
    private float tRangeSqr;
    [HideInInspector]
    public bool isVisual;

    protected Transform p;

    protected Animator interact;

    [HideInInspector]
    public bool useInteractOffset;
    [HideInInspector]
    public Vector2 interactOffset;

    [SerializeField]
    public TriggerRefresh refresh = TriggerRefresh.OnSceneLoad;

    // Use this for initialization
    public virtual void Start ()
    {
        // Range is squared once so that CheckForActivate can compare with sqrMagnitude; range 3
        // gives 9.
        tRangeSqr = triggerRange * triggerRange;
	}

    protected void SetInteract()
    {
        interact = Instantiate(InputHandler.interactPrefab).GetComponent<Animator>();
        if (useInteractOffset)
        {
            // With the flag on, the offset is replaced by half the range straight up.
            interactOffset = new Vector2(0, triggerRange/2);
        }
        interact.transform.position = transform.position + (Vector3)interactOffset;
        // The icon is parented to the enclosing ScreenBox, which must exist among the parents.
        interact.transform.parent = GetComponentInParent<ScreenBox>().transform;
        HideInteract();
        // Hides the icon on screen transitions. OnDestroy unsubscribes whenever an icon was made,
        // even one destroyed first.
        CameraMovement.onScreenTransition += HideInteract;
    }
    
    public void HideInteract()
    {
        if (!interact || !interact.gameObject.activeInHierarchy)
        {
            return;
        }
        interact.transform.position = new Vector3(9001, 9001);
        interact.SetBool("Hidden", true);
        interact.Play("Hide", -1, 1);
    }

    public virtual void OnEnable()
    {
        p = GameObject.Find("Player").transform;
        // A trigger that is already recorded starts switched off, using the same visual or
        // non-visual split as Update.
        if (refresh < TriggerRefresh.Persistent && PlayerStats.FindTrigger(this))
        {
            if (!isVisual)
            {
                gameObject.SetActive(false);
            }
            else
            {
                enabled = false;
            }
        }
    }
    
    public virtual void Update()
    {
        // Does nothing while this trigger's root is not the active scene, or once the trigger has
        // been recorded.
        if(FadeLoader.activeScene != transform.root.name || (refresh < TriggerRefresh.Persistent && PlayerStats.FindTrigger(this)))
        {
            return;
        }
        if (interact)
        {
            // The icon follows the trigger but keeps an upright rotation.
            interact.transform.position = transform.position + (Vector3)interactOffset;
            interact.transform.rotation = Quaternion.identity;
        }
        if(CheckForActivate())
        {
            Activate();
            if(refresh != TriggerRefresh.Persistent)
            {
                if(refresh == TriggerRefresh.Permanent)
                {
                    PlayerStats.AddTrigger(this);
                }
                else
                {
                    FadeLoader.AddRefreshTrigger(this);
                }
                if (!customDisable)
                {
                    if (isVisual)
                    {
                        enabled = false;
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private void OnDestroy()
    {
        // ReferenceEquals tests the C# reference, so the handler is removed even when Unity has
        // already destroyed the icon.
        if(!ReferenceEquals(interact, null))
        {
            CameraMovement.onScreenTransition -= HideInteract;
        }
    }

    protected virtual bool CheckForActivate()
    {
        // Uses 2D distance only, ignoring z; a disabled player never activates a trigger.
        return (((Vector2)p.transform.position - (Vector2)transform.position).sqrMagnitude < tRangeSqr && !p.GetComponent<NewPlayer>().disabled);
    }

    protected virtual void Activate()
    {

    }

    protected virtual void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, triggerRange);
        if (useInteractOffset)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position + (Vector3)interactOffset, 0.25f);
        }
    }
}
