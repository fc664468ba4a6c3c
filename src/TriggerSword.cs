/*
 * Starts the sword overlay with the icon for the current control type, then gives the player the
 * sword item and flag.
 */
using UnityEngine;

public class TriggerSword : MonoBehaviour 
{
    [SerializeField]
    private Sprite image;
    [SerializeField]
    private Sprite[] attackIcons;
    public void StartOverlay()
    {
        SwordOverlay so =GetComponent<SwordOverlay>();
        so.overlay.sprite = image;
        so.icon = attackIcons[(int)InputHandler.control];
        so.FadeIn();
        PlayerStats.Instance.AddItem("sword");
        NewPlayer.p.hasSword = true;
    }
}
