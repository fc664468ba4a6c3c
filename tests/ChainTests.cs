/*
 * Checks Chain and ChainNode with the player catching, swinging on and letting go of a vine, and
 * CreateTether pulling a physics body toward a clicked point until a right click frees it.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class ChainTests
{
	/// <summary>
	/// The vine is built inactive and activated only once every node is set up. Nodes hang one unit
	/// apart below the anchor, and only the lowest is an attach point. With anchor (3, 7) and 3
	/// nodes they sit at y 6, 5 and 4.
	/// </summary>
	static Chain MakeChain(Vector2 anchor, int nodes)
	{
		GameObject g = Scenes.Make("Vine", null);
		g.SetActive(false);
		g.transform.position = anchor;
		Chain chain = g.AddComponent<Chain>();
		g.GetComponent<LineRenderer>().material = new Material(new Texture(16, 90));
		for (int i = 0; i < nodes; i++)
		{
			GameObject n = Scenes.Make("Node " + i, g, typeof(SpriteRenderer));
			n.transform.position = anchor + Vector2.down * (i + 1);
			ChainNode node = n.AddComponent<ChainNode>();
			n.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
			node.attachPoint = i == nodes - 1;
		}
		g.SetActive(true);
		return chain;
	}

	[Fact]
	public void ThePlayerHangsSwingsAndLetsGoOfTheChain()
	{
		NewPlayer p = Play.Area();
		Chain chain = MakeChain(new Vector2(3, 7), 3);
		LineRenderer line = chain.GetComponent<LineRenderer>();
		Host.Frames(2);
		Assert.Equal(3, line.positionCount);
		Assert.Equal(0.5f, line.startWidth);

		// y 4.5 is half a unit above the lowest node at y 4, close enough to catch it.
		p.Teleport(new Vector3(3, 4.5f, 0));
		Host.Frames(3);
		Assert.Equal(chain.transform.GetChild(2), p.tether);
		Assert.True(p.onTether);
		Host.Hold(KeyCode.RightArrow);
		Host.Seconds(1);
		Host.Release(KeyCode.RightArrow);
		Assert.True(Play.Pos(p).x > 3.2f);
		// While swinging, the player stays between 1.5 and 2.1 units from the anchor.
		Assert.InRange(Vector2.Distance(Play.Pos(p), chain.transform.position), 1.5f, 2.1f);
		Assert.Equal(chain.transform.GetChild(2).position, line.GetPosition(2));

		// Z lets go. For 0.3 s the same node can't be caught again even from right under it, but
		// after another 0.3 s it can.
		Host.Press(KeyCode.Z);
		Assert.Null(p.tether);
		Transform node = chain.transform.GetChild(2);
		p.Teleport(node.position + new Vector3(0, -0.5f, 0));
		Host.Seconds(0.3f);
		Assert.Null(p.tether);
		Host.Seconds(0.3f);
		p.Teleport(node.position + new Vector3(0, -0.5f, 0));
		Host.Frames(3);
		Assert.Same(node, p.tether);

		// Grabbing on the way up doesn't carry the player on past the rope's hold.
		Host.Press(KeyCode.Z);
		Host.Seconds(0.6f);
		p.Teleport(node.position + new Vector3(0, -0.5f, 0));
		// The player starts just under the node moving slowly upward. Over 30 frames the highest
		// point must stay below 5.1, so the grab stops the rise.
		p.velocity = new Vector2(0, 0.3f);
		float top = 0;
		for (int i = 0; i < 30; i++)
		{
			Host.Frames(1);
			top = Mathf.Max(top, Play.Pos(p).y);
		}
		Assert.Same(node, p.tether);
		Assert.True(top < 5.1f, "top " + top);
		Play.NoErrors();
	}

	[Fact]
	public void CreateTetherTiesItsBodyToTheClickedPointUntilARightClick()
	{
		Play.Area();
		GameObject body = Scenes.Make("Crate", null);
		body.SetActive(false);
		body.transform.position = new Vector3(0, 7, 0);
		PhysicsBase pb = body.AddComponent<PhysicsBase>();
		pb.mask = 1 << LayerMask.NameToLayer("Ground");
		pb.maxFall = 15;
		body.SetActive(true);
		CreateTether tool = Scenes.Make("Tether Tool", null).AddComponent<CreateTether>();
		tool.pb = pb;
		// A left click at the top centre of a 1920×1080 screen sets the point, which the test
		// expects 5 units above the camera. Button 1 releases the body, which then falls to rest
		// at y 0.5.
		Host.SetMouse(new Vector3(Screen.width / 2f, Screen.height, 0), 0);
		Host.Frames(1);
		Host.SetMouse(Vector3.zero);
		Host.Seconds(2);
		Vector3 point = Camera.main.transform.position + new Vector3(0, 5, 0);
		Assert.InRange(Vector2.Distance(Play.Pos(pb), point), 4.5f, 5.1f);
		Host.SetMouse(Vector3.zero, 1);
		Host.Seconds(2);
		Assert.Equal(0.5f, Play.Pos(pb).y, 1);
	}
}
