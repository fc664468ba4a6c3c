/*
 * Exercises the player's inventory and the scene objects that react to items: a bird, a phone, an
 * insulin graphic, two animation-trigger targets and the Fatty prop. Items are added straight
 * through PlayerStats. Counting log lines that start with You got the shows which additions
 * announced themselves.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ItemTests
{
	/// <summary>
	/// Builds a caged bird under the layer, with a dialogue trigger reading the Guide script, two
	/// wing frames and an animSpeed of 0.2.
	/// </summary>
	public static Bird MakeBird(Vector3 at)
	{
		GameObject bird = Scenes.Make("Bird", GameObject.Find("Layer"), typeof(SpriteRenderer), typeof(DialogueTrigger), typeof(Bird));
		bird.transform.position = at;
		bird.GetComponent<DialogueParser>().filePath = "Guide";
		Scenes.Set(bird.GetComponent<Bird>(), "frames", new[] { new Sprite("wings up", 1, 1), new Sprite("wings down", 1, 1) });
		Scenes.Set(bird.GetComponent<Bird>(), "animSpeed", 0.2f);
		return bird.GetComponent<Bird>();
	}

	static Animator Triggered(string name)
	{
		// An animated object under the first area's root with an AnimationTrigger; the tests read
		// its Active flag.
		GameObject g = Scenes.Make(name, GameObject.Find(Scenes.FirstArea), typeof(Animator), typeof(AnimationTrigger));
		return g.GetComponent<Animator>();
	}

	static int Reactions() { return Host.Log.Count(l => l.StartsWith("You got the")); }

	[Fact]
	public void ItemsAddOnceAndSetOffTheirReactions()
	{
		Play.Area();
		PlayerStats stats = PlayerStats.Instance;
		Bird bird = MakeBird(new Vector3(6, 2, 0));
		GameObject phone = Scenes.Make("Phone", Scenes.Make("Frame2", null), typeof(Animator));
		GameObject insulin = Scenes.Make("Insulin", GameObject.Find("Layer"), typeof(Insulin));
		insulin.GetComponent<DialogueParser>().filePath = "Guide";
		Insulin i = insulin.GetComponent<Insulin>();
		i.birdFlutter = Play.Clip("flutter");
		i.itemGet = Play.Clip("item get");
		Scenes.Make("Sprite", Scenes.Make("Insulin Graphic", null, typeof(Spine.Unity.BoneFollower)), typeof(SpriteRenderer));
		Animator fatty = Triggered("Fatty Fat Cakes"), room = Triggered("Secret Room 1");
		Host.Frames(1);
		// After its first frame the insulin object is inactive.
		Assert.False(insulin.activeSelf);

		// quiet_foundSimeon stores foundSimeon without a log line. Adding foundSimeon again leaves
		// a single entry and still logs nothing.
		stats.AddItem("quiet_foundSimeon");
		stats.AddItem("foundSimeon");
		Assert.Equal(new[] { "foundSimeon" }, stats.inventory);
		Assert.Equal(0, Reactions());

		// bird frees the bird. answeredPhone sets the phone's animator to the Telephone state and
		// turns the animator off.
		stats.AddItem("bird");
		Assert.True(bird.free);
		stats.AddItem("answeredPhone");
		Assert.Equal("Telephone", phone.GetComponent<Animator>().state);
		Assert.False(phone.GetComponent<Animator>().enabled);

		insulin.SetActive(true);
		// insulin moves the graphic under the bird and starts two pooled sounds. A frame later the
		// insulin object is still active.
		stats.AddItem("insulin");
		Assert.Equal(bird.transform, GameObject.Find("Insulin Graphic").transform.parent);
		Assert.Equal(2, AudioPool.ap.GetComponentsInChildren<AudioSource>().Count(s => s.isPlaying));
		Host.Frames(1);
		Assert.True(insulin.activeSelf);

		// popped removes the graphic, and the two trigger targets get Active. That makes five
		// logged lines: bird, answeredPhone, insulin, popped and OpenSwordDoor.
		stats.AddItem("popped");
		stats.AddItem("OpenSwordDoor");
		Host.Frames(2);
		Assert.Null(GameObject.Find("Insulin Graphic"));
		Assert.True(fatty.GetBool("Active"));
		Assert.True(room.GetBool("Active"));
		Assert.Equal(5, Reactions());

		// Removing bird clears it, and one frame later the insulin object is off again.
		stats.RemoveItem("bird");
		Assert.False(stats.GetItem("bird"));
		Host.Frames(1);
		Assert.False(insulin.activeSelf);
		Play.NoErrors();
	}

	[Fact]
	public void TheBirdFluttersInItsCageThenFollowsThePlayerAcrossLoads()
	{
		NewPlayer p = Play.Area();
		Bird bird = MakeBird(new Vector3(6, 2, 0));
		SpriteRenderer look = bird.GetComponent<SpriteRenderer>();
		Host.Frames(1);
		float low = 9, high = -9;
		var frames = new System.Collections.Generic.HashSet<string>();
		// Over 130 frames the caged bird stays at x 6, bobs between 0.05 and 0.17 above and below
		// y 2, and shows both wing frames.
		for (int i = 0; i < 130; i++)
		{
			Host.Frames(1);
			low = Mathf.Min(low, Play.Pos(bird).y);
			high = Mathf.Max(high, Play.Pos(bird).y);
			frames.Add(look.sprite.name);
		}
		Assert.Equal(6, Play.Pos(bird).x);
		Assert.InRange(low, 2 - 0.17f, 1.95f);
		Assert.InRange(high, 2.05f, 2 + 0.17f);
		Assert.Equal(2, frames.Count);

		// Once freed it leaves its parent and trails the player within 1.5. It sits on the left
		// after the player has been moving right, and on the right after a turn left.
		PlayerStats.Instance.AddItem("bird");
		Assert.Null(bird.transform.parent);
		Host.Seconds(8);
		Assert.InRange(Play.Pos(bird).x - Play.Pos(p).x, -1.5f, 0);
		Host.Press(KeyCode.LeftArrow, 2);
		Host.Seconds(8);
		Assert.InRange(Play.Pos(bird).x - Play.Pos(p).x, 0, 1.5f);

		// The freed bird survives loading the menu, and a second bird built there is destroyed
		// within two frames.
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Menu);
		Host.Frames(1);
		Assert.Equal(Scenes.Menu, Play.Scene());
		Assert.True(bird);
		Bird second = MakeBird(Vector3.zero);
		Host.Frames(2);
		Assert.False(second);
		Assert.Same(bird, Bird.b);

		GameObject insulin = Scenes.Make("Insulin Graphic", null, typeof(Spine.Unity.BoneFollower));
		Scenes.Make("Sprite", insulin, typeof(SpriteRenderer));
		// SetHook(true) with an insulin graphic present changes that graphic's local rotation over
		// a second.
		bird.SetHook(true);
		Quaternion before = insulin.transform.localRotation;
		Host.Seconds(1);
		Assert.NotEqual(before.z, insulin.transform.localRotation.z);
	}

	[Fact]
	public void FattyShrinksWithAPopToItsSpot()
	{
		Play.Area();
		GameObject fatty = Scenes.Make("Fatty", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Fatty));
		Scenes.Set(fatty.GetComponent<Fatty>(), "popSound", Play.Clip("pop"));
		// Shrink turns the collider off at once and plays one pooled sound. After 0.6 seconds the
		// prop sits at a fixed local spot at 0.05 scale on the Foreground sorting layer.
		fatty.GetComponent<Fatty>().Shrink();
		Assert.False(fatty.GetComponent<BoxCollider2D>().enabled);
		Assert.Single(AudioPool.ap.GetComponentsInChildren<AudioSource>());
		Host.Seconds(0.6f);
		Assert.Equal(new Vector3(5.332f, -9.865f, 0), fatty.transform.localPosition);
		Assert.Equal(Vector3.one * 0.05f, fatty.transform.localScale);
		Assert.Equal("Foreground", fatty.GetComponent<SpriteRenderer>().sortingLayerName);
	}
}
