/*
 * Runs an NPC's talk from a text resource. Lines starting "startN::" open the Nth visit, "//"
 * lines carry commands or choices, and other lines are spoken. EnterDialogue picks the block for
 * the next visit count kept in PlayerStats. Each step then runs commands, reads the spoken line
 * and its choices, and draws them through DialogueHandler. SelectChoice jumps to the block named
 * by the chosen path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class DialogueParser : MonoBehaviour {
	public string filePath, npcName, say;
	string[] dialogue;
	int pointer;
	public bool finished;
	[HideInInspector] public bool justExited;
	public List<string> choices = new List<string>();
	public List<string> choicePaths = new List<string>();

	DialogueTrigger dt;

	void Start () {
		dt = GetComponent<DialogueTrigger>();
		TextAsset file = (TextAsset)Resources.Load("Dialogues/" + filePath);
		char[] delim = {'\r', '\n'};
		// Empty entries are dropped, so blank lines never count as dialogue lines.
		dialogue = file.text.Split(delim, StringSplitOptions.RemoveEmptyEntries);
		if (npcName == string.Empty) {
			// When no name is set, the file's first line is used as the name.
			npcName = dialogue[0];
		}
		// A negative visit count marks the talk as finished.
		if (PlayerStats.Instance.GetTalk(filePath) < 0) {
			finished = true;
		}
	}

	public void EnterDialogue (AudioClip enterSound) {
		if (PlayerStats.Instance.GetTalk(filePath) < 0) {
			finished = true;
			return;
		}
		bool shouldEnterDialogue = false;
		for (int i = 0; i < dialogue.Length; i++) {
			// With a count of 1 this looks for a line starting "start2::"; when such a block's
			// item need is met, the count becomes 2.
			if (dialogue[i].StartsWith("start" + (PlayerStats.Instance.GetTalk(filePath) + 1).ToString() + "::")) {
				pointer = i;
				if (HasItem()) {
					shouldEnterDialogue = true;
					PlayerStats.Instance.IncTalk(filePath, 1);
					break;
				}
			}
		}
		if (!shouldEnterDialogue) {
			// No usable block: the count is stepped back one and the search repeats. At 0 no talk
			// starts, so a first block that needs an item waits for it.
			if (PlayerStats.Instance.GetTalk(filePath) > 0) {
				PlayerStats.Instance.IncTalk(filePath, -1);
				EnterDialogue(enterSound);
			}
		} else {
			PlayerStats.inDialogue = true;
			DialogueHandler.currentDialogue = this;
			DialogueHandler.selected = 0;
			DialogueHandler.Enable();

			if (GetComponent<DialogueTrigger>().automatic) {
                GetComponent<DialogueTrigger>().canStart = false;
            }
			
			NextDialogue(enterSound);
		}
	}

	public bool HasItem () {
		if (dialogue[pointer + 1].StartsWith("//need")) {
			// The first seven characters are skipped, so "//need key" leaves "key".
			string need = dialogue[pointer + 1].Substring(7);
			return PlayerStats.Instance.inventory.Contains(need);
		}
		return true;
	}

	void NextDialogue (AudioClip sound = null) {
		// Commands run first, so a "//close" ends the talk before anything is drawn.
		ParseCommands();
		if (PlayerStats.inDialogue) {
			if (sound) AudioPool.PlayOneShot(sound);
			say = GetSay();
			GetChoices();
			DrawDialogue();
		}
	}

	void ParseCommands () {
		int offset = 1;
		// Reads only the run of "//" lines directly after pointer; "//need" lines match no branch
		// and are passed over.
		while (dialogue[pointer + offset].StartsWith("//")) {
			string command = dialogue[pointer + offset].Substring(2);
			if (command.StartsWith("give")) {
				// "give apple" yields "apple"; the remove branch likewise drops "remove ".
				PlayerStats.Instance.AddItem(command.Substring(5));
			} else if (command.StartsWith("remove")) {
				PlayerStats.Instance.RemoveItem(command.Substring(7));
			} else if (command.Equals("close")) {
				EndDialogue();
			} else if (command.StartsWith("auto")) {
				dt.automatic = command.Contains("true");
            } else if (command.StartsWith("radius")) {
                float range;
                float.TryParse(command.Substring(7), NumberStyles.Float, CultureInfo.InvariantCulture, out range);
                // "radius 3" stores 9, the square of the range; text that fails to parse stores 0.
                dt.range = range * range;
            } else if (command.Equals("end")) {
				finished = true;
				PlayerStats.Instance.EndTalk(filePath);
			}
			offset++;
			if (pointer + offset >= dialogue.Length) {
				break;
			}
		}
	}

	string GetSay () {
		int lastPointer = pointer;
		for (int i = pointer + 1; i < dialogue.Length; i++) {
			if (!dialogue[i].StartsWith("//")) {
				// Moving pointer onto the spoken line makes GetChoices read the lines after it.
				pointer = i;
				return dialogue[i];
			}
		}
		Debug.LogError("No dialogue found in " + filePath + " (line " + lastPointer + ").");
		return string.Empty;
	}

	void GetChoices () {
		choices = new List<string>();
		choicePaths = new List<string>();
		for (int i = pointer + 1; i < dialogue.Length; i++) {
			if (dialogue[i].StartsWith("//[")) {
				int index = dialogue[i].IndexOf("]");
				// "//[a2] Yes" gives path "a2" and text "Yes"; the first line that is not a choice
				// ends the list.
				choicePaths.Add(dialogue[i].Substring(3, index - 3));
				choices.Add(dialogue[i].Substring(index + 2));
			} else {
				break;
			}
		}
	}

	void DrawDialogue () {
		DialogueHandler.dh.nameBox.text = npcName;
		DialogueHandler.dh.sayBox.text = "\"" + say + "\"";
		// Shifts left by half the text width, but never more than half the box: a preferred width
		// of 400 in a 1000-wide rect gives -200.
		float x = Mathf.Max(-DialogueHandler.dh.sayBox.preferredWidth / 2, -DialogueHandler.dh.sayBox.rectTransform.rect.width / 2);
		DialogueHandler.dh.sayBox.rectTransform.localPosition =	new Vector3(x, DialogueHandler.dh.sayBox.rectTransform.localPosition.y, 0);
		
		for (int i = 0; i < DialogueHandler.dh.choiceBox.Count; i++) {
			if (i < choices.Count) DialogueHandler.dh.choiceBox[i].text = choices[i];
			// Choices stay hidden until typing ends; boxes beyond the choice count keep their old
			// text but stay hidden too.
			DialogueHandler.dh.choiceBox[i].gameObject.SetActive(false);
			DialogueHandler.dh.selectBox[i].gameObject.SetActive(false);
		}
		DialogueHandler.totalChoices = choices.Count;
		DialogueHandler.StartChoice();
	}

	public void SelectChoice (int c) {
		// A line with no choices ends the talk on confirm.
		if (choicePaths.Count == 0) {
			EndDialogue();
			return;
		}
		for (int i = 0; i < dialogue.Length; i++) {
			// A path with no matching "path::" line leaves the talk where it is.
			if (dialogue[i].StartsWith(choicePaths[c] + "::")) {
				pointer = i;
				DialogueHandler.selected = 0;
				NextDialogue();
				break;
			}
		}
	}

	void EndDialogue () {
		justExited = true;
		DialogueHandler.Disable();
	}
}
