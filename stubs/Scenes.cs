// Stand-in for Unity's SceneManagement and AsyncOperation. Scenes are names the host registers with
// the code that builds their objects (build index = order of registration). A load happens at the
// end of the frame; async loads reach progress 0.9 and complete over the next frames. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation
	{
		internal SceneManagement.SceneData scene;
		internal SceneManagement.LoadSceneMode mode;
		int frames;
		public bool allowSceneActivation = true;
		public float progress { get; private set; }
		public bool isDone { get; private set; }

		internal void Advance()
		{
			if (frames++ == 0 || !allowSceneActivation) { progress = 0.9f; return; }
			Engine.loads.Remove(this);
			SceneManagement.SceneManager.Load(scene, mode);
			progress = 1;
			isDone = true;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal class SceneData
	{
		public string name;
		public int buildIndex;
		public bool loaded;
		public Action build;
	}

	public struct Scene
	{
		readonly SceneData data;
		internal Scene(SceneData d) { data = d; }
		public string name { get { return data == null ? null : data.name; } }
		public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
		public bool isLoaded { get { return data != null && data.loaded; } }
	}

	public static class SceneManager
	{
		internal static SceneData pending;
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static SceneData Data(string name)
		{
			return Engine.buildList.FirstOrDefault(s => s.name == name) ?? new SceneData { name = name, buildIndex = -1 };
		}

		public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
		public static Scene GetSceneByName(string name) { return new Scene(Data(name)); }
		public static Scene GetSceneByBuildIndex(int index) { return new Scene(index >= 0 && index < Engine.buildList.Count ? Engine.buildList[index] : null); }

		public static void LoadScene(string name) { pending = Data(name); }
		public static void LoadScene(int index) { pending = Engine.buildList[index]; }

		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation { scene = Data(name), mode = mode };
			Engine.loads.Add(op);
			return op;
		}

		internal static void LoadPending()
		{
			SceneData s = pending;
			pending = null;
			if (s != null) Load(s, LoadSceneMode.Single);
		}

		internal static void Load(SceneData s, LoadSceneMode mode)
		{
			if (s.build == null) { Debug.LogError("Scene '" + s.name + "' couldn't be loaded: it is not in the build list"); return; }
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject g in Engine.gameObjects.ToList())
					if (!g.destroyed && g.transform.parent == null && g.sceneData != Engine.ddolScene && g.sceneData != Engine.assetScene)
						Engine.DestroyNow(g);
				foreach (SceneData d in Engine.buildList) d.loaded = false;
				Engine.activeScene = s;
			}
			s.loaded = true;
			Engine.deferDepth++;
			Engine.buildingScene = s;
			try { s.build(); }
			finally { Engine.buildingScene = null; Engine.deferDepth--; }
			Engine.ActivateAll(Engine.gameObjects.Where(g => g.sceneData == s && g.transform.parent == null));
			if (sceneLoaded != null) sceneLoaded(new Scene(s), mode);
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.Audio
{
	/// <summary>A mixer that knows its snapshots by name and records the one last transitioned to.</summary>
	public class AudioMixer : Object
	{
		List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
		public AudioMixerSnapshot current { get; internal set; }
		public AudioMixer(params string[] snapshotNames)
		{
			foreach (string n in snapshotNames) snapshots.Add(new AudioMixerSnapshot { name = n, audioMixer = this });
		}
		public AudioMixerSnapshot FindSnapshot(string name) { return snapshots.FirstOrDefault(s => s.name == name); }
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; internal set; }
		/// <summary>
		/// timeToReach is ignored: the snapshot becomes current at once, where Unity blends toward
		/// it over that time.
		/// </summary>
		public void TransitionTo(float timeToReach) { audioMixer.current = this; }
	}
}
