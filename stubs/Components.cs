// Stand-in for Unity's property-holder components and assets: Animator, AudioSource/AudioClip,
// renderers, Camera, ParticleSystem, Sprite, Texture, Material. The values set are the values read;
// a trigger reads true until reset; a playing source stops after length / pitch unless it loops;
// Emit counts particles. Not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
	}

	public class Animator : Behaviour
	{
		Dictionary<string, object> values = new Dictionary<string, object>();
		public float speed = 1;
		/// <summary>The state last started by Play, and the normalized time it started at.</summary>
		public string state;
		public float stateTime;
		public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];

		T Get<T>(string n) { object v; return values.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
		public void SetBool(string n, bool v) { values[n] = v; }
		public bool GetBool(string n) { return Get<bool>(n); }
		public void SetInteger(string n, int v) { values[n] = v; }
		public int GetInteger(string n) { return Get<int>(n); }
		public void SetFloat(string n, float v) { values[n] = v; }
		public float GetFloat(string n) { return Get<float>(n); }
		public void SetTrigger(string n) { values[n] = true; }
		public void ResetTrigger(string n) { values[n] = false; }
		public void Play(string stateName, int layer = -1, float normalizedTime = 0)
		{
			state = stateName;
			stateTime = normalizedTime;
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, panStereo;
		public bool loop, bypassEffects;
		public bool isPlaying { get; private set; }
		float started;

		public void Play()
		{
			isPlaying = clip != null;
			started = Time.time;
			if (isPlaying && !Engine.playing.Contains(this)) Engine.playing.Add(this);
		}
		public void Stop()
		{
			isPlaying = false;
			Engine.playing.Remove(this);
		}
		internal void Tick()
		{
			if (!loop && Time.time - started >= clip.length / Mathf.Abs(pitch == 0 ? 1 : pitch)) Stop();
		}
	}

	public class Renderer : Behaviour
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Material material;
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public bool useWorldSpace;
		public float startWidth, endWidth;
		Vector3[] points = new Vector3[0];
		public int positionCount
		{
			get { return points.Length; }
			set { System.Array.Resize(ref points, value); }
		}
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition(int index) { return points[index]; }
	}

	public class TextMesh : Component
	{
		public string text;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public int particleCount { get; private set; }
		public void Emit(int count) { particleCount += count; }
	}

	public class Camera : Behaviour
	{
		internal static Camera mainCache;
		public float orthographicSize = 5;
		public float aspect = 16f / 9f;

		public static Camera main
		{
			get
			{
				if (mainCache && mainCache.enabled && mainCache.gameObject.activeInHierarchy && mainCache.tag == "MainCamera") return mainCache;
				return mainCache = Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = orthographicSize * 2, w = h * aspect;
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
		}
	}

	/// <summary>Blank placeholder art with a size.</summary>
	public class Texture : Object
	{
		public int width, height;
		public Texture(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Material(Texture mainTexture) { this.mainTexture = mainTexture; }
	}

	public class Sprite : Object
	{
		public Bounds bounds { get; private set; }
		public Sprite(string name, float width, float height)
		{
			this.name = name;
			bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0));
		}
	}
}
