/*
 * Fades and scales its object in each time it is enabled, over duration seconds of unscaled time,
 * so it still plays when Time.timeScale is zero.
 */
using UnityEngine;

namespace CosmicIntern
{
    [RequireComponent(typeof(CanvasGroup))]
    public sealed class PopupEase : MonoBehaviour
    {
        public float duration = 0.24f;
        CanvasGroup group;
        float elapsed;

        void OnEnable()
        {
            group = GetComponent<CanvasGroup>();
            elapsed = 0f;
            Apply(0f);
        }

        void Update()
        {
            elapsed += Time.unscaledDeltaTime;
            float t = Mathf.Clamp01(elapsed / Mathf.Max(0.01f, duration));
            // Smoothstep easing: progress starts and ends slowly, and t = 0.5 still maps to 0.5.
            Apply(t * t * (3f - 2f * t));
        }

        void Apply(float t)
        {
            transform.localScale = Vector3.one * Mathf.Lerp(0.92f, 1f, t);
            group.alpha = t;
            // The popup only catches clicks once it is almost fully visible.
            group.blocksRaycasts = t > 0.95f;
        }
    }
}
