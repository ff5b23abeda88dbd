// Stand-in for the Rewired input system types that the game's MGInputManager hands to its listeners.
namespace Rewired
{
	public enum UpdateLoopType
	{
		Update,
		FixedUpdate
	}

	public enum InputActionEventType
	{
		Update,
		ButtonJustPressed,
		ButtonJustReleased,
		AxisActiveOrJustInactive
	}

	/// <summary>One input event of an action, as delivered to a listener.</summary>
	public struct InputActionEventData
	{
		readonly string m_ActionName;
		readonly float m_Axis;

		public InputActionEventData(string actionName, float axis)
		{
			m_ActionName = actionName;
			m_Axis = axis;
		}

		public string actionName
		{
			get { return m_ActionName; }
		}

		/// <summary>The action's axis value at the event (1 or 0 for a button).</summary>
		public float GetAxis()
		{
			return m_Axis;
		}
	}
}

namespace Rewired.Components
{
}
