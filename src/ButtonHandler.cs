/*
 * One menu entry that drives its Animator's "Selected" and "Hidden" flags and raises onClick when
 * triggered, and that can be sorted by height so a list of entries runs top to bottom.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ButtonHandler : MonoBehaviour, System.IComparable<ButtonHandler>
{
    private Animator animator;
    [SerializeField]
    private Color startColor;
    [SerializeField]
    private bool startEnabled;
    public UnityEvent onClick;

    /// <summary>
    /// A higher y sorts first, so List.Sort orders entries from top to bottom; equal heights
    /// compare as 0 and get no fixed order.
    /// </summary>
    public int CompareTo(ButtonHandler other)
    {
        if (transform.position.y>other.transform.position.y)
        {
            return -1;
        }
        else if (transform.position.y < other.transform.position.y)
        {
            return 1;
        }
        return 0;
    }

    private void OnEnable()
    {
        // Select and Deselect use the Animator cached here, so OnEnable must run before them.
        animator = GetComponent<Animator>();
        GetComponent<Text>().color = startColor;
        animator.SetBool("Selected", startEnabled);
    }
    public void TriggerButton()
    {
        if (onClick !=null)
        {
            onClick.Invoke();
        }
    }
    public void Select()
    {
        animator.SetBool("Selected", true);
    }
    public void Deselect()
    {
        animator.SetBool("Selected", false);
    }
    void Show()
    {
        animator.SetBool("Hidden", false);
    }
}
