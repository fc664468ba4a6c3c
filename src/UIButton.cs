/*
 * Animates a UI element's Selected bool from select and deselect events and logs each change. On
 * each enable it resets the Text color to startColor. OnSelect and OnDeselect take BaseEventData,
 * matching EventSystem callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButton : MonoBehaviour
{
    private UnityEngine.UI.Button button;
    private Animator animator;

    [SerializeField]
    private Color startColor;

    private void OnEnable()
    { 
        // Components are fetched on every enable, so they must be present before the first select
        // event.
        button = GetComponent<UnityEngine.UI.Button>();
        animator = GetComponent<Animator>();
        GetComponent<Text>().color = startColor;
    }

    public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        animator.SetBool("Selected", true);
        Debug.Log("Selected: " + gameObject);
    }

    public void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        animator.SetBool("Selected", false);
        Debug.Log("Deselected: " + gameObject);
    }

    private void Show()
    {
        animator.SetBool("Hidden", false);
    }
}
