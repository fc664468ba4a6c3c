using UnityEngine;
using UnityEngine.SceneManagement;

public class ComaCard : MonoBehaviour {

    public int id;          //Unique card ID
    public bool owned;      //Whether or not card has been collected or placed

    //UI properties
    public Sprite image;        //Visual take of card for UI
    public string text;         //Text description for UI 

    public int sceneIndex;
    public string targetType;   //Type of class that the target targetable extends (like a scarf to a knife, here a knife)

    //Targetables have unique id attached relative to scene name
    public Vector2 position;    //Position of targetable

    //Targetable attached to this specific card
    public Breakable target;

    //Locate target method, take card and find target
    public void SetTarget()
    {
        // Only resolves the target when the active scene's build index matches the card's
        // sceneIndex.
        if (SceneManager.GetSceneByName(FadeLoader.activeScene).buildIndex != sceneIndex)
            return;

        // Matching is by exact position equality, so a target moved even slightly is not found.
        Component[] arr = System.Array.ConvertAll(FindObjectsOfType(System.Type.GetType(targetType)), o => (Component)o);

        for(int i = 0; i < arr.Length; i++)
        {
            if ((Vector2)arr[i].transform.position == position)
            {
                target = arr[i].GetComponent<Breakable>();
                if (target == null)
                    Debug.LogError("'" + arr[i].name + "' does not contain Breakable class!");

                return;
            }
        }

        if (target == null)    
            Debug.LogError("No target found for 'Card " + id + "'.");
    }
}
