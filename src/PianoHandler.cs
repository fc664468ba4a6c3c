/*
 * Piano minigame that keeps its state in statics, so the static Activate can open the single scene
 * instance. While it is active, each frame copies the last key states, reads the current ones for
 * the control type, plays a note on each fresh press and checks the recent notes against the song
 * list, then closes on a fresh press of the eighth input. wasActive lags pianoActive by one frame,
 * so notes and quitting wait until the opening frame has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PianoHandler : MonoBehaviour 
{
    [System.Serializable]
    private class ImageContainer
    {
        public Sprite[] images;
    }
    public static bool pianoActive=false;
    public static bool wasActive = false;
    private static PianoHandler ph;
    /// <summary>
    /// Eight inputs: indices 0 to 6 are the notes a to g, and index 7 is quit.
    /// </summary>
    private static bool[] isPressed = new bool[8];
    private static bool[] wasPressed = new bool[8];
    private static int noteBuffer = 10;
    private static string noteNames = "abcdefg";
    private static string playedNotes = string.Empty;
    [SerializeField]
    private AudioClip[] notes;
    [SerializeField]
    private Image[] keys;
    private static float defScale;
    [SerializeField]
    private ImageContainer[] allPrompts;
    [SerializeField]
    private List<string> songs = new List<string>();
    /// <summary>
    /// Maps a song's note string to the item name granted when it is played.
    /// </summary>
    private Dictionary<string, string> songDictionary=new Dictionary<string,string>();

    // Use this for initialization
	void Start () 
    {
        ph = this;
        BuildSongList();
	}

    void BuildSongList()
    {
        for (int i = 0; i < songs.Count; i++)
        {
            // Each entry reads "name: notes", e.g. "Tune: abc" adds key "abc" with value "Tune";
            // without ": " IndexOf gives -1 and Substring throws, and Add throws when two songs
            // share the same notes.
            int splitIndex = songs[i].IndexOf(": ");
            string songNotes = songs[i].Substring(splitIndex + 2);
            string item = songs[i].Substring(0,splitIndex);
            songDictionary.Add(songNotes, item);
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
        // Restores the static reference when ph is unset or destroyed.
        if (!ph)
        {
            ph = this;
        }
        if (!pianoActive)
        {
            return;
        }
        for (int i = 0; i < 8; i++)
        {
            wasPressed[i] = isPressed[i];
        }
        GetBools();
        if (wasActive)
        {
            // Skipped on the opening frame, while wasActive is still false, so inputs held at
            // opening play no note.
            PlaySounds();
        }
        CheckQuit();
        wasActive = pianoActive;
	}
    public static void Activate()
    {
        pianoActive = true;
        PlayerStats.inDialogue = true;
        for (int i = 0; i < ph.keys.Length; i++)
        {
            // Prompt sprites come from the set for the current control type, indexed by key.
            ph.keys[i].sprite = ph.allPrompts[(int)InputHandler.control].images[i];
        }
        wasPressed = new bool[8] { true, true, true, true, true, true, true, true};
        ph.Show();
    }
    void Show()
    {
        playedNotes = string.Empty;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        // Read after the children are turned on; GetBools scales the key images from this base,
        // e.g. to 0.8 of it while pressed.
        defScale = transform.GetChild(0).localScale.x;
    }
    void Hide()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    void GetBools()
    {
        if (InputHandler.control==InputHandler.ControlType.PC)
        {
            isPressed[0] = Input.GetKey(KeyCode.A);
            isPressed[1] = Input.GetKey(KeyCode.B);
            isPressed[2] = Input.GetKey(KeyCode.C);
            isPressed[3] = Input.GetKey(KeyCode.D);
            isPressed[4] = Input.GetKey(KeyCode.E);
            isPressed[5] = Input.GetKey(KeyCode.F);
            isPressed[6] = Input.GetKey(KeyCode.G);
            // On PC the letter keys are the notes, and Action or Escape is the quit input.
            isPressed[7] = InputHandler.GetButton(Button.Action,ButtonState.State) || Input.GetKey(KeyCode.Escape);
        }
        else if (InputHandler.control==InputHandler.ControlType.Switch)
        {
            // Gamepads use the d-pad directions and four face buttons, and which face buttons map
            // to which notes depends on the control type.
            isPressed[0] = InputHandler.GetAxisRaw("Dy", AxisState.State) < -InputHandler.deadzone;
            isPressed[1] = InputHandler.GetAxisRaw("Dx", AxisState.State) < -InputHandler.deadzone;
            isPressed[2] = InputHandler.GetAxisRaw("Dy", AxisState.State) > InputHandler.deadzone;
            isPressed[3] = InputHandler.GetAxisRaw("Dx", AxisState.State) > InputHandler.deadzone;
            isPressed[4] = InputHandler.GetButtonRaw("X", ButtonState.State);
            isPressed[5] = InputHandler.GetButtonRaw("Y", ButtonState.State);
            isPressed[6] = InputHandler.GetButtonRaw("B", ButtonState.State);
            isPressed[7] = InputHandler.GetButtonRaw("A", ButtonState.State);
        }
        else
        {
            isPressed[0] = InputHandler.GetAxisRaw("Dy", AxisState.State) <- InputHandler.deadzone;
            isPressed[1] = InputHandler.GetAxisRaw("Dx", AxisState.State) <- InputHandler.deadzone;
            isPressed[2] = InputHandler.GetAxisRaw("Dy", AxisState.State) > InputHandler.deadzone;
            isPressed[3] = InputHandler.GetAxisRaw("Dx", AxisState.State) > InputHandler.deadzone;
            isPressed[4] = InputHandler.GetButtonRaw("A", ButtonState.State);
            isPressed[5] = InputHandler.GetButtonRaw("X", ButtonState.State);
            isPressed[6] = InputHandler.GetButtonRaw("Y", ButtonState.State);
            isPressed[7] = InputHandler.GetButtonRaw("B", ButtonState.State);
        }
        // Only the seven note keys have images, so index 7 gets no visual.
        for (int i = 0; i <7; i++)
        {
            if (isPressed[i])
            {
                keys[i].transform.localScale = Vector3.one * defScale * .8f;
                keys[i].color = new Color(.5f,.5f,.5f);
            }
            else
            {
                keys[i].transform.localScale = Vector3.one *defScale;
                keys[i].color = Color.white;
            }
        }
    }

    void PlaySounds()
    {
        for (int i = 0; i < 7; i++)
        {
            if (isPressed[i] && !wasPressed[i])
            {
                playedNotes += noteNames[i];
                // Keeps the last ten notes, e.g. an eleventh note drops the oldest.
                if (playedNotes.Length>noteBuffer)
                {
                    playedNotes = playedNotes.Remove(0,1);
                }
                AudioPool.PlayOneShot(notes[i], 1, 1, false, 0, true);
                CheckMusic();
            }
        }
    }
    void CheckMusic()
    {
        foreach (string key in songDictionary.Keys)
        {
            // A song matches when its notes appear as one consecutive run anywhere in the buffer,
            // so songs longer than ten notes never match; this runs after every new note.
            if (playedNotes.Contains(key))
            {
                PlayerStats.Instance.AddItem(songDictionary[key]);
            }
        }
    }

    void CheckQuit()
    {
        if (isPressed[7] && !wasPressed[7])
        {
            // With wasActive false and pianoActive true this is the opening frame, so a press that
            // began then does not close the piano at once.
            if (wasActive || !pianoActive)
            {
                Hide();
                pianoActive = false;
                PlayerStats.inDialogue = false;
            }
        }
    }
}
