/*
 * Breakable box whose sprite shows damage: before each hit, health 3 picks states[1], health 2
 * picks states[0], and health 1 keeps the sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WoodenBox : Breakable 
{
    [SerializeField]
    private List<Sprite> states = new List<Sprite>();

    protected override void GetHit(PhysicsBase pb)
    {
        if (health>1)
        {
            GetComponent<SpriteRenderer>().sprite = states[health-2];
        }
        base.GetHit(pb);
    }

}
