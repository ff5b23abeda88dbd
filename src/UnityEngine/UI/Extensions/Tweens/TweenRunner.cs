/*
 * Runs one struct tween at a time as a coroutine on a host MonoBehaviour set through Init; without
 * Init, StartTween does nothing. Starting a tween stops the previous one.
 */
using UnityEngine;
using System.Collections;

namespace UnityEngine.UI.Extensions.Tweens {
    internal class TweenRunner<T>
        where T : struct, ITweenValue {
        protected MonoBehaviour m_CoroutineContainer;
        protected IEnumerator m_Tween;

        // utility function for starting the tween
        private static IEnumerator Start(T tweenInfo) {
            if (!tweenInfo.ValidTarget()) yield break;

            var elapsedTime = 0.0f;
            while (elapsedTime < tweenInfo.duration) {
                elapsedTime += tweenInfo.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                var percentage = Mathf.Clamp01(elapsedTime / tweenInfo.duration);
                tweenInfo.TweenValue(percentage);
                yield return null;
            }
            tweenInfo.TweenValue(1.0f);
            tweenInfo.Finished();
        }

        public void Init(MonoBehaviour coroutineContainer) {
            m_CoroutineContainer = coroutineContainer;
        }

        public void StartTween(T info) {
            if (m_CoroutineContainer == null) {
                return;
            }

            // destroy old tween
            if (m_Tween != null) {
                m_CoroutineContainer.StopCoroutine(m_Tween);
                m_Tween = null;
            }

            // An inactive GameObject cannot run coroutines, so the value jumps to its end instead;
            // Finished is not called on this path.
            if (!m_CoroutineContainer.gameObject.activeInHierarchy) {
                // if the gameobject is not active force the tween to finish before we start
                info.TweenValue(1.0f);
                return;
            }

            m_Tween = Start(info);
            m_CoroutineContainer.StartCoroutine(m_Tween);
        }
    }
}
