/*
 * Mirrors active faults onto the scene each frame. A Power or Lights fault dims the global light
 * and turns on the player's light, fire suppression shows foam, and the escape-pod, detach and
 * cargo faults show their warning objects with pulsing indicator sprites. Cargo contents hide once
 * cargo is lost.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CosmicIntern
{
    public class ShipVisualEffects : MonoBehaviour
    {
        public ShipSystemsController systems;
        public Light2D globalLight, playerLight;
        public GameObject foam;
        public float normalLight = 1;
        public float localVisibilityRadius = 3;
        public float lightsFaultIntensity, powerFaultIntensity;
        public float powerVisibilityRadius = 2.2f;
        [Header("Replaceable world warning visuals")]
        public GameObject escapePodWarning, sectionDetachWarning, cargoWarning, cargoContents;
        public Color preparationColor = new Color(1, .6f, .15f), criticalColor = new Color(1, .15f, .2f);
        public float warningPulseSpeed = 5;
        public SpriteRenderer[] podIndicators, detachIndicators, cargoIndicators;

        void Update()
        {
            bool powerFault = systems.IsActive(SystemId.Power), lightsFault = systems.IsActive(SystemId.Lights);
            // Power takes precedence over Lights for both the global intensity and the smaller
            // player light radius.
            globalLight.intensity = powerFault ? powerFaultIntensity : lightsFault ? lightsFaultIntensity : normalLight;
            playerLight.enabled = powerFault || lightsFault;
            playerLight.pointLightOuterRadius = powerFault ? powerVisibilityRadius : localVisibilityRadius;
            foam.SetActive(systems.IsActive(SystemId.FireSuppression));
            Warning(escapePodWarning, podIndicators, SystemId.EscapePods, preparationColor);
            Warning(sectionDetachWarning, detachIndicators, SystemId.MainSectionDetach, criticalColor);
            Warning(cargoWarning, cargoIndicators, SystemId.CargoJettison, preparationColor);
            if (cargoContents) cargoContents.SetActive(!systems.game.CargoLost);
        }

        void Warning(GameObject visual, SpriteRenderer[] indicators, SystemId system, Color color)
        {
            if (!visual) return;
            // Warnings hide once the game has ended, even if the fault is still active.
            bool show = !systems.game.Ended && systems.IsActive(system);
            visual.SetActive(show);
            if (!show || indicators == null) return;
            // Pulse runs from 0.5 to 1, so indicators never go fully dark; only RGB is scaled, and
            // color is a struct argument, so the configured field keeps its value.
            float pulse = .5f + .5f * Mathf.Abs(Mathf.Sin(Time.time * warningPulseSpeed));
            color.r *= pulse; color.g *= pulse; color.b *= pulse;
            foreach (var indicator in indicators)
                if (indicator) indicator.color = color;
        }
    }
}
