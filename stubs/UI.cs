// Stand-in for Unity's UI (Text, Image, Button), UnityEvent and the event system's BaseEventData.
// Text and Image give their GameObject a RectTransform; Text.preferredWidth comes from a fixed
// placeholder glyph width; Button.Select sends OnDeselect/OnSelect as the event system would.
// Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Text : Graphic
	{
		public const float GlyphWidth = 10;
		public string text = "";
		public float preferredWidth { get { return (text ?? "").Length * GlyphWidth; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Button : Behaviour
	{
		static Button selected;
		public void Select()
		{
			if (selected == this) return;
			EventSystems.BaseEventData data = new EventSystems.BaseEventData();
			if (selected) foreach (Component c in selected.gameObject.GetComponents<Component>()) Engine.Send(c, "OnDeselect", data);
			selected = this;
			foreach (Component c in gameObject.GetComponents<Component>()) Engine.Send(c, "OnSelect", data);
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[System.Serializable]
	public class UnityEvent
	{
		List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
}
