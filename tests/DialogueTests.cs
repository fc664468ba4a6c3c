/*
 * Drives NPC conversations the way a player would. A helper builds a talking NPC under the first
 * screen's layer. Each test then moves the player into range, presses keys frame by frame, and
 * reads the dialogue boxes and the player's stats. The expected lines, choices, items and talk
 * counts follow the blocks of the parsed script. The Keeper test registers its own short script as
 * a resource.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogueTests
{
	/// <summary>
	/// Places an NPC at height 1 and the given x, points its parser at a script file and sets the
	/// trigger radius. One frame then runs so the components start before the caller reads them.
	/// </summary>
	public static DialogueTrigger Npc(string name, float x, float range, string file = "Guide")
	{
		GameObject npc = Scenes.Make(name, GameObject.Find("Layer"), typeof(DialogueTrigger));
		npc.transform.position = new Vector3(x, 1, 0);
		npc.GetComponent<DialogueParser>().filePath = file;
		npc.GetComponent<DialogueTrigger>().range = range;
		Host.Frames(1);
		return npc.GetComponent<DialogueTrigger>();
	}

	/// <summary>
	/// Reads the trigger's private interact animator by reflection; its Hidden flag tells whether
	/// the talk prompt is showing.
	/// </summary>
	static Animator Icon(DialogueTrigger t) { return Play.Field<Animator>(t, "interact"); }
	static string Say() { return DialogueHandler.dh.sayBox.text; }

	[Fact]
	public void TalkTypesTheLinePicksChoicesAndRunsCommands()
	{
		NewPlayer p = Play.Area();
		DialogueTrigger npc = Npc("Guide", 4, 2);
		Assert.True(Icon(npc).GetBool("Hidden"));
		// x 2.5 is 1.5 from the NPC at x 4, which is inside the range of 2, so the prompt appears.
		p.Teleport(new Vector3(2.5f, 0.9f, 0));
		Host.Frames(2);
		Assert.False(Icon(npc).GetBool("Hidden"));

		Host.Press(KeyCode.Space);
		Assert.True(PlayerStats.inDialogue);
		Assert.Equal("Guide", DialogueHandler.dh.nameBox.text);
		// Six frames into typing only part of the quoted line is shown; the next confirm completes
		// it at once instead of ending the talk.
		Host.Frames(6);
		Assert.StartsWith("\"Welc", Say());
		Assert.NotEqual("\"Welcome to the dream.\"", Say());
		Host.Press(KeyCode.Space);
		Assert.Equal("\"Welcome to the dream.\"", Say());
		Assert.Equal(2, DialogueHandler.totalChoices);
		Assert.Equal("Goodbye.", DialogueHandler.dh.choiceBox[1].text);
		Assert.True(DialogueHandler.dh.choiceBox[1].gameObject.activeSelf);

		// Down then up moves the selection to 1 and back to 0, the first of the two choices, whose
		// command gives the map.
		Host.Press(KeyCode.DownArrow);
		Assert.Equal(1, DialogueHandler.selected);
		Host.Press(KeyCode.UpArrow);
		Assert.Equal(0, DialogueHandler.selected);
		Host.Press(KeyCode.Space);
		Assert.True(PlayerStats.Instance.GetItem("map"));
		Host.Seconds(2);
		Assert.Equal("\"Somewhere between waking and sleep. Take this map.\"", Say());
		Host.Press(KeyCode.Space);
		Assert.False(PlayerStats.inDialogue);
		Assert.Equal(1, PlayerStats.Instance.GetTalk("Guide"));
		// The finished block set the range to 9 and raised the Guide talk count to 1, so the next
		// confirm picks a later block.
		Assert.Equal(9, npc.range);

		Host.Frames(2);
		Host.Press(KeyCode.Space);
		Host.Seconds(2);
		Assert.Equal("\"You found your way with the map!\"", Say());
		Host.Press(KeyCode.Space);
		Assert.False(PlayerStats.inDialogue);
		// Holding the map, that talk took the block that removes it, adds thanked, makes the
		// trigger automatic and sets the count to -1.
		Assert.False(PlayerStats.Instance.GetItem("map"));
		Assert.True(PlayerStats.Instance.GetItem("thanked"));
		Assert.True(npc.automatic);
		Assert.Equal(-1, PlayerStats.Instance.GetTalk("Guide"));

		Host.Frames(2);
		// With the count at -1 a confirm opens nothing and the prompt stays hidden.
		Host.Press(KeyCode.Space);
		Assert.False(PlayerStats.inDialogue);
		Assert.True(Icon(npc).GetBool("Hidden"));
		Play.NoErrors();
	}

	[Fact]
	public void ALaterTalkWithoutTheNeededItemTakesTheOtherBlock()
	{
		Play.Area();
		Npc("Guide", 1, 2);
		// A count of 1 without the map steers the talk to the other block, and that block leaves
		// the count at 2.
		PlayerStats.Instance.IncTalk("Guide", 1);
		Host.Press(KeyCode.Space);
		Host.Seconds(2);
		Assert.Equal("\"Come back when you have the map.\"", Say());
		Assert.Equal(2, PlayerStats.Instance.GetTalk("Guide"));
	}

	[Fact]
	public void AFirstTalkThatNeedsAnItemWaitsForItAndALineWithoutChoicesEndsOnConfirm()
	{
		// The script's numbers read the same where a comma separates decimals.
		Play.WithCommaDecimals(TalkToTheKeeper);
	}

	static void TalkToTheKeeper()
	{
		Play.Area();
		// The start block carries a need line and a radius line, and it has one line of text with
		// no choices.
		Host.RegisterResource("Dialogues/Keeper", new TextAsset("Keeper\nstart1::\n//need key\n//radius 1.5\nThe door is yours."));
		DialogueTrigger npc = Npc("Keeper", 1, 2, "Keeper");
		Host.Press(KeyCode.Space);
		Assert.False(PlayerStats.inDialogue);
		// Without the key, confirm opens nothing and the talk count stays 0.
		Assert.Equal(0, PlayerStats.Instance.GetTalk("Keeper"));

		// Adding quiet_key meets the need key line, so the same confirm now opens the talk and the
		// radius line has set the range to 2.25.
		PlayerStats.Instance.AddItem("quiet_key");
		Host.Frames(1);
		Host.Press(KeyCode.Space);
		Assert.True(PlayerStats.inDialogue);
		Assert.Equal(2.25f, npc.range);
		Host.Seconds(1);
		Assert.Equal("\"The door is yours.\"", Say());
		Host.Press(KeyCode.Space);
		Assert.False(PlayerStats.inDialogue);
		Play.NoErrors();
	}

	[Fact]
	public void AnAutomaticTalkStartsOncePerEntry()
	{
		NewPlayer p = Play.Area();
		DialogueTrigger npc = Npc("Guide", 10, 2);
		// With automatic set, stepping into range starts the talk without a confirm.
		npc.automatic = true;
		p.Teleport(new Vector3(9, 0.9f, 0));
		Host.Frames(2);
		Assert.True(PlayerStats.inDialogue);
		// Picking choice 1 ends the talk, and staying in range for ten more frames does not
		// restart it.
		DialogueHandler.currentDialogue.SelectChoice(1);
		Assert.False(PlayerStats.inDialogue);
		Host.Frames(10);
		Assert.False(PlayerStats.inDialogue);

		// Walking out to x 0 and back counts as a new entry, so the talk starts again.
		p.Teleport(new Vector3(0, 0.9f, 0));
		Host.Frames(2);
		p.Teleport(new Vector3(9, 0.9f, 0));
		Host.Frames(2);
		Assert.True(PlayerStats.inDialogue);
		Play.NoErrors();
	}
}
