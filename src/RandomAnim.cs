/*
 * Applies a list of Animator values with probability chanceForAnimation when the base Trigger
 * fires. With onCameraEnter, Start replaces triggerRange with half the visible width of the
 * orthographic camera. It uses CameraMovement's camera if there is one, or else Camera.main.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomAnim : Trigger
{
    [SerializeField]
    private Animator anim;
    public bool onCameraEnter;

    public List<AnimValue> triggerValues = new List<AnimValue>();

    public float chanceForAnimation = 1;

    public override void OnEnable()
    {
        if (!anim)
        {
            anim = GetComponent<Animator>();
        }
        base.OnEnable();
    }

    public override void Start()
    {
        isVisual = true;
        if (onCameraEnter)
        {
            Camera c;
            CameraMovement cm = CameraMovement.c;
            if(!cm)
            {
                c = Camera.main;
            }
            else
            {
                c = cm.GetComponent<Camera>();
            }
            triggerRange = c.orthographicSize * c.aspect;
        }
        base.Start();
    }

    protected override void Activate()
    {
        // Random.value lies in [0,1], so 1 always plays and 0.25 plays about a quarter of the
        // time.
        if(Random.value > chanceForAnimation)
        {
            return;
        }
        for (int i = 0; i < triggerValues.Count; i++)
        {
            triggerValues[i].SetValue(anim);
        }
    }
}
