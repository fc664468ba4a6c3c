/*
 * Vertical menu navigation: every ButtonHandler in the scene is collected and sorted top to
 * bottom, the vertical axis moves a selected index with a repeat delay, and any confirm-style
 * button triggers the selected entry. The index property keeps the Animator selection in step by
 * deselecting the old entry and selecting the new one.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class MenuHandler : MonoBehaviour 
{
    private int p_index;
    public int index
    {
        get
        {
            return p_index;
        }
        set
        {
            // Skipping equal values avoids deselecting the entry that stays selected; buttons must
            // already be filled before any change.
            if (value!=p_index)
            {
                buttons[p_index].Deselect();
                buttons[value].Select();
                
            }
            p_index = value;
        }
    }
    [SerializeField]
    private float repeatTime = .25f;
    private float lastMoveTime;

    public List<ButtonHandler> buttons = new List<ButtonHandler>();
    [SerializeField]
    private bool loopMenu;
    [SerializeField]
    private bool menuEnabled;

    // Use this for initialization
	void Start () 
    {
        // Replaces any list set in the Inspector with all ButtonHandlers found in the scene.
        buttons = new List<ButtonHandler>(FindObjectsOfType<ButtonHandler>());
        buttons.Sort();
        for (int i = 0; i < buttons.Count; i++)
        {
            // The setter is bypassed here, so entry 0 starts selected and all others are cleared
            // directly.
            buttons[i].GetComponent<Animator>().SetBool("Selected",i==index);     
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (!menuEnabled)
        {
            return;
        }
        if (InputHandler.GetButton(Button.Action, ButtonState.Down) ||
            InputHandler.GetButton(Button.Attack, ButtonState.Down) ||
            InputHandler.GetButton(Button.Jump, ButtonState.Down) ||
            InputHandler.GetButton(Button.Back, ButtonState.Down))
        {
            Select();
        }
        float v = InputHandler.GetAxis(Axis.Vertical, AxisState.State);
        if (v==0)
        {
            // Zeroing this lets the next tilt move at once, while holding the axis repeats a move
            // every repeatTime seconds.
            lastMoveTime = 0;
            return;
        }
        if (Time.time-lastMoveTime<repeatTime)
        {
            return;
        }        
        if (v>0)
        {
            MoveUp();
        }
        else if (v<0)
        { 
            MoveDown();
        }
        lastMoveTime = Time.time;

	}
    public void EnableMenu()
    {
        menuEnabled = true;
    }
    public void DisableMenu()
    {
        menuEnabled = false;
    }

    private void MoveUp()
    {
        if (loopMenu)
        {
            // Adding Count keeps the sum non-negative before %, e.g. index 0 of 4 buttons wraps to
            // 3.
            index = (index + buttons.Count - 1)%buttons.Count;
        }
        else
        {
            index = Mathf.Max(0, index - 1);
        }

    }
    private void MoveDown()
    {
        if (loopMenu)
        {
            index = (index + 1) % buttons.Count;
        }
        else
        {
            index = Mathf.Min(buttons.Count-1, index + 1);
        }
    }
    private void Select()
    {
        buttons[index].TriggerButton();
    }
}
