/*
 * Turns every child of the player named "Round Glow", inactive ones included, on or off to match
 * setGlow when the trigger fires.
 */
using UnityEngine;

public class PlayerGlow : Trigger
{
    [SerializeField]
    private bool setGlow;

    protected override void Activate()
    {
        Transform[] ts = NewPlayer.p.GetComponentsInChildren<Transform>(true);
        for(int i = 0; i < ts.Length; i++)
        {
            if(ts[i].name == "Round Glow")
            {
                ts[i].gameObject.SetActive(setGlow);
            }
        }
    }
}
