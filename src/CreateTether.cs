/*
 * Debug input for a PhysicsBase: a left click tethers it to the clicked world point, a right click
 * removes every tether, and a gizmo marks the last point.
 */
using UnityEngine;

public class CreateTether : MonoBehaviour 
{
    public PhysicsBase pb;
    private Vector2 point;
    private bool tether;
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pb.AddTether(point, 5);
            tether = true;
        }
        if (Input.GetMouseButtonDown(1))
        {
            pb.RemoveAllTethers();
            tether = false;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        if (tether)
        {
            // Radius 5 matches the value passed to AddTether.
            Gizmos.DrawWireSphere(point, 5);
        }
    }
}
