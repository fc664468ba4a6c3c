/*
 * Base for damped spring motion: current moves toward a target on each step, based on the
 * frequency and reduction settings, and subclasses set current and call SpringStep.
 */
using UnityEngine;

public class Springer : MonoBehaviour
{
    public float frequency = 1;
    public float reduction = .9f;
    protected float current;
    protected float v;
    protected float omega;
    protected float zeta;
    protected float oo;
    
    // Use this for initialization
    protected virtual void Start()
    {
        UpdateMath();
    }
    
    protected void UpdateMath()
    {
        omega =frequency*2*Mathf.PI;
        // E.g. frequency 1 and reduction 0.9 give omega about 6.28 and zeta about 2.30/6.28, about
        // 0.37; reduction must stay below 1 for the log.
        zeta = Mathf.Log(1-reduction)/-(omega);
        oo = omega*omega;
    }
    public void SpringStep(float target, float vClamp = 0, float cMax=9999)
    {
        // Implicit Euler step: position and velocity are solved together, and z divides out the
        // factor that both equations share.
        float a = (1+2*Time.deltaTime*zeta*omega);
        float b = Time.fixedDeltaTime*oo;
        float c = Time.fixedDeltaTime*b;
        float z = 1/(a+c);
        float ca = current;
        float va = v;
        float s1 = a*ca+Time.fixedDeltaTime*va+c*target;
        float s2 = va+b*(target-ca);
        current = s1*z;
        if (vClamp != 0)
        {
            // A non-zero vClamp limits how far velocity may change in one step.
            v = Mathf.Clamp(s2 * z, va - vClamp, va + vClamp);
        }
        else
        {
            v = s2 * z;
        }
        if (current>cMax)
        {
            SpringStep(target, vClamp, cMax);
        }
    }
}
