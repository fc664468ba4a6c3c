/*
 * Shows a level-name banner that drops into a UI box, bounces once, waits and then slides back up.
 * Activate sizes the box to the text and runs AnimateIntro on PlayerStats.Instance, so the
 * animation does not depend on this trigger staying active. The static isIntro flag stays set for
 * the whole animation, and any LevelIntro skips activation while it is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelIntro : Trigger
{
    [SerializeField]
    private string levelName;

    static float boxPadding = 40;
    static float screenPadding = 100;

    static float fallSpeed = 500;
    static float bounceForce = 150;
    static float grav = -600;

    static float stayFor = 3;

    static float returnSpeed = 5;
    static float returnAccel = 100;

    [SerializeField]
    private AudioClip enterSound;

    [SerializeField]
    private AudioClip exitSound;

    public static bool isIntro;

    float w;
    float finalX;
    float finalY;
    RectTransform box;
    Text t;

	// Use this for initialization
	private void Start ()
    {
        base.Start();
        box = FadeLoader.fl.canvas.Find("PopUpBox").GetComponent<RectTransform>();
        t = box.Find("NewLevelText").GetComponent<Text>();
        // The resting y is the screen padding plus half the box height below the anchor. For
        // example, a height of 80 gives -140.
        finalY = -screenPadding - box.rect.height / 2;
	}

    protected override void Activate()
    {
        if(isIntro)
        {
            return;
        }

        t.text = levelName;
        // The width fits the rendered text with padding on both sides. For example, a preferred
        // width of 200 gives w 280 and finalX -240.
        w = t.preferredWidth + boxPadding * 2;
        box.sizeDelta = new Vector2(w, box.sizeDelta.y);
        finalX = w / -2 - screenPadding;
        box.gameObject.SetActive(true);
        // The box starts one box height above the anchor, then falls into place.
        box.anchoredPosition = new Vector2(finalX, box.rect.height);
        PlayerStats.Instance.StartCoroutine(AnimateIntro(box, enterSound, exitSound, new Vector2(finalX, finalY)));
    }

    public IEnumerator AnimateIntro(RectTransform b, AudioClip A_in, AudioClip A_out, Vector2 finalPos)
    {
        isIntro = true;
        AudioPool.PlayOneShot(A_in, 1, 1, false, 0, true);
        while(b.anchoredPosition.y > finalPos.y)
        {
            b.anchoredPosition = new Vector2(b.anchoredPosition.x, Mathf.MoveTowards(b.anchoredPosition.y, finalPos.y, Time.deltaTime * fallSpeed));
            yield return null;
        }
        b.anchoredPosition = new Vector2(b.anchoredPosition.x, finalPos.y);
        float force = bounceForce;
        bool bounced = false;
        while(!bounced)
        {
            // This is a simple ballistic bounce. It starts upward at bounceForce and grav reduces
            // that speed; with 150 and -600 it peaks after 0.25 s and returns after about 0.5 s.
            // Landing is only checked once the box is moving down.
            float y = b.anchoredPosition.y + force * Time.deltaTime;
            force += grav * Time.deltaTime;
            b.anchoredPosition = new Vector2(b.anchoredPosition.x, y);
            if(force < 0)
            {
                if(b.anchoredPosition.y <= finalPos.y)
                {
                    bounced = true;
                }
            }
            yield return null;
        }
        b.anchoredPosition = new Vector2(b.anchoredPosition.x, finalPos.y);
        float landTime = Time.time;
        // Waits stayFor seconds of game time before the exit.
        while(Time.time - landTime < stayFor)
        {
            yield return null;
        }
        AudioPool.PlayOneShot(A_out, 1, 1, false, 0, true);
        float accel = 1;
        // The exit rises to the mirror of the resting y. Speed grows as accel climbs by 100 per
        // second, so after one second the step is about 5 × 101 units per second.
        while(b.anchoredPosition.y < -finalPos.y)
        {
            accel += Time.deltaTime * returnAccel;
            b.anchoredPosition = new Vector2(b.anchoredPosition.x, Mathf.MoveTowards(b.anchoredPosition.y, -finalPos.y, Time.deltaTime * returnSpeed * accel));
            yield return null;
        }
        isIntro = false;
        yield break;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        base.OnDrawGizmos();
    }
}
