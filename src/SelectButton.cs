/*
 * Passes Select on to a referenced UI Button to give it focus.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectButton : MonoBehaviour 
{
    public UnityEngine.UI.Button button;

    private void Select()
    {
        button.Select();
    }
}
