/*
 * Runs scene changes behind a full-screen black fade and keeps the current scene's linked
 * neighbours loaded ahead of time. Each scene has a root object named like the scene.
 * PreloadCoroutine loads queued scenes additively, records their roots in sceneGOs and hides them,
 * and destroys roots that are neither queued nor active. Load fades to black, waits until the
 * target's root is recorded, moves the player and swaps which root is active. It then queues the
 * new scene's neighbours through TriggerPreloads and fades back in. All of this state is static
 * and survives scene loads, so RestartAll resets it by hand.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class FadeLoader : MonoBehaviour
{
    public delegate void OnLoadDelegate();

    public Image fader;
    /// <summary>
    /// The single kept instance. Static methods start their coroutines on it, so Awake must have
    /// run first.
    /// </summary>
    public static FadeLoader fl;
    public Transform canvas;
    /// <summary>
    /// Canvas children that BorrowFromCamera moved here and that ReturnToCamera has not yet handed
    /// back.
    /// </summary>
    public List<Transform> borrowedItems { get; private set; }

    /// <summary>
    /// Maps a scene name to the root object of that loaded scene. An entry here is what
    /// LoadCoroutine waits for.
    /// </summary>
    private static Dictionary<string, GameObject> sceneGOs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Maps a scene name to the transitions registered through AddTransition. TriggerPreloads calls
    /// Preload on each transition of the active scene.
    /// </summary>
    private static Dictionary<string, List<Transition>> sceneLinks = new Dictionary<string, List<Transition>>();
    /// <summary>
    /// Every scene name ever passed to Preload, with no duplicates. RestartAll empties it.
    /// </summary>
    private static List<string> allLoadedScenes = new List<string>();
    /// <summary>
    /// Scene names waiting for the next preload pass, ordered by priority. It is emptied when a
    /// pass ends.
    /// </summary>
    private static List<string> loadQueue = new List<string>();

    /// <summary>
    /// The target of the current Load, read by LoadCoroutine. A later Load overwrites these four
    /// values.
    /// </summary>
    private static string transitionToScene;
    private static Vector2 transitionToCoords;
    private static float fadeOutDuration;
    private static float fadeInDuration;
    private static float startingAlpha;
    /// <summary>
    /// Start time shared by IntroFade and LoadCoroutine. FadeScreens keeps its own start time.
    /// </summary>
    private static float start;
    public static bool isLoading;

    private static bool isPreloading;
    private static AsyncOperation async;
    /// <summary>
    /// The running LoadCoroutine, kept so that a new Load can stop it.
    /// </summary>
    private static IEnumerator loading;

    private static List<Trigger> sceneRefreshTriggers = new List<Trigger>();
    private static List<Trigger> screenRefreshTriggers = new List<Trigger>();

    public static string activeScene;

    /// <summary>
    /// Called when IntroFade finishes and after each scene switch, before the fade-in.
    /// </summary>
    public OnLoadDelegate onLoad;

    void Awake()
    {
        // A second instance destroys its own object and returns before it touches any shared
        // state.
        if (fl == null)
        {
            //DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.
            fl = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        borrowedItems = new List<Transform>();

        if (!canvas)
            canvas = transform.Find("Canvas");

        // The canvas must have a child named Fader. Every fade changes only the alpha of this
        // Image.
        fader = canvas.Find("Fader").GetComponent<Image>();

        activeScene = SceneManager.GetActiveScene().name;

        if (!sceneLinks.ContainsKey(activeScene))
            sceneLinks.Add(activeScene, new List<Transition>());

        // The active scene's root must be an object named like the scene. Dictionary.Add throws on
        // an existing key, and RestartAll clears sceneGOs so a reload does not hit one.
        sceneGOs.Add(activeScene, GameObject.Find(activeScene));

        // The first preload pass runs 0.25 s later, so it covers only the transitions registered
        // through AddTransition by then.
        Invoke("InitialPreload", 0.25f);
    }

    private void InitialPreload()
    {
        TriggerPreloads();
    }

    public void Start() {
        StartCoroutine(IntroFade ());
    }

    /// <summary>
    /// Fades from black over 3 s with alpha = 1 - elapsed/3, so alpha is 0.5 at 1.5 s. The final
    /// line forces full transparency because the loop can end just short of it.
    /// </summary>
    public IEnumerator IntroFade() {
        start = Time.time;
        while (Time.time - start < 3) {
            fader.color = new Color (0, 0, 0, 1 - (Time.time - start) / 3);

            yield return null;
        }

        fader.color = new Color (0, 0, 0, 0);

        if(onLoad != null)
            onLoad();
    }

    private static void TriggerPreloads()
    {
        // sceneLinks must already hold activeScene or this lookup throws. Awake and
        // PreloadCoroutine add an empty list for each scene they meet.
        foreach (Transition t in sceneLinks[activeScene])
        {
            t.Preload();
        }

        // Only one preload pass at a time; the running pass also loads anything queued meanwhile.
        if (!isPreloading)
            fl.StartCoroutine(PreloadCoroutine());
    }

    /// <summary>
    /// Inserts the scene at index priority, or appends it when the queue is shorter. With queue [A,
    /// B], Preload(C, 5) gives [A, B, C], and then Preload(D, 1) gives [A, D, B, C]. A repeated
    /// name is loaded only once, because the pass skips scenes already in sceneGOs.
    /// </summary>
    public static void Preload(string scene, int priority)
    {
        if (loadQueue.Count <= priority)
        {
            loadQueue.Add(scene);
        }
        else
        {
            loadQueue.Insert(priority, scene);
        }

        if (!allLoadedScenes.Contains(scene))
            allLoadedScenes.Add(scene);
    }

    private static IEnumerator PreloadCoroutine()
    {
        isPreloading = true;

        // Waits until the end of the frame before pruning, so Preload calls made earlier in this
        // frame count as queued.
        yield return new WaitForEndOfFrame();

        List<string> removeKeys = new List<string>();

        // Keys are gathered first and removed afterwards, because a dictionary cannot be changed
        // while it is being enumerated.
        foreach(string key in sceneGOs.Keys)
        {
            if (!loadQueue.Contains(key) && activeScene != key)
            {
                Destroy(sceneGOs[key]);
                removeKeys.Add(key);
            }
        }

        for(int i = 0; i < removeKeys.Count; i++)
        {
            sceneGOs.Remove(removeKeys[i]);
        }

        // The queue is read again from the front after each load, because Preload may have added to
        // it while the pass waited.
        for (int i = 0; i < loadQueue.Count; i++)
        {
            string currentScene = loadQueue[i];
            if (!sceneGOs.ContainsKey(currentScene))
            {
                if (!sceneLinks.ContainsKey(currentScene))
                    sceneLinks.Add(currentScene, new List<Transition>());

                // The additive load keeps the current scene loaded. The loop yields each frame
                // until the load completes.
                async = SceneManager.LoadSceneAsync(currentScene, LoadSceneMode.Additive);

                async.allowSceneActivation = true;

                while (!async.isDone) {
                    yield return null;
                }

                // Records the new scene's root, found by the scene's name, and hides it until
                // LoadCoroutine activates it. Setting i to -1 makes the loop increment restart the
                // scan at index 0.
                sceneGOs.Add(currentScene, GameObject.Find(currentScene));
                sceneGOs[currentScene].SetActive(false);
                i = -1;
            }
        }

        // Emptied so that the next pass starts only from scenes queued after this one.
        loadQueue = new List<string>();

        isPreloading = false;
    }

    public static void AddTransition(string s, Transition t)
    {
        // Throws if s has no entry yet. Entries exist for the starting scene and for scenes a
        // preload pass has loaded.
        sceneLinks[s].Add(t);
    }

    /// <summary>
    /// Calling this during a load stops the old coroutine and starts over with the new target. The
    /// target must reach sceneGOs through a preload pass, or LoadCoroutine keeps waiting.
    /// </summary>
    public static void Load(string scene, Vector2 newPos, float fadeOut, float fadeIn) {
        transitionToScene = scene;
        transitionToCoords = newPos;
        fadeOutDuration = fadeOut;
        fadeInDuration = fadeIn;
        if (isLoading)
            fl.StopCoroutine(loading);
        fl.StartCoroutine(loading = LoadCoroutine());
    }

    public static void HardLoad(string scene, Vector2 newPos, float fadeOut, float fadeIn)
    {
        // Forces the target to the front of the queue and starts a pass at once (or leaves it to the
        // running one), so the scene need not be a linked neighbour.
        Preload(scene, 0);
        if (!isPreloading)
            fl.StartCoroutine(PreloadCoroutine());
        Load(scene, newPos, fadeOut, fadeIn);
    }

    /// <summary>
    /// The player and the camera stay disabled for the whole switch and are enabled again once the
    /// new scene is in place.
    /// </summary>
    private static IEnumerator LoadCoroutine() {
        isLoading = true;

        CameraMovement.c.camset.disabled = true;

        NewPlayer.p.disabled = true;

        start = Time.time;
        // Fades to black over fadeOutDuration. With 0.5 s, alpha is 0.4 at 0.2 s.
        while (Time.time - start < fadeOutDuration) {
            fl.fader.color = new Color (0, 0, 0, (Time.time - start) / fadeOutDuration);
            yield return null;
        }
        fl.fader.color = new Color (0, 0, 0, 1);

        yield return new WaitForSeconds (0.5f);

        // Waits for a preload pass to record the target's root.
        while (!sceneGOs.ContainsKey(transitionToScene))
        {
            yield return null;
        }

        // Keeps the player's current z, so only x and y change.
        NewPlayer.p.Teleport (new Vector3 (transitionToCoords.x, transitionToCoords.y, NewPlayer.p.transform.position.z));

        string prevScene = activeScene;
        activeScene = transitionToScene;

        sceneGOs [activeScene].SetActive (true);
        RefreshSceneTriggers();

        // If the new scene has its own CameraMovement, it becomes CameraMovement.c before the
        // camera is enabled again.
        CameraMovement nextCamera = sceneGOs [activeScene].GetComponentInChildren<CameraMovement> ();
        if (nextCamera)
            CameraMovement.c = nextCamera;

        if(fl.onLoad != null)
            fl.onLoad();

        CameraMovement.c.camset.disabled = false;

        // GameObject.Find only finds active objects, so the previous root is looked up while it is
        // still active. A Load to the already active scene skips this step.
        if(prevScene != activeScene)
            GameObject.Find (prevScene).SetActive (false);

        NewPlayer.p.disabled = false;

        if (isPreloading)
            fl.StopCoroutine(PreloadCoroutine());

        // Queues the new scene's neighbours. The pass this starts also destroys roots that are no
        // longer linked.
        TriggerPreloads();

        start = Time.time;
        while (Time.time - start < fadeInDuration) {
            fl.fader.color = new Color (0, 0, 0, 1 - (Time.time - start) / fadeInDuration);
            yield return null;
        }
        fl.fader.color = new Color (0, 0, 0, 0);

        isLoading = false;
    }

    /// <summary>
    /// Static and returning an enumerator, so callers must start it as a coroutine themselves. It
    /// moves the player within the current scene behind a fade of fadeTime each way plus blackTime
    /// of full black, with no scene switch.
    /// </summary>
    public static IEnumerator FadeScreens(Vector2 newPos, float fadeTime = 1, float blackTime = 0.5f) {
        NewPlayer.p.disabled = true;
        Camera.main.GetComponent<CameraSettings> ().disabled = true;

        // Uses its own start time, so the shared start used by LoadCoroutine is left alone.
        float screenStart = Time.time;
        while (Time.time - screenStart < fadeTime) {
            fl.fader.color = new Color (0, 0, 0, (Time.time - screenStart) / fadeTime);
            yield return null;
        }
        fl.fader.color = new Color (0, 0, 0, 1);

        NewPlayer.p.Teleport (new Vector3 (newPos.x, newPos.y, NewPlayer.p.transform.position.z));

        Camera.main.GetComponent<CameraSettings> ().disabled = false;

        yield return new WaitForSeconds (blackTime);

        screenStart = Time.time;
        NewPlayer.p.disabled = false;

        while (Time.time - screenStart < fadeTime) {
            fl.fader.color = new Color (0, 0, 0, 1 - (Time.time - screenStart) / fadeTime);
            yield return null;
        }

        fl.fader.color = new Color (0, 0, 0, 0);
    }

    public void BorrowFromCamera(CameraMovement cam) {
        Transform camComponents = cam.transform.Find("Canvas");
        // Moves the camera canvas's children onto this persistent canvas, keeping their world
        // placement, so they survive the camera changing. The children are listed first, because
        // each move shifts the rest.
        if (camComponents) {
            foreach(Transform t in camComponents.Cast<Transform>().ToList()) {
                borrowedItems.Add(t);
                t.SetParent(canvas, true);
            }
        }
    }

    /// <summary>
    /// Re-parents every borrowed item onto cam's canvas and empties the list. If cam has no canvas,
    /// the items stay borrowed.
    /// </summary>
    public void ReturnToCamera(CameraMovement cam) {
        Transform camComponents = cam.transform.Find("Canvas");

        if (!camComponents) {
            if(borrowedItems.Count > 0)
                Debug.LogError ("Can't return objects to a camera without a canvas!");

            return;
        }

        for(int i = 0; i < borrowedItems.Count; i++) {
            borrowedItems[i].SetParent(camComponents, true);
        }

        borrowedItems.Clear();
    }

    /// <summary>
    /// Re-activates each trigger registered for OnSceneLoad, also enabling the component of visual
    /// ones, then clears the list so each registration fires once. Destroyed triggers compare as
    /// null and are skipped.
    /// </summary>
    private static void RefreshSceneTriggers()
    {
        foreach(Trigger t in sceneRefreshTriggers)
        {
            if (t && t.isVisual)
                t.enabled = true;

            if (t)
                t.gameObject.SetActive(true);
        }

        sceneRefreshTriggers.Clear();
    }

    /// <summary>
    /// Does the same as RefreshSceneTriggers for OnScreenChange triggers. Nothing in this class
    /// calls it.
    /// </summary>
    public static void RefreshScreenTriggers()
    {
        foreach (Trigger t in screenRefreshTriggers)
        {
            if (t && t.isVisual)
                t.enabled = true;

            if(t)
                t.gameObject.SetActive(true);
        }

        screenRefreshTriggers.Clear();
    }

    /// <summary>
    /// Triggers with any other refresh setting are not stored.
    /// </summary>
    public static void AddRefreshTrigger(Trigger t)
    {
        if (t.refresh == TriggerRefresh.OnSceneLoad)
            sceneRefreshTriggers.Add(t);
        else if (t.refresh == TriggerRefresh.OnScreenChange)
            screenRefreshTriggers.Add(t);
    }

    /// <summary>
    /// Statics here and in other classes survive scene loads, so they are reset before every object
    /// is destroyed and build index 0 loads fresh. activeScene is not reset here; Awake sets it
    /// again.
    /// </summary>
    public static void RestartAll()
    {
        sceneGOs.Clear();
        sceneLinks.Clear();
        allLoadedScenes.Clear();
        loadQueue.Clear();
        sceneRefreshTriggers.Clear();
        screenRefreshTriggers.Clear();
        isPreloading = false;
        isLoading = false;
        GameMaster.frameActivators.Clear();
        CameraMovement.onScreenTransition = null;
        MindDoor.openedDoors = string.Empty;
        LevelIntro.isIntro = false;
        PlayerStats.inDialogue = false;

        GameObject[] objects = GameObject.FindObjectsOfType<GameObject>();

        for (int i = 0; i < objects.Length; i++)
            Destroy(objects[i]);

        SceneManager.LoadScene(0);
    }
}
