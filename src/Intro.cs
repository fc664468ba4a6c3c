/*
 * Opens the game. The screen stays black for stayDark seconds while the intro sound plays and the
 * player is locked. Then the fader clears over duration seconds and the player is freed. When the
 * player's dir first becomes nonzero after one second, the title sprite and its text fade out over
 * outDuration. The script then disables itself, and OnDisable clears the fader.
 */
using UnityEngine;

public class Intro : MonoBehaviour {
    [SerializeField] AudioClip introSound;
    [SerializeField] AudioClip fadeSound;

    [SerializeField] SpriteRenderer t;
    TextMesh tm;
    SpriteRenderer f;

    float stayDark=2, duration=4, outDuration=2;

    float startTime;
    float startOutTime;

    bool startFadeOut = false;

    bool trig = false; 

	void Start () {
        Cursor.visible = false;

        f = Camera.main.transform.Find("Fader").GetComponent<SpriteRenderer>();

        tm = t.GetComponentInChildren<TextMesh>();
        tm.GetComponent<MeshRenderer>().sortingLayerName = "Midground";
        tm.GetComponent<MeshRenderer>().sortingOrder = 0;

        f.color = new Color(0,0,0,1);

        startTime = Time.time;
    }

    public void OnDisable() {
        if(startFadeOut)
            f.color = new Color(0, 0, 0, 0);
    }

    void Update() {
        if (startFadeOut) {
            if (Time.time - startOutTime < outDuration) {
                t.color = new Color(1, 1, 1, (1 - (Time.time - startOutTime) / outDuration));
                tm.color = t.color;
            }
            else {
                t.color = new Color(1, 1, 1, 0);
                tm.color = t.color;
                enabled = false;
            }
        }

        if (Time.time - startTime < stayDark) {
            // The sound and the lock happen once, on the first dark frame where PlayerStats is
            // found; trig keeps them from repeating.
            if (PlayerStats.Instance && !trig) {
                trig = true;
                AudioPool.PlayOneShot(introSound, 1, 1, false, 0, true);
                PlayerStats.Instance.GetComponent<NewPlayer>().disabled = true;
            }
            return;
        }
        if (Time.time - startTime < (duration + stayDark)) {

            if (Time.time - startTime > stayDark && PlayerStats.Instance.GetComponent<NewPlayer>().disabled)  PlayerStats.Instance.GetComponent<NewPlayer>().disabled = false;

            // Fader alpha falls from 1 to 0 across duration. With stayDark 2 and duration 4, at 4
            // seconds it is 1 - (4 - 2) / 4 = 0.5.
            f.color = new Color(0, 0, 0, 1 - (Time.time - startTime - stayDark) / duration);

        }
        else {
            f.color = new Color(0, 0, 0, 0);
        }

        if(!startFadeOut && PlayerStats.Instance.GetComponent<NewPlayer>().dir != 0 && Time.time - startTime > 1) {
            AudioPool.PlayOneShot(fadeSound, 1, 1, false, 0, true);
            startOutTime = Time.time;
            startFadeOut = true;
        }
    }
}
