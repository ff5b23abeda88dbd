// Game component: the game's input wrapper (a singleton over the Rewired-style action API), reading UnityEngine.Input.
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

/// <summary>
/// Maps named actions ("Steer", "Accelerate", "Scroll", vehicle control keys) to Unity input and
/// raises action events for registered delegates. A delegate is registered per (action, update
/// loop, event type); the form without an event type registers for AxisActiveOrJustInactive, so
/// it is removed by the four-argument Remove with that type.
/// </summary>
public class MGInputManager : MonoBehaviour
{
	[Serializable]
	public class ActionBinding
	{
		public string actionName;
		/// <summary>
		/// Unity input axis read for the action ("Horizontal", "Vertical"); may be empty.
		/// </summary>
		public string axisName = string.Empty;
	}

	public List<ActionBinding> bindings = new List<ActionBinding>();

	private struct DelegateKey : IEquatable<DelegateKey>
	{
		public string action;
		public UpdateLoopType loop;
		public InputActionEventType type;

		public bool Equals(DelegateKey other)
		{
			return action == other.action && loop == other.loop && type == other.type;
		}

		public override bool Equals(object obj)
		{
			return obj is DelegateKey && Equals((DelegateKey)obj);
		}

		public override int GetHashCode()
		{
			return ((action != null ? action.GetHashCode() : 0) * 397 ^ (int)loop) * 31 ^ (int)type;
		}
	}

	private Dictionary<DelegateKey, List<Action<InputActionEventData>>> delegates = new Dictionary<DelegateKey, List<Action<InputActionEventData>>>();
	private Dictionary<string, float> lastAxis = new Dictionary<string, float>();
	private Dictionary<string, bool> lastButton = new Dictionary<string, bool>();
	private bool ready = false;

	private static MGInputManager instance = null;

	public static MGInputManager GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<MGInputManager>();
		}
		return instance;
	}

	private void Awake()
	{
		instance = this;
		if (bindings == null)
		{
			bindings = new List<ActionBinding>();
		}
		if (bindings.Count == 0)
		{
			AddDefaultBinding("Steer", "Horizontal");
			AddDefaultBinding("Accelerate", "Vertical");
		}
		ready = true;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void AddDefaultBinding(string action, string axis)
	{
		ActionBinding b = new ActionBinding();
		b.actionName = action;
		b.axisName = axis;
		bindings.Add(b);
	}

	public bool IsReady()
	{
		return ready;
	}

	/// <summary>
	/// The bindings have no categories: every one is always active.
	/// </summary>
	public void SetCategory(string category)
	{
	}

	/// <summary>
	/// The action's value in -1..1: its bound Unity axis, or, without a binding, the Unity
	/// axis of the same name.
	/// </summary>
	public float GetAxis(string actionName)
	{
		bool bound = false;
		float value = 0f;
		for (int i = 0; i < bindings.Count; i++)
		{
			ActionBinding b = bindings[i];
			if (b == null || b.actionName != actionName)
			{
				continue;
			}
			bound = true;
			if (!string.IsNullOrEmpty(b.axisName))
			{
				value += Input.GetAxis(b.axisName);
			}
		}
		if (!bound)
		{
			value = Input.GetAxis(actionName);
			KeyCode key;
			if (value == 0f && TryKey(actionName, out key) && Input.GetKey(key))
			{
				value = 1f;
			}
		}
		return Mathf.Clamp(value, -1f, 1f);
	}

	private static bool TryKey(string name, out KeyCode key)
	{
		key = KeyCode.None;
		if (string.IsNullOrEmpty(name))
		{
			return false;
		}
		return Enum.TryParse(name, true, out key) && key != KeyCode.None;
	}

	/// <summary>
	/// Registers for AxisActiveOrJustInactive events of the action.
	/// </summary>
	public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, string actionName)
	{
		AddInputEventDelegate(callback, updateLoop, InputActionEventType.AxisActiveOrJustInactive, actionName);
	}

	public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
	{
		if (callback == null)
		{
			return;
		}
		DelegateKey key = new DelegateKey { action = actionName, loop = updateLoop, type = eventType };
		List<Action<InputActionEventData>> list;
		if (!delegates.TryGetValue(key, out list))
		{
			list = new List<Action<InputActionEventData>>();
			delegates[key] = list;
		}
		list.Add(callback);
	}

	/// <summary>
	/// Removes one registration of callback for (action, loop, event type); delegates compare by
	/// target and method.
	/// </summary>
	public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
	{
		DelegateKey key = new DelegateKey { action = actionName, loop = updateLoop, type = eventType };
		List<Action<InputActionEventData>> list;
		if (callback != null && delegates.TryGetValue(key, out list))
		{
			list.Remove(callback);
			if (list.Count == 0)
			{
				delegates.Remove(key);
			}
		}
	}

	private void Update()
	{
		Dispatch(UpdateLoopType.Update);
	}

	private void FixedUpdate()
	{
		Dispatch(UpdateLoopType.FixedUpdate);
	}

	private void Dispatch(UpdateLoopType loop)
	{
		if (delegates.Count == 0)
		{
			return;
		}
		// Copied, because listeners may add or remove registrations while being called.
		List<KeyValuePair<DelegateKey, List<Action<InputActionEventData>>>> entries = new List<KeyValuePair<DelegateKey, List<Action<InputActionEventData>>>>(delegates);
		Dictionary<string, float> axes = new Dictionary<string, float>();
		for (int i = 0; i < entries.Count; i++)
		{
			DelegateKey key = entries[i].Key;
			if (key.loop != loop || key.action == null)
			{
				continue;
			}
			float axis;
			if (!axes.TryGetValue(key.action, out axis))
			{
				axis = GetAxis(key.action);
				axes[key.action] = axis;
			}
			string stateKey = key.action + "|" + (int)loop;
			float prevAxis;
			lastAxis.TryGetValue(stateKey, out prevAxis);
			bool pressed = axis != 0f;
			bool prevPressed;
			lastButton.TryGetValue(stateKey, out prevPressed);

			bool fire = false;
			switch (key.type)
			{
				case InputActionEventType.Update:
					fire = true;
					break;
				case InputActionEventType.ButtonJustPressed:
					fire = pressed && !prevPressed;
					break;
				case InputActionEventType.ButtonJustReleased:
					fire = !pressed && prevPressed;
					break;
				case InputActionEventType.AxisActiveOrJustInactive:
					fire = axis != 0f || prevAxis != 0f;
					break;
			}
			if (!fire)
			{
				continue;
			}
			InputActionEventData data = new InputActionEventData(key.action, axis);
			Action<InputActionEventData>[] callbacks = entries[i].Value.ToArray();
			for (int c = 0; c < callbacks.Length; c++)
			{
				callbacks[c](data);
			}
		}
		foreach (KeyValuePair<string, float> pair in axes)
		{
			string stateKey = pair.Key + "|" + (int)loop;
			lastAxis[stateKey] = pair.Value;
			lastButton[stateKey] = pair.Value != 0f;
		}
	}
}
