/*
 * Keeps a 2D light matching a sprite's colour each late frame, with intensity 0.3 times the
 * colour's strongest channel.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CosmicIntern
{
    public sealed class StatusIndicatorLight : MonoBehaviour
    {
        public SpriteRenderer indicator;
        public Light2D indicatorLight;

        void LateUpdate()
        {
            if (!indicator || !indicatorLight)
            {
                return;
            }

            indicatorLight.color = indicator.color;
            // A strongest channel of 0.5 gives intensity 0.15.
            indicatorLight.intensity = 0.3f * indicator.color.maxColorComponent;
        }
    }
}
