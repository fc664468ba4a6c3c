/*
 * Describes one Animator parameter write that can be set up in the Inspector and applied later,
 * keeping a stored value for each possible parameter type.
 */
using UnityEngine;

[System.Serializable]
public class AnimValue
{
    public enum valueType
    {
        Float,
        Int,
        Bool,
        Trigger
    }
    public string valueName;
    public valueType type;
    public float fValue;
    public int iValue;
    public bool bValue;

    /// <summary>
    /// Only the value that matches type is used on each call, and a Trigger uses none of them, only
    /// valueName.
    /// </summary>
    public void SetValue(Animator target)
    {
        switch (type)
        {
            case (valueType.Bool):
                target.SetBool(valueName, bValue);
                break;
            case (valueType.Int):
                target.SetInteger(valueName, iValue);
                break;
            case (valueType.Float):
                target.SetFloat(valueName, fValue);
                break;
            case (valueType.Trigger):
                target.SetTrigger(valueName);
                break;
            default:
                break;
        }
    }
}
