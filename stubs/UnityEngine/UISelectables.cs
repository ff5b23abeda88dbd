// Stand-in for Unity's interactive UI widgets: Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField, ScrollRect.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		[SerializeField] bool m_Interactable = true;
		/// <summary>
		/// Only held. Unlike Unity's Selectable, no colour or sprite transition is run on it as
		/// pointer and selection states change, and the empty handlers below track no such state.
		/// </summary>
		[SerializeField] Graphic m_TargetGraphic;

		protected Selectable() { }

		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		/// <summary>Interactable and not switched off by a CanvasGroup above it.</summary>
		public virtual bool IsInteractable() { return m_Interactable && GroupsAllowInteraction(); }

		bool GroupsAllowInteraction()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		protected Button() { }

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}

		/// <summary>
		/// Unity's Button also presses on a submit event through ISubmitHandler, while this stub
		/// reacts to left pointer clicks only.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		protected Toggle() { }

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				m_Group = value;
				if (IsActive()) SetToggleGroup(m_Group, true);
			}
		}

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup oldGroup = m_Group;
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (setMemberValue) m_Group = newGroup;
			if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			if (newGroup != null && newGroup != oldGroup && isOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		/// <summary>Changes the state; a group keeps one toggle on unless it allows switching off. The event fires only on a change.</summary>
		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			// Unlike Unity's Toggle, no checkmark graphic is shown or hidden here.
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		void InternalToggle()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			InternalToggle();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		[NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();

		protected ToggleGroup() { }

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		void ValidateToggleIsInGroup(Toggle toggle)
		{
			if (toggle == null || !m_Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
		}

		/// <summary>Switches every other toggle of the group off.</summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			ValidateToggleIsInGroup(toggle);
			for (int i = 0; i < m_Toggles.Count; i++)
			{
				if (m_Toggles[i] == toggle) continue;
				m_Toggles[i].isOn = false;
			}
		}

		public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
		public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		public bool AnyTogglesOn() { return m_Toggles.Find(x => x.isOn) != null; }

		public void SetAllTogglesOff()
		{
			bool oldAllowSwitchOff = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			for (int i = 0; i < m_Toggles.Count; i++) m_Toggles[i].isOn = false;
			m_AllowSwitchOff = oldAllowSwitchOff;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue = 0f;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		protected Slider() { }

		public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public virtual float value
		{
			get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers) newValue = Mathf.Round(newValue);
			return newValue;
		}

		protected virtual void Set(float input) { Set(input, true); }

		/// <summary>Clamps to [minValue, maxValue] (rounded with wholeNumbers); onValueChanged fires only on a change.</summary>
		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue) return;
			// Only the value is stored. Unity's Slider also moves its fill and handle here and
			// takes values from pointer drags, which this stub lacks.
			m_Value = newValue;
			if (sendCallback) m_OnValueChanged.Invoke(newValue);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Scrollbar : Selectable
	{
		/// <summary>
		/// Unity's Scrollbar has a value, size and handle, while this one is a bare Selectable.
		/// </summary>
		protected Scrollbar() { }
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] protected string m_Text = "";

		[NonSerialized] bool m_AllowInput;

		protected InputField() { }

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

		/// <summary>Sets the text (cut to characterLimit); onValueChanged fires on a change, and the label shows it.</summary>
		public string text
		{
			get { return m_Text; }
			set
			{
				if (value == null) value = "";
				value = value.Replace("\0", string.Empty);
				// Newlines and tabs are kept. Unity's InputField strips them here for its default
				// single-line type and applies any character validation.
				if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
				if (m_Text == value) return;
				m_Text = value;
				m_OnValueChanged.Invoke(m_Text);
				UpdateLabel();
			}
		}

		public void ForceLabelUpdate() { UpdateLabel(); }

		void UpdateLabel()
		{
			if (m_TextComponent != null) m_TextComponent.text = m_Text;
			if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		/// <summary>Focuses the field for typing.</summary>
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			// Input is allowed at once, even with no text component. Unity's InputField returns
			// early without a text component and font, and activates on its next update.
			m_AllowInput = true;
		}

		/// <summary>Ends the edit: onEndEdit gets the text if the field was focused.</summary>
		public void DeactivateInputField()
		{
			if (!m_AllowInput) return;
			m_AllowInput = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			m_AllowInput = false;
			base.OnDisable();
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		[NonSerialized] Vector2 m_Velocity;

		protected ScrollRect() { }

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public void StopMovement() { m_Velocity = Vector2.zero; }

		RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

		/// <summary>The content's extent on one axis in the view's space (content pivot at its anchored position).</summary>
		void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
		{
			Rect view = viewRect.rect;
			viewMin = axis == 0 ? view.xMin : view.yMin;
			viewSize = axis == 0 ? view.width : view.height;
			Rect c = m_Content.rect;
			Vector3 scale = m_Content.localScale;
			Vector3 local = viewRect.InverseTransformPoint(m_Content.position);
			contentMin = axis == 0 ? local.x + c.xMin * scale.x : local.y + c.yMin * scale.y;
			contentSize = axis == 0 ? c.width * scale.x : c.height * scale.y;
			// Content smaller than the view is treated as filling it from where it sits, as Unity does.
			if (contentSize < viewSize)
			{
				float pivot = axis == 0 ? m_Content.pivot.x : m_Content.pivot.y;
				contentMin -= (viewSize - contentSize) * pivot;
				contentSize = viewSize;
			}
		}

		float GetNormalized(int axis)
		{
			if (m_Content == null) return 0f;
			Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
			if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		void SetNormalized(float value, int axis)
		{
			if (m_Content == null) return;
			Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
			float hiddenLength = contentSize - viewSize;
			float contentBoundsMinPosition = viewMin - value * hiddenLength;
			Vector2 anchored = m_Content.anchoredPosition;
			float newAnchored = (axis == 0 ? anchored.x : anchored.y) + contentBoundsMinPosition - contentMin;
			if (Mathf.Abs((axis == 0 ? anchored.x : anchored.y) - newAnchored) <= 0.01f) return;
			if (axis == 0) anchored.x = newAnchored; else anchored.y = newAnchored;
			m_Content.anchoredPosition = anchored;
			// Both axes' velocity is zeroed and onValueChanged fires at once. Unity zeroes only
			// this axis and raises the event from LateUpdate. With no drag handling or per-frame
			// update here, velocity never moves the content.
			m_Velocity = Vector2.zero;
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}
	}
}
