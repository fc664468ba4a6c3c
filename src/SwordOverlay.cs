/*
 * Full-screen item overlay. FadeIn sets PlayerStats.inDialogue, spawns an optional icon and starts
 * a one second fade-in with a sound at its midpoint. Once the overlay is fully shown, a press of
 * Action, Jump or Attack starts a 0.75 second fade-out. When it ends, the icon is destroyed, the
 * overlay hidden, the flags cleared and this component disabled until FadeIn runs again. fadeStart
 * times both fades.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwordOverlay : MonoBehaviour
{
    [SerializeField]
    public Image overlay;
    [SerializeField]
    private AudioClip activateSound;
    [SerializeField]
    public Sprite icon;
    [SerializeField]
    private Vector2 iconPos;
    [SerializeField]
    private float iconScale;

    private Image spawnedIcon;
    private bool fadedIn;
    private bool fadeOut;
    private bool hasPlayedSound;
    private float fadeInDuration = 1;
    private float fadeOutDuration = .75f;
    private float fadeStart = -1;
    public static bool overlayActive = false;
    public void Start()
    {
        // The overlay Image is looked up by name under the shared fade canvas.
        overlay = FadeLoader.fl.canvas.Find("Overlay").GetComponent<Image>();
    }
    public void FadeIn()
    {
        enabled = true;
        fadeOut = false;
        fadedIn = false;
        PlayerStats.inDialogue = true;
        overlayActive = true;
        if (icon)
        {
            // The icon is created under the same canvas, fully transparent, and then follows the
            // overlay's alpha.
            spawnedIcon = new GameObject("tempIcon", typeof(Image)).GetComponent<Image>();
            spawnedIcon.sprite = icon;
            spawnedIcon.rectTransform.SetParent(FadeLoader.fl.canvas, false);
            spawnedIcon.rectTransform.localPosition = iconPos;
            spawnedIcon.rectTransform.localScale = Vector3.one * iconScale;
            spawnedIcon.color = new Color(1, 1, 1, 0);
        }
        overlay.gameObject.SetActive(true);
        overlay.color = new Color(1, 1, 1, 0);
        fadeStart = Time.time;
    }
    public void Update()
    {
        if (fadeOut)
        {
            // a rises from 0 to 1 over fadeOutDuration, e.g. 0.375 seconds in gives alpha 0.5.
            float a = (Time.time - fadeStart) / fadeOutDuration;
            overlay.color = new Color(1, 1, 1, 1-a);
            if (spawnedIcon)
            {
                spawnedIcon.color = overlay.color;              
            }
            if (a >= 1)
            {
                overlay.color = new Color(1, 1, 1, 0);
                if (spawnedIcon)
                {
                    Destroy(spawnedIcon.gameObject);
                }
                overlay.gameObject.SetActive(false);
                overlayActive = false;
                PlayerStats.inDialogue = false;
                enabled = false;
            }
        }
        // Skipped once fadedIn is set, so resetting fadeStart for the fade-out never restarts the
        // fade-in.
        if (fadeStart>-1 && !fadedIn)
        {
            float a = (Time.time-fadeStart)/fadeInDuration;
            overlay.color = new Color(1, 1, 1, a);
            if (spawnedIcon)
            {
                spawnedIcon.color = overlay.color;
            }
            // Plays at half of the fade-in, and hasPlayedSound keeps it to once.
            if (activateSound && a>=.5f && !hasPlayedSound)
            {
                AudioPool.PlayOneShot(activateSound, 1, 1, false, 0, true);
                hasPlayedSound = true;
            }
            if (a>=1)
            {
                overlay.color = new Color(1, 1, 1, 1);
                if (spawnedIcon)
                {
                    spawnedIcon.color = new Color(1, 1, 1, 1);
                }
                fadedIn = true;
            }
        }
        if (fadedIn)
        {
            if (InputHandler.GetButton(Button.Action,ButtonState.Down) ||InputHandler.GetButton(Button.Jump,ButtonState.Down) || InputHandler.GetButton(Button.Attack,ButtonState.Down))
            {
                // Ignores further presses so the fade-out timer is not restarted.
                if (!fadeOut)
                {
                    fadeOut = true;
                    fadeStart = Time.time;
                }
            }
        }
    }
}
