// Stand-in for Unity's UI modules (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI):
// events, the event system's selection and pointer data, Text and Button. Nothing is drawn; the host
// sends pointer events by calling the handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			_listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			_listeners.Remove(call);
		}

		public void Invoke()
		{
			foreach (UnityAction listener in _listeners.ToArray())
				listener();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		private static EventSystem _current;
		private GameObject _currentSelectedGameObject;

		/// <summary>
		/// The event system enabled last.
		/// </summary>
		public static EventSystem current
		{
			get { return _current; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return _currentSelectedGameObject; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			// Only stores the object, whereas Unity also sends deselect and select events.
			_currentSelectedGameObject = selected;
		}

		private void OnEnable()
		{
			_current = this;
		}
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem)
		{
		}
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Text : MonoBehaviour
	{
		private string _text = string.Empty;

		public string text
		{
			get { return _text; }
			set { _text = value; }
		}
	}

	public class Selectable : UIBehaviour
	{
		public virtual void OnPointerDown(PointerEventData eventData)
		{
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
		}
	}

	public class Button : Selectable
	{
		private readonly UnityEvent _onClick = new UnityEvent();

		public UnityEvent onClick
		{
			get { return _onClick; }
		}
	}
}
