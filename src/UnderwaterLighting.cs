using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CosmicIntern
{
    [ExecuteAlways]
    public sealed class UnderwaterLighting : MonoBehaviour
    {
        static readonly int Water = Shader.PropertyToID("_CosmicUnderwater");
        [Range(0f, 2f)] public float cabinIntensity = .48f;
        [Range(0f, 1f)] public float causticStrength = 1f;
        [Min(0f)] public float waterSpeed = 1f;
        public ShipSystemsController systems;
        public Light2D[] cabinLights;

        void OnEnable() => Update();

        void Update()
        {
            // In edit mode no fault counts as active, so the editor preview always shows the
            // look with neither fault.
            bool play = Application.isPlaying && systems;
            bool powerFault = play && systems.IsActive(SystemId.Power), lightsFault = play && systems.IsActive(SystemId.Lights);
            float t = Application.isPlaying ? Time.time : Time.realtimeSinceStartup;
            // x is the caustic strength, y the animated time, and z is 1 only while neither the power
            // nor the lights fault is active.
            Shader.SetGlobalVector(Water, new Vector4((powerFault || lightsFault) ? 0f : causticStrength, t * waterSpeed, (powerFault || lightsFault) ? 0 : 1, 0f));
            if (cabinLights == null) return;
            for (int i = 0; i < cabinLights.Length; i++)
            {
                Light2D light = cabinLights[i]; if (!light) continue;
                light.intensity = (powerFault || lightsFault) ? 0f : cabinIntensity;
                // Intensity is already zero while either fault is active, so the colour only shows
                // while neither is.
                light.color = powerFault ? new Color(.35f, .55f, .7f) : new Color(.5f, .8f, 1f);
            }
        }

        void OnDisable()
        {
            // Clears the global value so other materials stop drawing caustics once this is
            // disabled.
            Shader.SetGlobalVector(Water, Vector4.zero);
        }
    }
}
