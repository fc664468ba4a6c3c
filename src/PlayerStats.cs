/*
 * Holds the player's progress: items, NPC talk states and the scene triggers already fired. Save
 * writes these, plus the coma cards and the spawn point, as one line in data.sav under
 * Application.dataPath. The line has five sections joined by '|': cards, inventory, NPC talks,
 * triggers, then scene index and player x,y, each section being a comma list. Load splits the
 * first line by '|' and passes each non-empty section to its parser, ending with a hard scene
 * load. Adding an item can also play a scene effect chosen by the item's name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using System;
using System.Globalization;

public class PlayerStats : MonoBehaviour {
    private static PlayerStats instance;

    /// <summary>
    /// Looked up with FindObjectOfType the first time it is read, and again if the cached object is
    /// destroyed. It stays null when no PlayerStats exists, which callers test for.
    /// </summary>
    public static PlayerStats Instance {
        get {
            if (!instance) {
                instance = FindObjectOfType<PlayerStats>();
            }

            return instance;
        }
    }

    //This script contains all data relevant to character design. This is the "save-slot" essentially

    public List<string> inventory = new List<string>();
    /// <summary>
    /// Talk state for each NPC name: 0 by default, raised by IncTalk, and set to -1 by EndTalk.
    /// </summary>
    public Dictionary<string, int> npcTalk = new Dictionary<string, int>();

    internal List<string> activatedSceneTriggers = new List<string>();     //Triggered things that leave an
                                                           //impression on the world

    public static bool inDialogue = false;

    //The player keeps track of different NPC's and their status
    public int GetTalk(string name) {
        // Reading an unknown NPC adds it at 0, so GetTalk also grows the dictionary.
        if (!npcTalk.ContainsKey(name)) {
            npcTalk.Add(name, 0);
        }
        return npcTalk[name];
    }

    public void IncTalk(string name, int i) {
        if (!npcTalk.ContainsKey(name)) {
            npcTalk.Add(name, 0);
        }
        npcTalk[name] += i;
    }

    public void EndTalk(string name) {
        if (!npcTalk.ContainsKey(name)) {
            // -1 marks a finished conversation, whether or not the NPC was known before.
            npcTalk.Add(name, -1);
        }
        else {
            npcTalk[name] = -1;
        }
    }

    public void AddItem(string item) {
        bool quiet = false;

        // A "quiet" prefix adds the item without its effect. Substring(6) drops the five-letter
        // prefix plus one more character, so "quietXbird" stores "bird".
        if (item.StartsWith("quiet")) {
            quiet = true;
            item = item.Substring(6);
        }
        // Duplicates are ignored, so an item's effect plays only the first time the item is added.
        if (inventory.Contains(item)) return;

        inventory.Add(item);

        if (!quiet) AddAnim(item);
    }

    public void RemoveItem(string item) {
        if (inventory.Contains(item)) {
            inventory.Remove(item);
            RemoveAnim(item);
        }
        else return;
    }

    public bool GetItem(string item) { return inventory.Contains(item); }

    void AddAnim(string item) {
        // Items with a scene effect find their objects by name; all other items only log.
        switch (item) {
            case "bird":
                Bird.b.FreeBird();
                break;
            case "answeredPhone":
                Animator phone = GameObject.Find("Frame2").transform.Find("Phone").GetComponent<Animator>();
                phone.Play("Telephone", 0, 0);
                phone.enabled = false;
                break;
            case "insulin":
                Bird.b.SetHook(true);
                // The flutter and item-get clips come from the Insulin object in the scene.
                Insulin i = GameObject.Find("Insulin").GetComponent<Insulin>();
                AudioPool.PlayOneShot(i.birdFlutter, 1, 1, false, 0, true);
                AudioPool.PlayOneShot(i.itemGet, 1, 1, false, 0, true);
                break;
            case "popped":
                Bird.b.SetHook(false);
                GameObject.Find("Fatty Fat Cakes").GetComponent<AnimationTrigger>().TriggerAnimation();
                break;
            case "OpenSwordDoor":
                GameObject.Find("Secret Room 1").GetComponent<AnimationTrigger>().TriggerAnimation();
                break;
            default:
                break;
        }

        Debug.Log("You got the <" + item + "> !");
    }

    void RemoveAnim(string item) {
        switch (item) {

            default:
                break;
        }
    }

    //Triggered triggers

    static public void AddTrigger(Trigger t) {
        if (!Instance) return;
        // Triggers are keyed by their scene's build index and position, "3/12.5/-4", so two triggers at
        // the same spot in one scene share a key.
        string index = t.gameObject.scene.buildIndex + "/" + t.transform.position.x.ToString(CultureInfo.InvariantCulture) + "/" + t.transform.position.y.ToString(CultureInfo.InvariantCulture);

        // The first call records the key. A later call with the same key switches off the object
        // of a non-visual trigger instead.
        if (!Instance.activatedSceneTriggers.Contains(index)) Instance.activatedSceneTriggers.Add(index);
        else if (!t.isVisual) t.gameObject.SetActive(false);
    }

    static public bool FindTrigger(Trigger t) {
        if (!Instance) return false;
        if (Instance.activatedSceneTriggers.Count < 1) return false;
        string index = t.gameObject.scene.buildIndex + "/" + t.transform.position.x.ToString(CultureInfo.InvariantCulture) + "/" + t.transform.position.y.ToString(CultureInfo.InvariantCulture);
        return Instance.activatedSceneTriggers.Contains(index);
    }

    //String to file functions

    public static void Save() {

        // Invariant culture keeps a decimal comma out of the numbers, which would otherwise break
        // the comma split on load.
        string saveData = string.Join(",", new string[]{ SceneManager.GetSceneByName(FadeLoader.activeScene).buildIndex.ToString(),
            NewPlayer.p.transform.position.x.ToString(CultureInfo.InvariantCulture),
            NewPlayer.p.transform.position.y.ToString(CultureInfo.InvariantCulture) //"Active Scene/Spawn X/Spawn Y"
        });

        // The section order must match the indices Load reads: cards, inventory, talks, triggers,
        // spawn.
        string writeString = CardsToString() + '|';
        writeString += InventoryToString() + '|';
        writeString += NpcTalkToString() + '|';
        writeString += SceneTriggersToString() + '|';
        writeString += saveData;
        Debug.Log("Save: " + writeString);

        // The file is overwritten, not appended to. Everything is on one line, which Load reads
        // with ReadLine.
        StreamWriter writer = new StreamWriter(Application.dataPath + "/data.sav", false);
        writer.Write(writeString);
        writer.Close();
    }

    static string InventoryToString() {
        string returnString = string.Empty;

        for (int i = 0; i < Instance.inventory.Count; i++) {
            returnString += Instance.inventory[i];
            if (i < Instance.inventory.Count - 1) {
                returnString += ",";
            }
        }

        return returnString;
    }

    static string NpcTalkToString() {
        string returnString = string.Empty;

        List<string> keys = new List<string>(Instance.npcTalk.Keys);

        for (int i = 0; i < keys.Count; i++) {
            // Values of 0 and 1 are skipped, so only states such as -1 or 3 are written. After a
            // load, skipped names are absent and GetTalk starts them at 0.
            if (Instance.npcTalk[keys[i]] == 1 || Instance.npcTalk[keys[i]] == 0) continue;
            returnString += keys[i] + ":" + Instance.npcTalk[keys[i]];
            if (i < keys.Count - 1) {
                returnString += ",";
            }
        }

        return returnString;
    }

    static string SceneTriggersToString() {
        string returnString = string.Empty;

        for (int i = 0; i < Instance.activatedSceneTriggers.Count; i++) {
            returnString += Instance.activatedSceneTriggers[i];
            if (i < Instance.activatedSceneTriggers.Count - 1) {
                returnString += ",";
            }
        }

        return returnString;
    }

    static string CardsToString() {
        string returnString = string.Empty;

        List<string> holding = new List<string>();

        // Each card is written as "!id" when owned, or as id/scene/x/y followed by the target type
        // when not, such as "!4" or "4/2/1.5/-3/" plus the type.
        foreach (ComaCard i in GameMaster.gm.comaCards) {
            if (!i.owned) {
                holding.Add(i.id.ToString() + "/" + i.sceneIndex.ToString() + "/" + i.position.x.ToString(CultureInfo.InvariantCulture) + "/" + i.position.y.ToString(CultureInfo.InvariantCulture) + "/" + i.targetType);
            }
            else {
                holding.Add("!" + i.id.ToString());
            }
        }

        for (int i = 0; i < holding.Count; i++) {
            returnString += holding[i];
            if (i < holding.Count - 1) {
                returnString += ",";
            }
        }

        return returnString;
    }

    public static void Load() {
        string holdingStr = string.Empty;
        StreamReader reader = new StreamReader(Application.dataPath + "/data.sav");
        holdingStr = reader.ReadLine();
        reader.Close();
        // Expects the five sections Save writes, in that order; empty sections are skipped.
        string[] holdingPlace = holdingStr.Split('|');
        if (holdingPlace[0].Length > 0) StringToCardData(holdingPlace[0]);
        if (holdingPlace[1].Length > 0) StringToInventory(holdingPlace[1]);
        if (holdingPlace[2].Length > 0) StringToNpcTalk(holdingPlace[2]);
        if (holdingPlace[3].Length > 0) StringToTriggers(holdingPlace[3]);
        if (holdingPlace[4].Length > 0) LoadSceneFromFile(holdingPlace[4]);
    }

    static void StringToInventory(string input) {
        // Replaces the whole inventory without going through AddAnim, so only the sword and bird
        // states are restored here.
        Instance.inventory = new List<string>(input.Split(','));           //split the string by commas into a list
        if (Instance.inventory.Contains("sword")) NewPlayer.p.hasSword = true;
        if (Instance.inventory.Contains("bird")) LoadBird();
    }

    static void StringToNpcTalk(string input) {
        string[] strings = input.Split(',');
        Instance.npcTalk = new Dictionary<string, int>();

        for (int j = 0; j < strings.Length; j++) {

            string[] foundTalks = strings[j].Split(':');

            // Entries that are not exactly "name:value" are skipped.
            if (foundTalks.Length != 2) {
                continue;
            }

            int talkVar = 1;
            // A count that cannot be parsed falls back to 1.
            talkVar = Int32.TryParse(foundTalks[1], out talkVar) ? talkVar : 1;

            Instance.npcTalk.Add(foundTalks[0], talkVar);
        }
    }

    static void StringToTriggers(string input) {
        Instance.activatedSceneTriggers = new List<string>(input.Split(','));
    }

    static void LoadSceneFromFile(string input) {
        string[] strings = input.Split(',');

        int i = 0;                                              //Parse the numbers from the list
        i = Int32.TryParse(strings[0], out i) ? i : 0;          //Returns the default for "i", 0, if there is an issue parsing
        float x = 0;                                                // Ex: "int.Parse(strings[0])" WILL crash the game if you messed with
        x = float.TryParse(strings[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) ? x : 0;            //  the file. You need to use something more robust:
        float y = 0;                                                //  Source: https://msdn.microsoft.com/en-us/library/system.int32.tryparse(v=vs.110).aspx
        y = float.TryParse(strings[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y) ? y : 0;

        FadeLoader.HardLoad(SceneManager.GetSceneByBuildIndex(i).name, new Vector2(x,y), 1, 1);

    }

    static void StringToCardData(string input) {
        string[] strings = input.Split(',');

        for (int j = 0; j < strings.Length; j++) {

            // An owned card is saved as "!7"; the mark is dropped before the id is parsed.
            string[] foundCards = strings[j].Split('/');

            int id = 0;
            // An id that cannot be parsed falls back to card 0.
            id = Int32.TryParse(foundCards[0].TrimStart('!'), out id) ? id : 0;

            // Owned cards only get their flag set. Unowned entries need all five fields, or they
            // are ignored.
            if (strings[j][0] == '!') {
                GameMaster.gm.comaCards[id].owned = true;
            }
            else if (foundCards.Length >= 5) {

                int si = 0;
                si = Int32.TryParse(foundCards[1], out si) ? si : 0;
                float x = 0;
                x = float.TryParse(foundCards[2], NumberStyles.Float, CultureInfo.InvariantCulture, out x) ? x : 0;
                float y = 0;
                y = float.TryParse(foundCards[3], NumberStyles.Float, CultureInfo.InvariantCulture, out y) ? y : 0;

                // The card is written back at the index parsed from its id, so ids must match
                // positions in comaCards.
                GameMaster.gm.comaCards[id].owned = false;
                GameMaster.gm.comaCards[id].sceneIndex = si;
                GameMaster.gm.comaCards[id].targetType = foundCards[4];
                GameMaster.gm.comaCards[id].position = new Vector2(x, y);
            }
        }
    }

    static void LoadBird() {
        Bird.b.FreeBird();
    }
}
