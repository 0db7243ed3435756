/*
 * Smoothly follows a target in x and y at a fixed z of -10, and adds a sum-of-sines shake scaled
 * by shakeStrength.
 */
using UnityEngine;

namespace CosmicIntern
{
    public class CameraFollow : MonoBehaviour
    {
        public Transform target;
        public float smoothing = 9f;
        public float shakeFrequency = 18f;
        [HideInInspector] public float shakeStrength;
        Vector3 previousShake;

        void LateUpdate()
        {
            if (!target) return;
            Vector3 goal = new Vector3(target.position.x, target.position.y, -10f);
            // Last frame's shake is removed first so it does not feed into the follow. The
            // exponential factor keeps smoothing independent of frame rate: smoothing 9 at 60 fps
            // closes about 14% of the gap each frame.
            Vector3 follow = Vector3.Lerp(transform.position - previousShake, goal, 1f - Mathf.Exp(-smoothing * Time.deltaTime));
            float t = Time.time * shakeFrequency;
            // Unrelated frequency ratios make the offset look irregular; each axis stays within
            // ±shakeStrength.
            previousShake = new Vector3(
                Mathf.Sin(t * 1.17f) * 0.65f + Mathf.Sin(t * 2.31f) * 0.35f,
                Mathf.Sin(t * 1.73f + 2f) * 0.65f + Mathf.Sin(t * 2.83f) * 0.35f,
                0f) * shakeStrength;
            transform.position = follow + previousShake;
        }

        void OnDisable()
        {
            // Removes the current offset so the camera rests on its follow position while
            // disabled.
            transform.position -= previousShake;
            previousShake = Vector3.zero;
        }
    }
}
