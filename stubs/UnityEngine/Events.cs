// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and scene-wired (persistent) calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>One call wired as a scene would: a method name on a target object, with an optional fixed argument.
	/// It is serialized, so Instantiate copies it and points target at the clone.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public bool hasArgument;
		public object argument;

		public PersistentCall() { }
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] readonly List<Delegate> m_Calls = new List<Delegate>();

		/// <summary>Wires a call to <paramref name="methodName"/> on <paramref name="target"/>, as a scene's event list does
		/// (for an event with a value, the value is passed to the method).</summary>
		public void AddPersistentListener(Object target, string methodName)
		{
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
		}

		/// <summary>Wires a call with a fixed argument, as a scene's static argument.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument)
		{
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });
		}

		/// <summary>Removes the listeners added from code; scene-wired calls stay, as in Unity.</summary>
		public void RemoveAllListeners() { m_Calls.Clear(); }

		protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }

		/// <summary>Calls the persistent calls (by name, on the live target), then a snapshot of the runtime listeners.</summary>
		protected Delegate[] InvokePersistent(bool dynamic, object value)
		{
			foreach (var call in m_PersistentCalls.ToArray())
			{
				if (call == null || string.IsNullOrEmpty(call.methodName) || call.target == null) continue;
				object arg = call.hasArgument ? call.argument : dynamic ? value : null;
				Engine.Send(call.target, call.methodName, arg);
			}
			return m_Calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction call) { AddCall(call); }
		public void Invoke()
		{
			foreach (var d in InvokePersistent(false, null)) ((UnityAction)d)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void Invoke(T0 arg0)
		{
			foreach (var d in InvokePersistent(true, arg0)) ((UnityAction<T0>)d)(arg0);
		}
	}
}
