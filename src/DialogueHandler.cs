/*
 * Shows the dialogue box for the current DialogueParser. It types the line out one character per
 * tick, then reveals the choice boxes and lets the player move a highlight and confirm. The parser
 * fills the boxes and calls StartChoice. Confirming hands the selected index back to the parser,
 * which either advances the talk or ends it through Disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogueHandler : MonoBehaviour {

	public static DialogueHandler dh;

	[SerializeField] AudioClip talkIteration, switchSelection, confirmSelection;
	public Text nameBox, sayBox;
	public List<Text> choiceBox = new List<Text>();
	public Transform gradient;
	public List<Image> selectBox = new List<Image>();

	public static DialogueParser currentDialogue;
	public static int selected, totalChoices;
	[SerializeField] Sprite selectedSprite, defaultSprite;
	Transform sselect, lselect;

	float bounce = 0.075f, speed = 0.075f, targetMax = 1.1f;
	bool small;
	static bool typing;
	bool changing;
	float start;

	static float typeSpeed = 0.025f;
	Transform sel;
	int typePointer;

	void Start () {
		if (dh == null) {
			dh = this;
		} else {
			// A second handler removes its whole parent object, not only itself.
			Destroy(transform.parent.gameObject);
		}

		nameBox = transform.Find("Name").GetComponent<Text>();
		sayBox = transform.Find("DialogueBox").GetComponent<Text>();
		gradient = transform.Find("Gradient");

		// Looks for TextOption0–2 and TextSprite0–2 and skips missing children, so the lists can
		// hold fewer than three entries. Select pairs them by index, so selectBox needs at least
		// as many entries as choiceBox.
		for (int i = 0; i < 3; i++) {
			Transform choice = transform.Find("TextOption" + i.ToString());
			if (choice) {
				choiceBox.Add(choice.GetComponent<Text>());
			}
			Transform selector = transform.Find("TextSprite" + i.ToString());
			if (selector) {
				selectBox.Add(selector.GetComponent<Image>());
			}

		}
	}

	public static void Enable () {
		dh.gradient.gameObject.SetActive(true);
		dh.nameBox.gameObject.SetActive(true);
		dh.sayBox.gameObject.SetActive(true);
	}

	public static void StartChoice () {
		// Starts from a bare pair of quote marks; Type then repeats every 0.025 seconds until the
		// line is complete.
		dh.sayBox.text = "\"\"";
		typing = true;
		dh.GetComponent<DialogueHandler>().InvokeRepeating("Type", 0f, typeSpeed);
	}

	public static void Disable () {
		for (int i = 0; i < dh.transform.childCount; i++) {
			dh.transform.GetChild(i).gameObject.SetActive(false);
		}
		PlayerStats.inDialogue = false;
	}

	void Update () {
		if (!PlayerStats.inDialogue || PianoHandler.pianoActive || SwordOverlay.overlayActive) return;

		if (InputHandler.GetAxis(Axis.Vertical, AxisState.Positive) == 1 && !typing) {
			// Up moves to a lower index, and both directions are ignored while the line is still
			// typing.
			Select(-1);
		} else if (InputHandler.GetAxis(Axis.Vertical, AxisState.Negative) == 1 && !typing) {
			Select(1);
		} else if (InputHandler.GetButton(Button.Jump, ButtonState.Down) || InputHandler.GetButton(Button.Action, ButtonState.Down) || InputHandler.GetButton(Button.Back, ButtonState.Down)) {
			// Confirming while the line is typing skips straight to the full line instead of
			// choosing.
			if (typing) {
				EndTyping();
			} else {
				AudioPool.PlayOneShot(confirmSelection);
				currentDialogue.SelectChoice(selected);
			}
        }

		if (changing) Change();
	}

	void Select (int dir) {
		AudioPool.PlayOneShot(switchSelection);
		// Clamped to the choice range, so going up from 0 stays at 0.
		selected = Mathf.Clamp(selected + dir, 0, totalChoices - 1);

		for (int i = 0; i < choiceBox.Count; i++) {
			if (i == selected) {
				SetSprite(selectBox[i], choiceBox[i], selectedSprite);
				sel = selectBox[i].transform;
			} else {
				SetSprite(selectBox[i], choiceBox[i], defaultSprite);
			}
		}

		changing = true;
		start = Time.time;
	}

	void SetSprite (Image i, Text t, Sprite s) {
		i.sprite = s;
		// Width is the text width plus 400, but at least 1000: a text width of 700 gives 1100, and
		// 500 gives 1000.
		i.rectTransform.sizeDelta = new Vector2(Mathf.Max(1000, t.preferredWidth + 400), i.rectTransform.sizeDelta.y);
	}

	void Type () {
		// typePointer starts at 0, so for "Hi" the ticks show empty quotes, then "H", and then
		// EndTyping shows "Hi".
		dh.sayBox.text = "\"" + currentDialogue.say.Substring(0, typePointer) + "\"";
		AudioPool.PlayOneShot(talkIteration, 1, Random.Range(0.7f, 1.1f));
		typePointer ++;
		if (typePointer >= currentDialogue.say.Length) {
			EndTyping();
		}
	}

	void EndTyping () {
		// Cancels every Invoke on this component, which stops Type.
		CancelInvoke();
		typing = false;
		typePointer = 0;
		dh.sayBox.text = "\"" + currentDialogue.say + "\"";
		for (int i = 0; i < totalChoices; i++) {
			dh.choiceBox[i].gameObject.SetActive(true);
			dh.selectBox[i].gameObject.SetActive(true);
		}
		// From selected 0 this stays at 0, highlights the first choice, plays the switch sound and
		// starts the scale pop.
		dh.GetComponent<DialogueHandler>().Select(-1);
	}

	void Change () {
		// For the first 0.075 s the highlight grows toward 1.1 × 1.075 ≈ 1.18. It eases back
		// toward 1.1 until 0.15 s, then snaps to exactly 1.1.
		if (Time.time - start > speed * 2) {
			sel.localScale = new Vector3(targetMax, 1, 1);
			changing = false;
		}
		else if (Time.time - start > speed && Time.time - start < speed * 2) {
			float scaleO = Mathf.Lerp(sel.localScale.x, targetMax, Time.deltaTime * 30);
			sel.localScale = new Vector3(scaleO, 1, 1);
		}
		else if (Time.time - start < speed) {
			float scaleO = Mathf.Lerp(sel.localScale.x, targetMax * (1 + bounce), Time.deltaTime * 30);
			sel.localScale = new Vector3(scaleO, 1, 1);
		}
	}
}
