// Stand-in for Unity's player loop: the frame order, Awake/OnEnable/Start and the other messages
// found by name, deferred Destroy, coroutines, invokes, Instantiate and scene loading. The public
// StandIn.Host is what Unity's player does for a built game (scene list, frames, keys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; public int lastFrame = -1; }

		internal static List<GameObject> gameObjects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static List<AudioSource> playing = new List<AudioSource>();
		internal static int deferDepth, frame;
		internal static float time, frameDelta = 1f / 60f;
		internal static bool inFixed;
		static float fixedAcc;

		internal static SceneData activeScene, buildingScene;
		internal static SceneData ddolScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
		internal static SceneData assetScene = new SceneData { name = "Assets", buildIndex = -1 };
		internal static List<SceneData> buildList = new List<SceneData>();
		internal static SceneData BuildScene { get { return buildingScene ?? activeScene ?? ddolScene; } }

		static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int args = 0)
		{
			MethodInfo m;
			if (messages.TryGetValue((type, name + args), out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return messages[(type, name + args)] = m;
		}

		internal static void Send(Component c, string message, params object[] args)
		{
			MethodInfo m = FindMethod(c.GetType(), message, args.Length);
			if (m == null) return;
			try
			{
				object r = m.Invoke(c, args);
				if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		internal static void Report(Exception e)
		{
			StandIn.Host.Errors.Add(e.ToString());
			Console.WriteLine("Exception: " + e);
		}

		internal static void Wake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || c.destroyed) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Send(mb, "OnEnable");
		}

		internal static IEnumerable<Transform> Hierarchy(Transform t, bool includeInactive)
		{
			if (t.destroyed || (!includeInactive && !t.gameObject.activeInHierarchy)) yield break;
			yield return t;
			foreach (Transform c in t.children.ToList())
				foreach (Transform d in Hierarchy(c, includeInactive)) yield return d;
		}

		internal static IEnumerable<Component> ComponentsIn(Transform t, bool includeInactive)
		{
			return Hierarchy(t, includeInactive).SelectMany(x => x.gameObject.components).Where(c => !c.destroyed);
		}

		// Messages for a subtree whose activeInHierarchy changed.
		internal static void Propagate(GameObject root, bool nowActive)
		{
			if (deferDepth > 0) return;
			foreach (Transform t in Subtree(root.transform))
				foreach (Component c in t.gameObject.components.ToList())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					if (nowActive)
					{
						if (!mb.awoken) Wake(mb);
						else if (mb.enabled) Send(mb, "OnEnable");
					}
					else
					{
						if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
						foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
					}
				}
		}

		// The part of a subtree whose own activeSelf flags are all on.
		static IEnumerable<Transform> Subtree(Transform t)
		{
			yield return t;
			foreach (Transform c in t.children.ToList())
				if (c.gameObject.activeSelf)
					foreach (Transform d in Subtree(c)) yield return d;
		}

		internal static void ActivateAll(IEnumerable<GameObject> roots)
		{
			foreach (GameObject g in roots.ToList())
				if (!g.destroyed && g.activeInHierarchy) Propagate(g, true);
		}

		internal static RectTransform MakeRect(GameObject go)
		{
			Transform old = go.tf;
			RectTransform r = new RectTransform { go = go, lp = old.lp, lr = old.lr, ls = old.ls, parentTf = old.parentTf, children = old.children };
			foreach (Transform c in r.children) c.parentTf = r;
			if (old.parentTf != null) old.parentTf.children[old.parentTf.children.IndexOf(old)] = r;
			go.components[go.components.IndexOf(old)] = r;
			go.tf = r;
			return r;
		}

		// Instantiate: clones the hierarchy, then copies the fields Unity would serialize.
		internal static Object Clone(Object original, Transform parent)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component, Component)>();
			deferDepth++;
			SceneData was = buildingScene;
			buildingScene = parent != null ? parent.gameObject.sceneData : activeScene;
			GameObject copy = CloneTree(src, map, pairs);
			copy.name = src.name + "(Clone)";
			buildingScene = was;
			foreach (var p in pairs) CopyFields(p.Item1, p.Item2, map);
			if (parent != null) copy.transform.SetParent(parent, false);
			deferDepth--;
			ActivateAll(new[] { copy });
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			Transform st = src.transform;
			Transform t = (Transform)Activator.CreateInstance(st.GetType(), true);
			t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
			GameObject g = new GameObject(src.name, t);
			g.layer = src.layer;
			g.tag = src.tag;
			g.activeSelfFlag = src.activeSelfFlag;
			map[src] = g; map[st] = t;
			pairs.Add((st, t));
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				if (n is MonoBehaviour) behaviours.Add((MonoBehaviour)n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform c in st.children)
			{
				GameObject cg = CloneTree(c.gameObject, map, pairs);
				cg.tf.parentTf = t;
				t.children.Add(cg.tf);
			}
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
			bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (engineType || Serialized(f))
					{
						object v = CopyValue(f.GetValue(from), map);
						if (v != Skip) f.SetValue(to, v);
					}
		}

		// Unity's serializer leaves no serialized field null: strings are empty, arrays and lists
		// empty, and serializable classes get an instance.
		internal static void InitSerialized(object o)
		{
			if (o.GetType().Assembly == typeof(Engine).Assembly) return;
			for (Type t = o.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!Serialized(f) || f.GetValue(o) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(o, "");
					else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
					else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false))
					{
						object n = Activator.CreateInstance(ft, true);
						f.SetValue(o, n);
						InitSerialized(n);
					}
				}
		}

		static bool Serialized(FieldInfo f)
		{
			return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly
				&& !typeof(Delegate).IsAssignableFrom(f.FieldType) && !(f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>));
		}

		static readonly object Skip = new object();
		static object Keep(object v, Dictionary<Object, Object> map) { object c = CopyValue(v, map); return c == Skip ? v : c; }

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Delegate) return null;
			Array a = v as Array;
			if (a != null)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Keep(a.GetValue(i), map), i);
				return n;
			}
			Type t = v.GetType();
			if (v is IDictionary)
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v) n[e.Key] = Keep(e.Value, map);
				return n;
			}
			if (v is IList)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(Keep(e, map));
				return n;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false))
			{
				object n = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(n, Keep(f.GetValue(v), map));
				return n;
			}
			return Skip;
		}

		// One frame, in Unity's order.
		internal static void Frame()
		{
			time += frameDelta;
			for (int pass = 0; pass < 10; pass++)
			{
				var starting = behaviours.Where(b => !b.destroyed && !b.started && b.awoken && b.enabled && b.gameObject.activeInHierarchy).ToList();
				if (starting.Count == 0) break;
				foreach (MonoBehaviour b in starting)
					if (!b.destroyed && !b.started && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; Send(b, "Start"); }
			}
			fixedAcc += frameDelta;
			while (fixedAcc >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAcc -= Time.fixedDeltaTime;
				inFixed = true;
				Run("FixedUpdate");
				inFixed = false;
			}
			Run("Update");
			foreach (Coroutine c in coroutines.ToList())
				if (!(c.wait is WaitForEndOfFrame) && c.lastFrame != frame && (!(c.wait is WaitForSeconds) || time >= c.resumeAt - 1e-5f)) Step(c);
			foreach (Invocation i in invokes.ToList())
			{
				if (!i.owner) { invokes.Remove(i); continue; }
				if (i.due > time + 1e-5f || i.lastFrame == frame || !invokes.Contains(i)) continue;
				i.lastFrame = frame;
				if (i.rate < 0) invokes.Remove(i); else i.due += i.rate;
				Send(i.owner, i.method);
			}
			Run("LateUpdate");
			foreach (AudioSource s in playing.ToList()) s.Tick();
			foreach (Coroutine c in coroutines.ToList()) if (c.wait is WaitForEndOfFrame) Step(c);
			coroutines.RemoveAll(c => c.done);
			foreach (AsyncOperation op in loads.ToList()) op.Advance();
			DestroyPending();
			SceneManager.LoadPending();
			Input.EndFrame();
			frame++;
		}

		static void Run(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToList())
				if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
		}

		internal static void Step(Coroutine c)
		{
			if (c.done) return;
			if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
			c.lastFrame = frame;
			c.wait = null;
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
			}
			catch (Exception e) { c.done = true; Report(e); return; }
			c.wait = c.routine.Current;
			if (c.wait is WaitForSeconds) c.resumeAt = time + ((WaitForSeconds)c.wait).seconds;
		}

		internal static void DestroyPending()
		{
			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToList();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			List<Component> comps = g != null
				? Hierarchy(g.transform, true).SelectMany(t => t.gameObject.components).ToList()
				: new List<Component> { (Component)o };
			if (comps[0] is Transform && g == null) return;
			foreach (Component c in comps)
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken && ((MonoBehaviour)c).enabled && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
			foreach (Component c in comps)
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Send(c, "OnDestroy");
			foreach (Component c in comps)
			{
				c.destroyed = true;
				if (c is Transform) { c.gameObject.destroyed = true; gameObjects.Remove(c.gameObject); }
				if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
			}
			if ((object)g != null)
			{
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
			}
			else o.destroyed = true;
			coroutines.RemoveAll(c => c.owner == null || c.owner.destroyed);
			invokes.RemoveAll(i => i.owner == null || i.owner.destroyed);
			playing.RemoveAll(s => s.destroyed);
		}

		internal static void Reset()
		{
			foreach (GameObject g in gameObjects.ToList()) if (g.transform.parent == null) DestroyNow(g);
			gameObjects.Clear(); behaviours.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); loads.Clear(); playing.Clear();
			buildList.Clear();
			activeScene = buildingScene = null;
			SceneManager.pending = null;
			time = 0; frame = 0; fixedAcc = 0; frameDelta = 1f / 60f; deferDepth = 0;
			Input.Reset();
			Camera.mainCache = null;
		}
	}
}

namespace StandIn
{
	using UnityEngine;

	/// <summary>
	/// What Unity's player does for a built game: the scene list, resources, frames and the
	/// keyboard, gamepad and mouse. No game logic.
	/// </summary>
	public static class Host
	{
		public static List<string> Log = new List<string>();
		public static List<string> Errors = new List<string>();
		public static List<string> OpenedUrls = new List<string>();
		public static bool Quit;
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		public static string GameRoot = AppContext.BaseDirectory;

		/// <summary>Clears every object, scene, resource and input state.</summary>
		public static void Reset()
		{
			Engine.Reset();
			resources.Clear();
			Log.Clear(); Errors.Clear(); OpenedUrls.Clear();
			Quit = false;
		}

		/// <summary>Adds a scene to the build list; build creates its objects.</summary>
		public static void RegisterScene(string name, Action build)
		{
			Engine.buildList.Add(new SceneData { name = name, buildIndex = Engine.buildList.Count, build = build });
		}

		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

		/// <summary>A prefab: an asset hierarchy that runs nothing until instantiated.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			Engine.deferDepth++;
			SceneData was = Engine.buildingScene;
			Engine.buildingScene = Engine.assetScene;
			GameObject g = new GameObject(name);
			g.isAsset = true;
			build(g);
			Engine.buildingScene = was;
			Engine.deferDepth--;
			return g;
		}

		/// <summary>Loads scene 0 at once, as the player does on launch.</summary>
		public static void Boot() { SceneManager.Load(Engine.buildList[0], LoadSceneMode.Single); }
		public static void Boot(string scene) { SceneManager.Load(SceneManager.Data(scene), LoadSceneMode.Single); }

		public static float FrameTime { get { return Engine.frameDelta; } set { Engine.frameDelta = value; } }

		public static void Frames(int n = 1)
		{
			for (int i = 0; i < n && !Quit; i++) Engine.Frame();
		}
		public static void Seconds(float s) { Frames(Mathf.CeilToInt(s / Engine.frameDelta - 1e-4f)); }

		public static void Hold(KeyCode k) { Input.held.Add(k); }
		public static void Release(KeyCode k) { Input.held.Remove(k); }
		/// <summary>Holds a key for n frames, then lets go.</summary>
		public static void Press(KeyCode k, int frames = 1) { Hold(k); Frames(frames); Release(k); }
		public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }
		public static void SetJoysticks(params string[] names) { Input.joysticks = names; }
		public static void SetMouse(Vector3 position, int button = -1)
		{
			Input.mousePosition = position;
			Input.mouse.Clear();
			if (button >= 0) Input.mouse.Add(button);
		}

		/// <summary>Calls a method by name on every component of the object, as an animation event does.</summary>
		public static void AnimationEvent(GameObject target, string method)
		{
			foreach (Component c in target.GetComponents<Component>()) Engine.Send(c, method);
		}
	}
}
