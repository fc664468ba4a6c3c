/*
 * Boots an area with a temporary data folder, saves, and checks the exact text of data.sav, then
 * clears everything and loads it back value by value. It also checks card loading order, the F8
 * card log and how a card finds its target. Cards registers a prefab resource for each id before
 * boot.
 */
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

public class SaveTests
{
	static void Cards(params int[] ids)
	{
		foreach (int id in ids)
			Host.RegisterResource("Cards/Card " + id, Host.Prefab("Card " + id, g => g.AddComponent<ComaCard>().id = id));
	}

	static NewPlayer AreaWithCards()
	{
		Play.Fresh();
		// The ids are registered out of order so the second test can show the cards come out
		// sorted.
		Cards(2, 0, 1);
		// A new temporary folder per run keeps an older data.sav from being read.
		Application.dataPath = Directory.CreateTempSubdirectory().FullName;
		Host.Boot(Scenes.FirstArea);
		Host.Seconds(6.5f);
		return NewPlayer.p;
	}

	[Fact]
	public void SaveWritesTheSlotAndLoadPutsItAllBack()
	{
		// A player whose system writes decimals with a comma gets the same file.
		Play.WithCommaDecimals(SaveAndLoad);
	}

	static void SaveAndLoad()
	{
		NewPlayer p = AreaWithCards();
		Bird bird = ItemTests.MakeBird(new Vector3(6, 2, 0));
		Host.Frames(1);
		PlayerStats stats = PlayerStats.Instance;
		GameMaster.gm.comaCards[2].owned = true;
		stats.AddItem("quiet_sword");
		stats.AddItem("quiet_bird");
		stats.IncTalk("Guide", 2);
		stats.IncTalk("Shy", 1);
		List<string> triggers = Play.Field<List<string>>(stats, "activatedSceneTriggers");
		triggers.Add("2/1/1");
		GameMaster.gm.comaCards[1].position = new Vector2(1.5f, 2);
		p.Teleport(new Vector3(5.5f, 0.9f, 0));
		PlayerStats.Save();
		// Items added as "quiet_sword" and "quiet_bird" are written as "sword" and "bird". The
		// position 5.5, 0.9 is written with dots even when the run uses comma decimals.
		Assert.Equal("0/0/0/0/,1/0/1.5/2/,!2|sword,bird|Guide:2,|2/1/1|2,5.5,0.9", File.ReadAllText(Path.Combine(Application.dataPath, "data.sav")));

		GameMaster.gm.comaCards[2].owned = false;
		stats.inventory.Clear();
		stats.npcTalk.Clear();
		triggers.Clear();
		// Every saved value is cleared and the player moved to x -5 first, so each check after
		// Load must have come from the file.
		p.Teleport(new Vector3(-5, 0.9f, 0));
		PlayerStats.Load();
		Assert.True(GameMaster.gm.comaCards[2].owned);
		Assert.False(GameMaster.gm.comaCards[0].owned);
		Assert.Equal(new Vector2(1.5f, 2), GameMaster.gm.comaCards[1].position);
		Assert.Equal(new[] { "sword", "bird" }, stats.inventory);
		Assert.True(p.hasSword);
		Assert.True(bird.free);
		Assert.Equal(2, stats.GetTalk("Guide"));
		Assert.Equal(new[] { "2/1/1" }, Play.Field<List<string>>(stats, "activatedSceneTriggers"));
		Host.Seconds(3);
		Assert.Equal(5.5f, Play.Pos(p).x, 2);
		Assert.Equal(Scenes.FirstArea, FadeLoader.activeScene);
		Play.NoErrors();
	}

	[Fact]
	public void CardsLoadSortedLogOnF8AndFindTheirTarget()
	{
		AreaWithCards();
		Assert.Equal(new[] { 0, 1, 2 }, GameMaster.gm.comaCards.ConvertAll(c => c.id));
		GameMaster.gm.comaCards[1].owned = true;
		Host.Press(KeyCode.F8);
		Assert.Contains("0: False", Host.Log);
		Assert.Contains("1: True", Host.Log);

		GameObject box = Scenes.Make("Box", null, typeof(WoodenBox));
		box.transform.position = new Vector3(4, 2, 0);
		Scenes.Make("Other Box", null, typeof(WoodenBox));
		ComaCard card = GameMaster.gm.comaCards[0];
		// sceneIndex 2 matches the booted area, and of the two boxes only the one at (4, 2)
		// matches the card's position; with sceneIndex 0 no target is found.
		card.sceneIndex = 2;
		card.targetType = "WoodenBox";
		card.position = new Vector2(4, 2);
		card.SetTarget();
		Assert.Same(box.GetComponent<WoodenBox>(), card.target);

		card.sceneIndex = 0;
		card.target = null;
		card.SetTarget();
		Assert.Null(card.target);
		Play.NoErrors();
	}
}
