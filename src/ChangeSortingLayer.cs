/*
 * Applies the inspector's sorting layer and order to this object's renderer once at Start; a
 * SkinnedMeshRenderer, itself a Renderer, gets the same values.
 */
using UnityEngine;

public class ChangeSortingLayer : MonoBehaviour
{
    [SerializeField] private string sortingLayer;
    [SerializeField] private int sortingOrder;

    void Start()
    {
        if (GetComponent<Renderer>() != null)
        {
            GetComponent<Renderer>().sortingLayerName = sortingLayer;
            GetComponent<Renderer>().sortingOrder = sortingOrder;
        }
        if (GetComponent<SkinnedMeshRenderer>() != null)
        {
            GetComponent<SkinnedMeshRenderer>().sortingLayerName = sortingLayer;
            GetComponent<SkinnedMeshRenderer>().sortingOrder = sortingOrder;
        }
    }
}
