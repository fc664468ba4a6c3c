/*
 * Breaking this object gives the player the bird item, then runs the normal break.
 */
using UnityEngine;

public class Cage : Breakable {

    protected override void BreakObject(PhysicsBase pb) {
        PlayerStats.Instance.AddItem("bird");
        base.BreakObject(pb);
    }
}
