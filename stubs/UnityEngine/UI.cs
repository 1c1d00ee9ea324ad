// Stand-in for the Unity engine's UI, events, event systems, scene management and analytics: the components hold
// values (texts, sprites, colours, listeners); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction> ();
		public void AddListener (UnityAction call) { listeners.Add (call); }
		public void Invoke () { foreach (var l in listeners.ToArray ()) l (); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		string value = "";
		public string text { get { return value; } set { this.value = value ?? ""; } }
		public Font font;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent clicked = new ButtonClickedEvent ();
		public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
	}

	public class InputField : Selectable
	{
		public string text = "";
	}

	public class GridLayoutGroup : Behaviour
	{
		public Vector2 cellSize;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position { get; set; }
	}
	public interface IBeginDragHandler { void OnBeginDrag (PointerEventData eventData); }
	public interface IDragHandler { void OnDrag (PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag (PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// This stub declares no members.
	/// </summary>
	public static class SceneManager { }
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		/// <summary>
		/// This stub only logs the event and always returns Ok; nothing is sent.
		/// </summary>
		public static AnalyticsResult CustomEvent (string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log ("Analytics " + customEventName + " " + string.Join (", ", eventData ?? new Dictionary<string, object> ()));
			return AnalyticsResult.Ok;
		}
	}
}
