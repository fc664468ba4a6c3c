/*
 * Runs the end-of-demo screen once the active scene is "DemoEnd". Init runs on the first such
 * frame: it stops the camera scripts, shows one of two image sets and, when hasLink is set, shows
 * a control icon. Half a second in, the player and bird objects are destroyed. After waitTime the
 * screen fades to black and the pooled audio fades to silence, and then the whole game restarts.
 * While hasLink is set, the Action button opens URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoEnder : MonoBehaviour {
    [SerializeField] GameObject[] hasLinkImages;
    [SerializeField] GameObject[] noLinkImages;
    [SerializeField] bool hasLink;

    float waitTime = 8;
    float fadeTime = 4;

    [SerializeField] string URL = "http://www.asdf.com";

    /// <summary>
    /// A negative value means Init has not run yet; Update checks this each frame.
    /// </summary>
    float startTime = -1;

    [SerializeField] Sprite[] icons;
    bool killedPlayer = false;
    bool restart = false;

    Image f;
    SpriteRenderer spawnedIcon;
    Transform ap;

    void Init() {
        Camera.main.transform.GetComponent<CameraMovement>().enabled = false;
        Camera.main.transform.GetComponent<CameraSettings>().enabled = false;
        Camera.main.transform.position = new Vector3(0, 0, -20);
        ap = AudioPool.ap.transform;
        f = FadeLoader.fl.fader;
        startTime = Time.time;

        if (hasLink) {
            for (int i = 0; i < hasLinkImages.Length; i++)
                hasLinkImages[i].SetActive(true);
            for (int i = 0; i < noLinkImages.Length; i++)
                noLinkImages[i].SetActive(false);

            SetIcon();
        }
        else {
            for (int i = 0; i < hasLinkImages.Length; i++)
                hasLinkImages[i].SetActive(false);
            for (int i = 0; i < noLinkImages.Length; i++)
                noLinkImages[i].SetActive(true);
        }
    }
    void Update() {

        if (FadeLoader.activeScene != "DemoEnd") return;

        NewPlayer.p.disabled = true;

        if (startTime < 0) Init();

        GetURLInput();

        if (restart) {
            // Alpha climbs from 0 to 1 over fadeTime once waitTime has passed. With 8 and 4, at 10
            // seconds alpha is (10 - 8) / 4 = 0.5.
            f.color = new Color(0, 0, 0, (Time.time - startTime - waitTime) / fadeTime);
            SetVols();
            if (Time.time - startTime - waitTime > fadeTime) {
                f.color = new Color(0, 0, 0, 1);
                FadeLoader.RestartAll();
            }
        }
        else if (Time.time - startTime > 0.5f && !killedPlayer) {
            Destroy(GameObject.Find("Player"));
            Destroy(GameObject.Find("Bird"));

            killedPlayer = true;
        }
        else if (Time.time - startTime > waitTime) {
            restart = true;
        }
    }

    void SetVols() {
        for (int i = 0; i < ap.childCount; i++) {
            if (ap.GetChild(i).gameObject.activeInHierarchy) {
                AudioSource source = ap.GetChild(i).GetComponent<AudioSource>();
                if (source)
                    source.volume -= Time.deltaTime / fadeTime;
            }
        }
    }

    void SetIcon() {
        spawnedIcon = new GameObject("tempIcon", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        spawnedIcon.sortingOrder = 1;
        // InputHandler.control is cast to an index, so icons must be long enough to hold that
        // index.
        spawnedIcon.sprite = icons[(int)InputHandler.control];
        spawnedIcon.transform.position = new Vector3(-0.74f, -0.76f, 0);
    }

    void GetURLInput() {
        if (hasLink)
            spawnedIcon.sprite = icons[(int)InputHandler.control];

        if (InputHandler.GetButton(Button.Action, ButtonState.Down) && hasLink) {
            Application.OpenURL(URL);
        }
    }
}
