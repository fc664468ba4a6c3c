/*
 * Times the opening fade, a sign's timed fade and the demo's end screen by stepping seconds. Each
 * check reads alpha values, the player's disabled flag, playing clips and scene names. Ranges
 * around 0.5 sample a fade near its midpoint, so the checks pin down how long each stage lasts.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class IntroTests
{
	[Fact]
	public void IntroHoldsTheDarkThenFadesInAndTheTitleLeavesOnFirstMove()
	{
		Play.Fresh();
		Host.Boot(Scenes.FirstArea);
		Host.Frames(1);
		SpriteRenderer fader = Camera.main.transform.Find("Fader").GetComponent<SpriteRenderer>();
		SpriteRenderer title = GameObject.Find("Title").GetComponent<SpriteRenderer>();
		// Booting straight into the area starts fully dark, with the player held and the intro
		// clip playing.
		Assert.Equal(1, fader.color.a);
		Assert.True(NewPlayer.p.disabled);
		Assert.True(Play.Sounding("intro"));

		// The dark holds past 1.9 seconds. By 4 seconds the player moves and the fade is about
		// half done, and by 6.1 seconds it is clear while the title is still fully shown.
		Host.Seconds(1.9f);
		Assert.True(NewPlayer.p.disabled);
		Assert.Equal(1, fader.color.a);
		Host.Seconds(2.1f);
		Assert.False(NewPlayer.p.disabled);
		Assert.InRange(fader.color.a, 0.45f, 0.55f);
		Host.Seconds(2.1f);
		Assert.Equal(0, fader.color.a);
		Assert.Equal(1, title.color.a);

		// The first move plays the title-out clip and fades the title and its text to 0 over about
		// two seconds, reaching half at one.
		Host.Press(KeyCode.RightArrow);
		Assert.True(Play.Sounding("title out"));
		Host.Seconds(1);
		Assert.InRange(title.color.a, 0.45f, 0.55f);
		Host.Seconds(1.1f);
		Assert.Equal(0, title.color.a);
		Assert.Equal(0, title.GetComponentInChildren<TextMesh>().color.a);
		Play.NoErrors();
	}

	[Fact]
	public void FadeInOutFadesInAfterItsDelayHoldsThenFadesOut()
	{
		Play.Area();
		// With the component's own settings the sign stays clear until 2.9 seconds. It is half in
		// at 4, nearly full at 8, half out at 9 and almost gone by 11.
		SpriteRenderer sprite = Scenes.Make("Sign", null, typeof(SpriteRenderer), typeof(FadeInOut)).GetComponent<SpriteRenderer>();
		Assert.Equal(0, sprite.color.a);
		Host.Seconds(2.9f);
		Assert.Equal(0, sprite.color.a);
		Host.Seconds(1.1f);
		Assert.InRange(sprite.color.a, 0.45f, 0.55f);
		Host.Seconds(4);
		Assert.InRange(sprite.color.a, 0.98f, 1);
		Host.Seconds(1);
		Assert.InRange(sprite.color.a, 0.45f, 0.55f);
		Host.Seconds(2);
		Assert.InRange(sprite.color.a, 0, 0.02f);
	}

	[Fact]
	public void DemoEnderRemovesThePlayerShowsTheLinkAndRestarts()
	{
		Play.Fresh();
		GameObject[] images = new GameObject[2];
		// Builds the end scene on demand: an ender with one link image, one no-link image and
		// three icon sprites, and hasLink set.
		Host.RegisterScene("DemoEnd", () =>
		{
			GameObject root = Scenes.BuildArea("DemoEnd", false);
			GameObject ender = Scenes.Make("Ender", root, typeof(DemoEnder));
			images[0] = Scenes.Make("Link", ender);
			images[1] = Scenes.Make("No Link", ender);
			DemoEnder d = ender.GetComponent<DemoEnder>();
			Scenes.Set(d, "hasLink", true);
			Scenes.Set(d, "hasLinkImages", new[] { images[0] });
			Scenes.Set(d, "noLinkImages", new[] { images[1] });
			Scenes.Set(d, "icons", new[] { new Sprite("Xbox", 1, 1), new Sprite("PS4", 1, 1), new Sprite("PC", 1, 1) });
		});
		Host.Boot(Scenes.FirstArea);
		// Past the intro, which runs until the player's first move has faded the title.
		Host.Seconds(6.5f);
		Host.Press(KeyCode.RightArrow);
		Host.Seconds(2.5f);
		// A one-minute music loop plays so the later check can see the ender lower its volume.
		AudioPool.PlayLoop(Play.Clip("music", 60), "music", 1, 1, 0, true);
		FadeLoader.HardLoad("DemoEnd", Vector2.zero, 0, 0);
		Host.Seconds(1.5f);
		Assert.Equal("DemoEnd", FadeLoader.activeScene);
		Assert.False(CameraMovement.c.enabled);
		Assert.True(images[0].activeSelf);
		Assert.False(images[1].activeSelf);
		// Under keyboard control the ender shows the PC icon, the link image is on, and no Player
		// object remains.
		Assert.Equal("PC", GameObject.Find("tempIcon").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Null(GameObject.Find("Player"));

		// Confirm opens a single link. Nine seconds later the screen is part faded and the music
		// quieter, and 3.5 seconds after that the menu is loaded.
		Host.Press(KeyCode.Space);
		Assert.Single(Host.OpenedUrls);
		AudioSource music = AudioPool.ap.GetComponentInChildren<AudioSource>();
		Host.Seconds(9);
		Assert.InRange(FadeLoader.fl.fader.color.a, 0.3f, 0.7f);
		Assert.True(music.volume < 0.9f);
		Host.Seconds(3.5f);
		Assert.Equal(Scenes.Menu, Play.Scene());
		Play.NoErrors();
	}
}
