/*
 * Holds the GameMaster singleton, the prefabs and the list of ComaCard assets. When no cards are
 * assigned, Start loads every ComaCard under Resources and sorts them by ascending id. Pressing F8
 * logs each card's id and owned flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMaster : MonoBehaviour {

    public static GameMaster gm;
    public GameObject playerPrefab;
    public GameObject cameraPrefab;
    public List<ComaCard> comaCards = new List<ComaCard>();

    [HideInInspector]
    public bool startFrom;
    [HideInInspector]
    public string startingFrame;

    /// <summary>
    /// Static, so it outlives scene loads. FadeLoader.RestartAll clears it.
    /// </summary>
    public static List<Transform> frameActivators = new List<Transform> ();

    public void Start() {
        if (gm == null) {
            gm = this;
        }

        if (comaCards.Count < 1) {
            comaCards = new List<ComaCard>(Resources.LoadAll<ComaCard>(string.Empty));

            comaCards.Sort(delegate(ComaCard a, ComaCard b)
                {
                    if (a.id < b.id)
                        return -1;
                    else if (a.id > b.id)
                        return 1;

                    return 0;
                }
            );
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F8))
            foreach (ComaCard card in comaCards)
                Debug.Log(card.id + ": " + card.owned);
    }
}
