/*
 * Drives an Animator from controls set up in the inspector: each active control ties a Rewired
 * action name, through MGInputManager event delegates, to an Animator parameter change and an
 * optional UnityEvent. Delegates are shared, with one registered per distinct control type, button
 * action and action name, and the handlers walk the whole list and apply every control matching
 * the fired action. OnEnable and OnDisable add and remove those delegates. EnableAnimtion and
 * DisableAnimtion switch controls by id at runtime, touching a delegate only when no other active
 * twin relies on it. Awake plays the configured default states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Rewired;

[RequireComponent(typeof(Animator))]
public class VehicleAnimations : MonoBehaviour
{

    private Animator _animator;
    /// <summary>
    /// Set only when OnEnable finds a ready input manager; the registration paths test it, so
    /// without one nothing gets registered.
    /// </summary>
    private MGInputManager _input;


    public enum VehicleControlButtonAction
    {
        DOWN,
        UP
    }

    public enum VehicleControlParameterType
    {
        INT,
        FLOAT,
        BOOL,
        TRIGGER,
        TOGGLE
    }

    public enum VehicleControlControlType
    {
        BUTTON,
        AXIS
    }

    /// <summary>
    /// Order matters: the first active control of each shared group owns the delegate in OnEnable,
    /// and the handlers apply matching controls in list order.
    /// </summary>
    public List<VehicleControl> controls = new List<VehicleControl>();
    [Serializable]
    public class VehicleControl
    {
        public string id;
        public VehicleControlControlType controlType;
        public string buttonKeyName;
        public VehicleControlButtonAction action;
        public string parameterName;
        public VehicleControlParameterType parameterType;
        public int intParameterValue;
        public float floatParameterValue;
        public bool boolParameterValue;
        public string triggerParameterValue;
        /// <summary>
        /// Cleared by DisableAnimtion; inactive controls get no delegate and change no Animator
        /// parameter.
        /// </summary>
        public bool isActive = true;
        public bool hasEvents;
        public UnityEvent events;

    }


    [Serializable]
    public class VehicleAnimationDefaultValue
    {
        public string stateName;
        public string layerName;
        [Range(0f, 1f)]
        public float normalizedTime;
    }
    /// <summary>
    /// Each entry is played at its normalized time on its named layer when the component wakes.
    /// </summary>
    public List<VehicleAnimationDefaultValue> defaultStates = new List<VehicleAnimationDefaultValue>();

    void Awake()
    {
        _animator = GetComponent<Animator>();
        foreach (VehicleAnimationDefaultValue d in defaultStates)
        {
            SetState(d.stateName,d.layerName,d.normalizedTime);
        }
    }

    void OnEnable()
    {
        // Returns before caching _input when the manager is absent or not ready, leaving the
        // controls unregistered until the component is enabled again.
        if (MGInputManager.GetInstance() == null || !MGInputManager.GetInstance().IsReady())
            return;

        _input = MGInputManager.GetInstance();

        foreach (VehicleControl c in controls)
        {
            // Skipping controls that have an earlier active twin registers one delegate per group;
            // e.g. two active DOWN controls on the same action register OnButtonDown once, and one
            // press applies both.
            if (!c.isActive || HasActiveTwin(c, true))
                continue;
            if (c.controlType == VehicleControlControlType.BUTTON)
            {
                if (c.controlType == VehicleControlControlType.BUTTON && c.action == VehicleControlButtonAction.DOWN && _input)
                {
                    MGInputManager.GetInstance().AddInputEventDelegate(OnButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, c.buttonKeyName);
                }
                if (c.controlType == VehicleControlControlType.BUTTON && c.action == VehicleControlButtonAction.UP && _input)
                {
                    MGInputManager.GetInstance().AddInputEventDelegate(OnButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, c.buttonKeyName);
                }
            }
            if (c.controlType == VehicleControlControlType.AXIS && _input)
            {
                MGInputManager.GetInstance().AddInputEventDelegate(OnAxisUpdate, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, c.buttonKeyName);
            }
        }
    }

    void OnDisable()
    {
        foreach (VehicleControl c in controls)
        {
            // Uses the same skip rule as OnEnable, so each group's delegate is removed once.
            if (!c.isActive || HasActiveTwin(c, true))
                continue;
            if (c.controlType == VehicleControlControlType.BUTTON)
            {
                if (c.action == VehicleControlButtonAction.DOWN && _input)
                {
                    MGInputManager.GetInstance().RemoveInputEventDelegate(OnButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, c.buttonKeyName);
                }
                if (c.action == VehicleControlButtonAction.UP && _input)
                {
                    MGInputManager.GetInstance().RemoveInputEventDelegate(OnButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, c.buttonKeyName);
                }
            }
            if (c.controlType == VehicleControlControlType.AXIS && _input)
            {
                MGInputManager.GetInstance().RemoveInputEventDelegate(OnAxisUpdate, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, c.buttonKeyName);
            }
        }
    }

    void OnButtonDown(InputActionEventData data)
    {
        ControlAction(data, VehicleControlButtonAction.DOWN);
    }

    void OnButtonUp(InputActionEventData data)
    {
        ControlAction(data, VehicleControlButtonAction.UP);
    }

    void OnAxisUpdate(InputActionEventData data)
    {
        foreach (VehicleControl c in controls)
        {
            // Every active AXIS control on this action gets the raw axis value as a float
            // parameter.
            if (c.controlType == VehicleControlControlType.AXIS && data.actionName == c.buttonKeyName)
            {
                if (c.parameterName != string.Empty && c.isActive)
                {
                    _animator.SetFloat(c.parameterName, data.GetAxis());
                }
                if (c.events != null)
                {
                    c.events.Invoke();
                }
            }
        }
    }

    void ControlAction(InputActionEventData data, VehicleControlButtonAction action)
    {
        foreach (VehicleControl c in controls)
        {
            // Every control whose button action and action name match is applied, in list order.
            if (c.action == action && data.actionName == c.buttonKeyName)
            {
                if (c.parameterName != string.Empty && c.isActive)
                {
                    switch (c.parameterType)
                    {
                        case VehicleControlParameterType.BOOL:
                            _animator.SetBool(c.parameterName, c.boolParameterValue);
                            break;
                        case VehicleControlParameterType.FLOAT:
                            _animator.SetFloat(c.parameterName, c.floatParameterValue);
                            break;
                        case VehicleControlParameterType.INT:
                            _animator.SetInteger(c.parameterName, c.intParameterValue);
                            break;
                        // TRIGGER fires the parameter named by triggerParameterValue, though
                        // parameterName must still be non-empty to reach this point.
                        case VehicleControlParameterType.TRIGGER:
                            _animator.SetTrigger(c.triggerParameterValue);
                            break;
                        case VehicleControlParameterType.TOGGLE:
                            // TOGGLE writes the stored bool and then flips it, so presses
                            // alternate; e.g. a stored true sets true, and the next press sets
                            // false.
                            _animator.SetBool(c.parameterName, c.boolParameterValue);
                            c.boolParameterValue = !c.boolParameterValue;
                            break;
                    }
                }
                if (c.events != null)
                {
                    c.events.Invoke();
                }
            }
        }
    }

    public VehicleControl GetControlById(string AnimationId)
    {
        foreach (VehicleControl c in controls)
        {
            if (c.id == AnimationId)
            {
                // Returns the first control with this id, or null when none has it.
                return c;
            }
        }
        return null;
    }

    // True if another active control with the same type, action and input name shares c's
    // delegate, looking only before c in the list when earlierOnly is set.
    private bool HasActiveTwin(VehicleControl c, bool earlierOnly)
    {
        foreach (VehicleControl o in controls)
        {
            // With earlierOnly, reaching c ends the scan, so only controls above it count;
            // otherwise c itself is skipped and the whole list is checked.
            if (o == c)
            {
                if (earlierOnly)
                    return false;
                continue;
            }
            // AXIS controls match on type and action name alone, while buttons also need the same
            // DOWN or UP action.
            if (o.isActive && o.controlType == c.controlType && o.buttonKeyName == c.buttonKeyName
                && (c.controlType == VehicleControlControlType.AXIS || o.action == c.action))
                return true;
        }
        return false;
    }

    public void EnableAnimtion(string AnimationId)
    {
        foreach (VehicleControl c in controls)
        {
            // Every control with this id is handled; a second one in the same group as the first
            // finds it already active and adds no second delegate.
            if (c.id == AnimationId && !c.isActive)
            {
                // A delegate is added only while the component is active and enabled with an input
                // manager, and only if no other active twin already has one; otherwise isActive is
                // just set and OnEnable registers the control later.
                bool register = isActiveAndEnabled && _input && !HasActiveTwin(c, false);
                if (c.controlType == VehicleControlControlType.BUTTON && register)
                {
                    if (c.action == VehicleControlButtonAction.DOWN)
                    {
                        MGInputManager.GetInstance().AddInputEventDelegate(OnButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, c.buttonKeyName);
                    }
                    if (c.action == VehicleControlButtonAction.UP)
                    {
                        MGInputManager.GetInstance().AddInputEventDelegate(OnButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, c.buttonKeyName);
                    }
                }
                if (c.controlType == VehicleControlControlType.AXIS && register)
                {
                    MGInputManager.GetInstance().AddInputEventDelegate(OnAxisUpdate, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, c.buttonKeyName);
                }
                c.isActive = true;
            }
        }
    }

    public void DisableAnimtion(string AnimationId)
    {
        foreach (VehicleControl c in controls)
        {
            if (c.id == AnimationId && c.isActive)
            {
                // The shared delegate is removed only when no other active twin still needs it; c
                // itself does not count, since HasActiveTwin skips it.
                bool unregister = !HasActiveTwin(c, false);
                if (c.controlType == VehicleControlControlType.BUTTON && unregister)
                {
                    if (c.action == VehicleControlButtonAction.DOWN)
                    {
                        MGInputManager.GetInstance().RemoveInputEventDelegate(OnButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, c.buttonKeyName);
                    }
                    if (c.action == VehicleControlButtonAction.UP)
                    {
                        MGInputManager.GetInstance().RemoveInputEventDelegate(OnButtonUp, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, c.buttonKeyName);
                    }
                }
                if (c.controlType == VehicleControlControlType.AXIS && unregister)
                {
                    MGInputManager.GetInstance().RemoveInputEventDelegate(OnAxisUpdate, UpdateLoopType.Update, InputActionEventType.AxisActiveOrJustInactive, c.buttonKeyName);
                }
                c.isActive = false;
            }
        }
    }

    public void SetState(string stateName, string layerName, float normalizedTime)
    {
        // The layer index is looked up by name on each call.
        _animator.Play(stateName, _animator.GetLayerIndex(layerName), normalizedTime);
    }

    public AnimatorStateInfo GetCurrentState(string layerName)
    {
        return _animator.GetCurrentAnimatorStateInfo(_animator.GetLayerIndex(layerName));
    }
}
