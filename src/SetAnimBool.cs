/*
 * On each enable, sets one Animator bool to a configured value and logs the value read back.
 */
using UnityEngine;

public class SetAnimBool : MonoBehaviour 
{
    [SerializeField]
    private string whichBool;
    [SerializeField]
    private bool trueOrFalse;

    private void OnEnable()
    {
        GetComponent<Animator>().SetBool(whichBool, trueOrFalse);
        Debug.Log(GetComponent<Animator>().GetBool(whichBool));
    }
}
