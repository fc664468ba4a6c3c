/*
 * Builds small prop components on bare objects, setting their private fields through Scenes.Set
 * while each object is inactive and only then activating it. It then checks what each has done
 * after a couple of frames.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class PropTests
{
	[Fact]
	public void SmallPropsDoWhatTheySay()
	{
		Play.Area();
		GameObject fan = Scenes.Make("Fan", null);
		fan.SetActive(false);
		RotateSprite rotate = fan.AddComponent<RotateSprite>();
		rotate.speed = 90;
		rotate.tickInterval = 0.5f;
		Scenes.Set(rotate, "tickSound", Play.Clip("tick"));
		fan.SetActive(true);
		GameObject flower = Scenes.Make("Flower", null, typeof(Animator), typeof(RandomAnimatorSpeed));
		GameObject sign = Scenes.Make("Sign", null, typeof(SpriteRenderer));
		sign.SetActive(false);
		ChangeSortingLayer sorting = sign.AddComponent<ChangeSortingLayer>();
		Scenes.Set(sorting, "sortingLayer", "Foreground");
		Scenes.Set(sorting, "sortingOrder", 4);
		sign.SetActive(true);
		GameObject door = Scenes.Make("Door", null, typeof(Animator));
		door.SetActive(false);
		SetAnimBool open = door.AddComponent<SetAnimBool>();
		Scenes.Set(open, "whichBool", "Open");
		Scenes.Set(open, "trueOrFalse", true);
		door.SetActive(true);
		GameObject marker = Scenes.Make("Editor Marker", null, typeof(DestroyOnPlay), typeof(JumpTrigger));

		Assert.True(door.GetComponent<Animator>().GetBool("Open"));
		Assert.Equal("True", Host.Log.Last());
		Host.Frames(2);
		// Unity overloads == so that it is true for a destroyed object, so this shows the marker
		// was removed.
		Assert.True(marker == null);
		Assert.InRange(flower.GetComponent<Animator>().speed, 0.3f, 1.5f);
		Assert.Equal("Foreground", sign.GetComponent<SpriteRenderer>().sortingLayerName);
		Assert.Equal(4, sign.GetComponent<SpriteRenderer>().sortingOrder);

		// With a 0.5 second tick interval the fan is still at 0.45 s and has turned by 0.55 s. The
		// angle reads 358.5 because eulerAngles reports -1.5 degrees within 0 to 360.
		Assert.Equal(0, fan.transform.eulerAngles.z);
		Host.Seconds(0.45f);
		Assert.Equal(0, fan.transform.eulerAngles.z);
		Host.Seconds(0.1f);
		Assert.Equal(360 - 1.5f, fan.transform.eulerAngles.z, 2);
		Assert.Single(Play.Sources("tick"));
		Play.NoErrors();
	}
}
