using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs a check in each frame's Update, where the scripts read their input.</summary>
public class Probe : MonoBehaviour
{
	public Action each;
	void Update() { if (each != null) each(); }

	public static Probe Each(Action each)
	{
		Probe p = Scenes.Make("Probe", null, typeof(Probe)).GetComponent<Probe>();
		p.each = each;
		return p;
	}
}

/// <summary>Starts the game afresh for each test, as a new run of the player would.</summary>
public static class Play
{
	/// <summary>Clears the engine and every static of the game's scripts, then registers the build list.</summary>
	public static void Fresh()
	{
		Host.Reset();
		Scenes.Extra = null;
		UnityEngine.Random.InitState(7);
		foreach (Type t in typeof(NewPlayer).Assembly.GetTypes())
		{
			if (t.IsGenericTypeDefinition || t.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer == null) continue;
			// Reruns the static initializers (reflection's Invoke won't call a type initializer).
			var init = new DynamicMethod("init", null, Type.EmptyTypes, t.Module, true);
			ILGenerator il = init.GetILGenerator();
			il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			((Action)init.CreateDelegate(typeof(Action)))();
		}
		Scenes.Register();
	}

	/// <summary>No script threw and nothing logged an error.</summary>
	public static void NoErrors() { Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors.GetRange(0, Math.Min(3, Host.Errors.Count)))); }

	/// <summary>Boots into the menu; it takes no move in its first quarter second.</summary>
	public static void Menu()
	{
		Fresh();
		Host.Boot();
		Host.Seconds(0.3f);
	}

	/// <summary>
	/// Boots straight into the first area, with any extra content, and waits out the intro, which
	/// holds the player and then gives control back until its fade ends.
	/// </summary>
	public static NewPlayer Area(Action<string, GameObject> extra = null)
	{
		Fresh();
		Scenes.Extra = extra;
		Host.Boot(Scenes.FirstArea);
		Host.Seconds(6.2f);
		return NewPlayer.p;
	}

	/// <summary>Runs a test's steps on a system that writes decimals with a comma.</summary>
	public static void WithCommaDecimals(Action steps)
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { steps(); }
		finally { CultureInfo.CurrentCulture = culture; }
	}

	public static Vector3 Pos(Component c) { return c.transform.position; }

	/// <summary>A blank sound of the given length.</summary>
	public static AudioClip Clip(string name, float seconds = 1) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

	/// <summary>The pooled sources playing the clip of that name.</summary>
	public static AudioSource[] Sources(string clip) { return AudioPool.ap.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying && s.clip.name == clip).ToArray(); }

	/// <summary>A pooled source is playing the clip of that name.</summary>
	public static bool Sounding(string clip) { return Sources(clip).Length > 0; }

	/// <summary>Reads a field the scripts keep to themselves.</summary>
	public static T Field<T>(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(target);
		}
		throw new ArgumentException(name);
	}

	public static string Scene() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

	/// <summary>A second ScreenBox right of the first, with its own layer and ground.</summary>
	public static ScreenBox SecondScreen(Action<ScreenBox> setup = null)
	{
		GameObject screen = Scenes.Make("Screen 2", GameObject.Find(Scenes.FirstArea));
		screen.SetActive(false);
		ScreenBox box = screen.AddComponent<ScreenBox>();
		box.center = new Vector2(40, 3);
		box.width = 40;
		box.height = 20;
		GameObject ground = Scenes.Make("Ground 2", Scenes.Make("Layer 2", screen), typeof(BoxCollider2D));
		ground.layer = LayerMask.NameToLayer("Ground");
		ground.transform.position = new Vector3(40, -0.5f, 0);
		ground.GetComponent<BoxCollider2D>().size = new Vector2(40, 1);
		if (setup != null) setup(box);
		screen.SetActive(true);
		Host.Frames(1);
		return box;
	}

	/// <summary>Puts the player at x on the ground and runs some frames.</summary>
	public static void Visit(NewPlayer p, float x, int frames = 2)
	{
		p.Teleport(new Vector3(x, 0.9f, 0));
		Host.Frames(frames);
	}

	/// <summary>A component's GameObject under the first screen's layer, where level props stand.</summary>
	public static T Prop<T>(string name, Vector2 at, params Type[] more) where T : Component
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		g.transform.SetParent(GameObject.Find("Layer").transform, false);
		g.transform.position = at;
		foreach (Type t in more) g.AddComponent(t);
		return g.AddComponent<T>();
	}

	/// <summary>A box collider on a layer, as level geometry.</summary>
	public static GameObject Box(string name, Vector2 position, Vector2 size, string layer)
	{
		GameObject g = Scenes.Make(name, null, typeof(BoxCollider2D));
		g.layer = LayerMask.NameToLayer(layer);
		g.transform.position = position;
		g.GetComponent<BoxCollider2D>().size = size;
		return g;
	}
}
