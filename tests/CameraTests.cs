/*
 * Checks CameraMovement against ScreenBox areas. Entering a box makes it the camera's active box,
 * turns its layers on and the old box's off, and raises onScreenTransition once. Objects deeper in
 * z then follow the camera by parallax. Other tests cover a player-offset box with its scaled
 * procedural foreground, the global parallax used by a box without layers, a RollableFatty keeping
 * another box's colliders on, and ScreenChangeAction moving the player at once or through a fade.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class CameraTests
{
	[Fact]
	public void TheCameraTakesTheEnteredBoxAndItsParallaxLayers()
	{
		NewPlayer p = Play.Area();
		CameraMovement cam = CameraMovement.c;
		ScreenBox first = cam.active;
		ScreenBox second = Play.SecondScreen();
		Transform deep = Scenes.Make("Hills", second.gameObject).transform;
		deep.position = new Vector3(40, 3, 15);
		GameObject layer2 = second.transform.GetChild(0).gameObject;
		Assert.False(layer2.activeSelf);
		int changes = 0;
		CameraMovement.onScreenTransition += () => changes++;

		p.Teleport(new Vector3(30, 0.9f, 0));
		Host.Frames(3);
		Assert.Same(second, cam.active);
		Assert.Equal(1, changes);
		Assert.True(layer2.activeSelf);
		Assert.False(first.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal(33.06f, cam.transform.position.x, 1);
		Assert.Equal(1.69f, cam.transform.position.y, 1);

		Host.Hold(KeyCode.RightArrow);
		Host.Frames(30);
		float camX = cam.transform.position.x, hillX = deep.position.x;
		Host.Frames(60);
		Assert.True(cam.transform.position.x > camX + 0.01f);
		// The hills at z=15 move half as far as the camera: a 2-unit camera move shifts them by 1.
		Assert.Equal((cam.transform.position.x - camX) / 2, deep.position.x - hillX, 3);
		Play.NoErrors();
	}

	[Fact]
	public void AnOffsetBoxFollowsThePlayerAndForegroundIsWrappedAndScaled()
	{
		NewPlayer p = Play.Area();
		GameObject bush = null;
		Play.SecondScreen(box =>
		{
			box.playerOffset = new Vector2(0, 2);
			bush = Scenes.Make("Bush", box.gameObject);
			bush.transform.position = new Vector3(40, 0, -6);
		});
		Transform container = bush.transform.parent;
		Assert.Equal("ProceduralForegroundContainer", container.name);
		// Expected scale is 1 + 0.2 × (40 − 160/9) / 40 × 1.1. That is 40 − 17.78 = 22.22, divided
		// by 40 gives 0.556, times 0.2 × 1.1 gives 0.122, so about 1.122.
		Assert.Equal(1 + 0.2f * (40 - 160f / 9) / 40 * 1.1f, container.localScale.x, 3);

		p.Teleport(new Vector3(30, 0.9f, 0));
		Host.Frames(3);
		Assert.Equal(30, CameraMovement.c.transform.position.x, 1);
		// With playerOffset (0, 2), the camera follows the player at x 30 and y 0.9 + 2 = 2.9.
		Assert.Equal(2.9f, CameraMovement.c.transform.position.y, 1);
		Assert.True(container.gameObject.activeSelf);
	}

	[Fact]
	public void ABoxWithoutLayersUsesTheGlobalParallaxFromItsOrigins()
	{
		Play.Fresh();
		Scenes.Extra = (name, root) =>
		{
			Scenes.Make("Sky", Scenes.Make("Global Parallax", root)).transform.position = new Vector3(1, 2, 15);
			ScreenBox bare = Scenes.Make("Bare Screen", root, typeof(ScreenBox)).GetComponent<ScreenBox>();
			bare.center = new Vector2(40, 3);
			bare.width = 40;
			bare.height = 20;
		};
		Host.Boot(Scenes.FirstArea);
		Host.Seconds(2.2f);
		Transform sky = GameObject.Find("Sky").transform;
		CameraSettings camset = CameraMovement.c.camset;
		// The Sky is added to the camera's layers only when the player enters the bare box. Its
		// origin is stored with z dropped as (1, 2, 0), and it then moves half as far as the
		// camera.
		Assert.DoesNotContain(sky, camset.layers);
		NewPlayer.p.Teleport(new Vector3(30, 0.9f, 0));
		Host.Frames(3);
		Assert.Contains(sky, camset.layers);
		Assert.Equal(new Vector3(1, 2, 0), camset.layerOrigins[0]);
		float camX = CameraMovement.c.transform.position.x, skyX = sky.position.x;
		Host.Press(KeyCode.RightArrow, 60);
		Assert.Equal((CameraMovement.c.transform.position.x - camX) / 2, sky.position.x - skyX, 3);
	}

	[Fact]
	public void AFrameActivatorHoldsAnotherBoxsCollidersOn()
	{
		Play.Area();
		GameObject wall = null;
		ScreenBox second = Play.SecondScreen(box => wall = Scenes.Make("Wall", box.gameObject, typeof(BoxCollider2D)));
		Assert.False(wall.activeSelf);
		GameObject fatty = Scenes.Make("Fatty", null);
		fatty.SetActive(false);
		Scenes.Make("Art", fatty);
		RollableFatty roll = fatty.AddComponent<RollableFatty>();
		roll.mask = 1 << LayerMask.NameToLayer("Ground");
		fatty.transform.position = new Vector3(35, 3, 0);
		// The RollableFatty at x=35 lies in the second box and keeps its colliders on while the
		// player stays in the first. Destroying it turns them off again within two frames.
		fatty.SetActive(true);
		Host.Frames(3);
		Assert.True(second.collidersActive);
		Assert.True(wall.activeSelf);
		Object.Destroy(fatty);
		Host.Frames(2);
		Assert.False(second.collidersActive);
		Assert.False(wall.activeSelf);
	}

	[Fact]
	public void ScreenChangeActionsMoveThePlayerAtOnceOrThroughAFade()
	{
		NewPlayer p = Play.Area();
		ScreenChangeAction hole = Play.Prop<ScreenChangeAction>("Hole", new Vector2(5, 1));
		hole.instant = true;
		hole.newPosition = new Vector2(0, 6);
		Scenes.Set(hole, "triggerRange", 1f);
		hole.gameObject.SetActive(true);
		ScreenChangeAction door = Play.Prop<ScreenChangeAction>("Door", new Vector2(-5, 1));
		door.newPositionTarget = Scenes.Make("Exit", null).transform;
		door.newPositionTarget.position = new Vector3(-15, 0.9f, 0);
		Scenes.Set(door, "triggerRange", 1f);
		door.gameObject.SetActive(true);
		Host.Frames(1);

		p.Teleport(new Vector3(5.5f, 0.9f, 0));
		Host.Frames(2);
		// The expected values keep the player's offset from the hole: x is 5.5 − 5 + 0 = 0.5, and
		// y is 0.9 − 1 + 6 = 5.9, inside 5.5–6.
		Assert.Equal(0.5f, Play.Pos(p).x, 2);
		Assert.InRange(Play.Pos(p).y, 5.5f, 6);

		Host.Seconds(1);
		p.Teleport(new Vector3(-5, 0.9f, 0));
		Host.Frames(2);
		// Near the door its interact prompt is shown, and Space starts the fade that carries the
		// player to Exit at x=-15. Control and a clear fader are back 1.5 s after arrival.
		Assert.False(Play.Field<Animator>(door, "interact").GetBool("Hidden"));
		Host.Press(KeyCode.Space);
		Assert.True(p.disabled);
		Host.Seconds(0.5f);
		Assert.InRange(FadeLoader.fl.fader.color.a, 0.4f, 0.6f);
		Host.Seconds(0.6f);
		Assert.Equal(-15, Play.Pos(p).x, 1);
		Host.Seconds(1.5f);
		Assert.False(p.disabled);
		Assert.Equal(0, FadeLoader.fl.fader.color.a);
		Play.NoErrors();
	}
}
