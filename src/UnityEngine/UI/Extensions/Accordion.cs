/*
 * Holds the transition settings for an accordion group, instant or tweened plus a duration that
 * defaults to 0.3, while layout, size fitting and toggle grouping come from the required
 * components.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions {
    /// <summary>
    /// Unity adds these components when Accordion is added and blocks removing them while it stays.
    /// </summary>
    [RequireComponent(typeof(VerticalLayoutGroup))]
    [RequireComponent(typeof(ContentSizeFitter))]
    [RequireComponent(typeof(ToggleGroup))]
    [AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
    public class Accordion : MonoBehaviour {
        [SerializeField] private Transition m_Transition = Transition.Instant;

        [SerializeField] private float m_TransitionDuration = 0.3f;

        public enum Transition {
            Instant,
            Tween
        }

        /// <summary>
        /// Transition
        /// </summary>
        public Transition transition {
            get { return m_Transition; }
            set { m_Transition = value; }
        }
        /// <summary>
        /// TransitionDuration
        /// </summary>
        public float transitionDuration {
            get { return m_TransitionDuration; }
            set { m_TransitionDuration = value; }
        }
    }
}
