/*
 * Loads a scene through the intermediate scene "LoadScene". Load destroys every object and opens
 * it, then Start there begins the async load of the stored target and clears the name. Update
 * grows the progress bar meanwhile.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour {

    private AsyncOperation async;
    private static string sceneToLoad = string.Empty;
    [SerializeField]
    private Transform progress;
    private float xScale;

    public static bool hasLoaded { get; private set; }

    // Use this for initialization
    void Start () {
        async = SceneManager.LoadSceneAsync (sceneToLoad, LoadSceneMode.Single);
        async.allowSceneActivation = true;

        xScale = progress.localScale.x;
        sceneToLoad = string.Empty;
    }
	
	// Update is called once per frame
	void Update () {
        // async.progress holds at 0.9 until activation, so dividing by 0.9 maps it to full width.
        // With xScale 2 and progress 0.45, the target is 1.0.
        progress.localScale = new Vector3(Mathf.Lerp(progress.localScale.x, (xScale) * async.progress / 0.9f, Time.deltaTime * 30), progress.localScale.y, 1);
	}

    public static void Load(string scene) {
        hasLoaded = true;
        sceneToLoad = scene;

        GameObject[] objects = GameObject.FindObjectsOfType<GameObject>();

        for(int i = 0; i < objects.Length; i++)
            Destroy(objects[i]);

        SceneManager.LoadScene("LoadScene");
    }
}
