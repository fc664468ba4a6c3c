/*
 * Drives the main menu and the loader. It covers starting the game through the loading scene,
 * moving the selection with arrow keys and confirming each entry, and wrapping only when looping
 * is on. It also covers the small helpers for button focus and title removal. The menu's four
 * entries are start, a crowdfunding link, a store link and quit, at indices 0 to 3.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartLoadsTheFirstAreaThroughTheLoaderAndFadesIn()
	{
		Play.Fresh();
		Host.Boot();
		Host.Frames(1);
		Assert.Equal(Scenes.Menu, Play.Scene());

		// Confirm on Start opens the loader scene first. Its bar grows from one frame to the next
		// before the first area becomes active.
		Host.Press(KeyCode.Space);
		Assert.Equal(Scenes.Loader, Play.Scene());
		Transform bar = GameObject.Find("Bar").transform;
		Host.Frames(1);
		float emptier = bar.localScale.x;
		Host.Frames(1);
		Assert.True(bar.localScale.x > emptier);

		Assert.Equal(Scenes.FirstArea, Play.Scene());
		Image fader = FadeLoader.fl.fader;
		// The area fades in over about three seconds, half done at 1.5. The player's bloom field
		// is still null mid-fade and holds the camera's bloom once the fade ends.
		Host.Seconds(1.5f);
		Assert.InRange(fader.color.a, 0.4f, 0.6f);
		Assert.Null(Play.Field<object>(NewPlayer.p, "bloom"));
		Host.Seconds(1.6f);
		Assert.Equal(0, fader.color.a);
		Assert.Same(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>(), Play.Field<object>(NewPlayer.p, "bloom"));

		float x = Play.Pos(NewPlayer.p).x;
		// Thirty frames of right arrow move the player more than 1, showing control has returned.
		Host.Press(KeyCode.RightArrow, 30);
		Assert.True(Play.Pos(NewPlayer.p).x > x + 1);
		Play.NoErrors();
	}

	[Fact]
	public void MenuMovesTheSelectionAndConfirmRunsTheButton()
	{
		Play.Menu();
		MenuHandler menu = Object.FindObjectOfType<MenuHandler>();
		Animator start = GameObject.Find("Start").GetComponent<Animator>(), link = GameObject.Find("Kickstarter").GetComponent<Animator>();
		Assert.True(start.GetBool("Selected"));

		Host.Press(KeyCode.DownArrow);
		Assert.Equal(1, menu.index);
		Assert.True(link.GetBool("Selected"));
		Assert.False(start.GetBool("Selected"));
		Host.Frames(1);
		Host.Press(KeyCode.Space);
		// Index 1 opens the crowdfunding link, index 2 opens the store link, and index 3 quits.
		Assert.StartsWith("https://crowdfunding.example/", Host.OpenedUrls.Single());

		Host.Press(KeyCode.DownArrow);
		Host.Frames(1);
		Host.Press(KeyCode.Space);
		Assert.StartsWith("https://store.example/", Host.OpenedUrls[1]);
		Host.Press(KeyCode.DownArrow);
		Host.Frames(1);
		Host.Press(KeyCode.Space);
		Assert.True(Host.Quit);
		Play.NoErrors();
	}

	[Fact]
	public void SelectionWrapsOnlyWhenTheMenuLoops()
	{
		Play.Menu();
		MenuHandler menu = Object.FindObjectOfType<MenuHandler>();
		// Without looping, up at 0 stays at 0, and 60 frames of down stop at the last entry, 3.
		Host.Press(KeyCode.UpArrow);
		Assert.Equal(0, menu.index);
		Host.Press(KeyCode.DownArrow, 60);
		Assert.Equal(3, menu.index);

		// With loopMenu on, down from 3 wraps to 0 and up from 0 wraps back to 3.
		Scenes.Set(menu, "loopMenu", true);
		Host.Frames(1);
		Host.Press(KeyCode.DownArrow);
		Assert.Equal(0, menu.index);
		Host.Frames(1);
		Host.Press(KeyCode.UpArrow);
		Assert.Equal(3, menu.index);
	}

	[Fact]
	public void QuitNeedsSetToQuit()
	{
		Play.Menu();
		MainMenuFunctions functions = Object.FindObjectOfType<MainMenuFunctions>();
		// At index 3, TriggerFunction quits only after SetToQuit has been called.
		Object.FindObjectOfType<MenuHandler>().index = 3;
		functions.TriggerFunction();
		Assert.False(Host.Quit);
		functions.SetToQuit();
		functions.TriggerFunction();
		Assert.True(Host.Quit);
	}

	[Fact]
	public void UIButtonsFollowFocusAndDestroyTitleRemovesItsGrandparent()
	{
		Play.Menu();
		GameObject first = UIButton("First"), second = UIButton("Second");
		// Select events on two buttons move the Selected flag to the newest one and clear it on
		// the first.
		Host.AnimationEvent(first, "Select");
		Assert.True(first.GetComponent<Animator>().GetBool("Selected"));
		Host.AnimationEvent(second, "Select");
		Assert.False(first.GetComponent<Animator>().GetBool("Selected"));
		Assert.True(second.GetComponent<Animator>().GetBool("Selected"));

		GameObject title = Scenes.Make("Title", null);
		GameObject marker = Scenes.Make("Marker", Scenes.Make("Logo", title), typeof(DestroyTitle));
		// The Destroy event on the marker removes Title, two levels above it, after one frame.
		Host.AnimationEvent(marker, "Destroy");
		Host.Frames(1);
		Assert.True(title == null);
		Play.NoErrors();
	}

	/// <summary>
	/// Builds a UI button with text, an animator and both helper components, linking SelectButton
	/// to its own Button.
	/// </summary>
	static GameObject UIButton(string name)
	{
		GameObject b = Scenes.Make(name, null, typeof(Text), typeof(Animator), typeof(UnityEngine.UI.Button), typeof(UIButton), typeof(SelectButton));
		b.GetComponent<SelectButton>().button = b.GetComponent<UnityEngine.UI.Button>();
		return b;
	}
}
