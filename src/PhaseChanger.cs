/*
 * Steps scene objects through numbered phases, one step per activation starting from Start, and
 * raises the door animation chance with each phase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PhaseChanger : Trigger 
{
    [System.Serializable]
    public class PhaseList
    {
        public List<GameObject> objects = new List<GameObject>();
    }
    public int phase = -1;
    public List<PhaseList> phases = new List<PhaseList>();
    public List<RandomAnim> doors = new List<RandomAnim>();

	// Use this for initialization
	public override void Start () 
    {
        base.Start();
        Activate();
	}

    protected override void Activate()
    {
        // Once the last phase is reached, further activations change nothing.
        if (phase==phases.Count-1)
        {
            return;
        }
        phase = Mathf.Min(phase+1,phases.Count-1);
        for (int i = 0; i < phases.Count; i++)
        {
            for (int j = 0; j < phases[i].objects.Count; j++)
            {
                // Every listed object is kept on, and only its children show which phase is
                // current.
                phases[i].objects[j].SetActive(true);
                //spine objects needs to have the children turned on first.
                foreach (Transform child in phases[i].objects[j].transform)
                {
                    child.gameObject.SetActive(i == phase);
                }
            }
        }

        for (int i = 0; i < doors.Count; i++)
        {
            // Phase 0 gives 0.25 and each later phase adds 0.25, e.g. phase 3 gives 1.
            doors[i].chanceForAnimation = (phase + 1) * .25f;
        }
    }

}
