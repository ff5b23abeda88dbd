/*
 * A drag-controlled horizontal slider with joystick-style output. Pointer drags set an axis whose
 * y is always 0 and whose x is scaled so the rect's half-width maps to 1. The value is clamped to
 * magnitude 1, and the handle graphic moves to match. When released, the value springs back to
 * zero unless rememberValue is set. Listeners of OnValueChange receive x, or 0 inside the dead
 * zone.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Joystick - HorizontalSlider", 36)]
    [RequireComponent(typeof(RectTransform))]
    public class HorizontalSlider : UIBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
        [System.Serializable]
        public class JoystickMoveEvent : UnityEvent<float> { }

#pragma warning disable 108,114
        [Tooltip("How fast the joystick will go back to the center")]
        [SerializeField]
        private float _spring = 25f;

        [Tooltip("The graphic that will be moved around")]
        [SerializeField]
        private RectTransform _joystickGraphic;

        [Tooltip("How close to the center that the axis will be output as 0")]
        [SerializeField]
        private float _deadZone = .1f;

        [SerializeField]
        private Vector2 _axis;

        public bool rememberValue;
        public bool resetOnEnable;

        public JoystickMoveEvent OnValueChange;

        private RectTransform _rectTransform;

        private bool _isDragging;

        [HideInInspector]
        private bool dontCallEvent = false;

        public RectTransform JoystickGraphic { get { return _joystickGraphic; } set { _joystickGraphic = value; UpdateJoystickGraphic(); } }
        public float Spring { get { return _spring; } set { _spring = value; } }
        public float DeadZone { get { return _deadZone; } set { _deadZone = value; } }

        /// <summary>
        /// The current axis values. -1 to 1.
        /// </summary>
        public Vector2 JoystickAxis 
        { 
            // Applies the dead zone to the stored axis and returns only x.
            get 
            {
                //Clamps to deadZone
                Vector2 returnAxis = _axis.magnitude > _deadZone ? _axis : Vector2.zero;
                float currentReturnAxis = returnAxis.magnitude;
                return new Vector2(returnAxis.x, 0);
            } 
            set
            {
                SetAxis(value);
            }
        }

        /// <summary>
        /// RectTransform of this graphic. Cached for performance.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                if (!_rectTransform)
                {
                    _rectTransform = transform as RectTransform;
                }
                return _rectTransform;
            }
        }

        void OnEnable()
        {
            
            // Resetting goes through SetAxis, which also reports 0 to listeners and re-centres the
            // graphic.
            if(resetOnEnable)
            {
#pragma warning restore 108,114
                _axis = Vector2.zero;
                SetAxis(_axis);
            }    
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive())
            {
                return;
            }

            // Only selection and the drag flags change here; the axis is first set by OnDrag.
            EventSystem.current.SetSelectedGameObject(this.gameObject, eventData);
            Vector2 localAxis = transform.InverseTransformPoint(eventData.position);
            localAxis.x /= (rectTransform.sizeDelta.x * .5f);
            localAxis.y = 0;
            _isDragging = true;
            // Setting dontCallEvent stops Update from reporting again in a frame where a drag
            // event has already arrived.
            dontCallEvent = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _isDragging = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The local point is measured from the rect's pivot, so x reaches ±1 at the edges only
            // with a centred pivot. Example: width 200, pointer 50 right of centre, x = 0.5.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out _axis);

            _axis.x /= (rectTransform.sizeDelta.x * .5f);
            _axis.y = 0;
            SetAxis(_axis);
            dontCallEvent = true;
        }

        void OnDeselect()
        {
            _isDragging = false;
        }


        /// <summary>
        /// While a drag is held, the value is re-sent every frame in which no drag event set
        /// dontCallEvent.
        /// </summary>
        void Update()
        {
            if (_isDragging && !dontCallEvent)
                if (OnValueChange != null)
                    OnValueChange.Invoke(JoystickAxis.x);
        }

        void LateUpdate()
        {
            if (!_isDragging && !rememberValue)
            {
                if (_axis != Vector2.zero)
                {
                    // The step is capped at spring*(1/(spring*1.5)) = 2/3 of the remaining
                    // distance. With spring 25 at 60 fps it is about 0.42. Unscaled time keeps the
                    // return working while time is paused.
                    Vector2 axis = Vector2.Lerp(_axis, Vector2.zero, _spring * Mathf.Clamp(Time.unscaledDeltaTime, 0, (1 / (_spring * 1.5f))));
                    // Below magnitude 0.01 the value snaps to exactly zero, so the lerp does not
                    // run forever.
                    if (axis.sqrMagnitude <= .0001f)
                        axis = Vector2.zero;
                    SetAxis(axis);
                }
            }
            else if(!_isDragging && rememberValue)
            {
            }
            // The flag is cleared every frame, so suppression only lasts for the frame of a drag
            // event.
            dontCallEvent = false;
        }

        /// <summary>
        /// Sets the axis values of the joystick.
        /// </summary>
        public void SetAxis(Vector2 axis)
        {
            // Listeners get the dead-zone value, but the stored axis and the graphic keep the raw
            // value. With the dead zone at 0.1, x = 0.05 reports 0 while the handle still moves.
            _axis = Vector2.ClampMagnitude(axis, 1);
            Vector2 returnAxis = _axis.magnitude > _deadZone ? _axis : Vector2.zero;
            float currentReturnAxis = returnAxis.magnitude;
            if(!dontCallEvent)
                if (OnValueChange != null)
                    OnValueChange.Invoke(returnAxis.x);

            UpdateJoystickGraphic();
        }

        /// <summary>
        /// Updates the joystick graphic.
        /// </summary>
        private void UpdateJoystickGraphic()
        {
            if (_joystickGraphic)
            {
                // The offset uses the larger rect side: for a 200×50 rect, an axis of 1 places the
                // handle 100 units from the centre.
                _joystickGraphic.localPosition = _axis * Mathf.Max(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y) * .5f;
            }
        }

    }
}
