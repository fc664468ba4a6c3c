using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The game's sound player. One-shots play on free pooled sources; keyed loops keep one source per
/// key and fade its volume. Pooled sources are child objects, active while they play.
/// </summary>
public class AudioPool : MonoBehaviour
{
    public static AudioPool ap;

    public AudioMixer master;

    private class Loop
    {
        public AudioSource source;
        public float startVol, endVol, start, duration;
        public bool faded;
    }

    private Dictionary<string, Loop> loops = new Dictionary<string, Loop>();

    // The first instance wins.
    void Awake()
    {
        if (ap == null)
        {
            ap = this;
        }
    }

    public static void PlayOneShot(AudioClip clip, float volume = 1, float pitch = 1, bool pan = false, float x = 0, bool useEffects = false)
    {
        if (!ap || !clip)
        {
            return;
        }
        AudioSource source = ap.GetSource();
        ap.Setup(source, clip, false, pitch, pan, x, useEffects);
        source.volume = volume;
        source.Play();
    }

    /// <summary>
    /// Fades the key's source from startVol to endVol over transitionTime. A looping key already
    /// playing the clip keeps playing; a null clip only fades that key, and a source faded to 0
    /// stops.
    /// </summary>
    public static void PlayLoop(AudioClip clip, string key, float startVol, float endVol, float transitionTime = 0, bool loop = false, float pitch = 1, bool pan = false, float x = 0, bool useEffects = false)
    {
        if (!ap)
        {
            return;
        }
        Loop l;
        ap.loops.TryGetValue(key, out l);
        if (clip)
        {
            if (l == null)
            {
                l = new Loop();
                l.source = ap.GetSource();
                ap.loops.Add(key, l);
            }
            bool keepPlaying = loop && l.source.loop && l.source.isPlaying && l.source.clip == clip;
            ap.Setup(l.source, clip, loop, pitch, pan, x, useEffects);
            if (!keepPlaying)
            {
                l.source.Play();
            }
        }
        else if (l == null)
        {
            return;
        }
        l.startVol = startVol;
        l.endVol = endVol;
        l.start = Time.time;
        l.duration = transitionTime;
        l.faded = false;
        ap.Fade(key, l);
    }

    AudioSource GetSource()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (!child.activeSelf)
            {
                child.SetActive(true);
                return child.GetComponent<AudioSource>();
            }
        }
        GameObject go = new GameObject("Pooled Source", typeof(AudioSource));
        go.transform.SetParent(transform);
        return go.GetComponent<AudioSource>();
    }

    void Setup(AudioSource source, AudioClip clip, bool loop, float pitch, bool pan, float x, bool useEffects)
    {
        source.clip = clip;
        source.loop = loop;
        source.pitch = pitch;
        source.bypassEffects = !useEffects;
        source.panStereo = 0;
        Camera cam = Camera.main;
        // Pans by the sound's x against the camera's half view width.
        if (pan && cam)
        {
            source.panStereo = Mathf.Clamp((x - cam.transform.position.x) / (cam.orthographicSize * cam.aspect), -1, 1);
        }
    }

    void Fade(string key, Loop l)
    {
        // Once the fade is done the volume is left alone, so others may change it.
        if (!l.faded)
        {
            float t = l.duration > 0 ? (Time.time - l.start) / l.duration : 1;
            l.source.volume = Mathf.Lerp(l.startVol, l.endVol, t);
            l.faded = t >= 1;
            if (l.faded && l.endVol <= 0)
            {
                l.source.Stop();
            }
        }
        if (!l.source.isPlaying)
        {
            l.source.gameObject.SetActive(false);
            loops.Remove(key);
        }
    }

    void Update()
    {
        foreach (string key in new List<string>(loops.Keys))
        {
            Fade(key, loops[key]);
        }
        // Sources that finished are freed.
        for (int i = 0; i < transform.childCount; i++)
        {
            AudioSource source = transform.GetChild(i).GetComponent<AudioSource>();
            if (source.gameObject.activeSelf && !source.isPlaying)
            {
                source.gameObject.SetActive(false);
            }
        }
    }
}
