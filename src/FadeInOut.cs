/*
 * Fades a white sprite in and back out on a timer that starts in Awake. The sprite stays hidden
 * for delay seconds, then its alpha rises over fadeDuration. It starts falling again over another
 * fadeDuration once stayFor seconds have passed after the delay.
 */
using UnityEngine;

public class FadeInOut : MonoBehaviour {

    [SerializeField] float delay = 3;
    [SerializeField] float fadeDuration = 2;
    [SerializeField] float stayFor = 5;
    float start;

    SpriteRenderer sr;

	void Awake () {
        sr = GetComponent<SpriteRenderer>();
        sr.color = new Color(1, 1, 1, 0);
        start = Time.time;
    }
	
	// Update is called once per frame
	void Update () {
        float time = Time.time - start;
        if (time < delay) return;

        time -= delay;

        if (time < fadeDuration)
            sr.color = new Color(1, 1, 1, time / fadeDuration);

        else if (time > stayFor && time < stayFor + fadeDuration)
            sr.color = new Color(1, 1, 1, 1 - (time - stayFor) / fadeDuration);

        else if (time > stayFor + fadeDuration) {
            return;
        }
    }
}
