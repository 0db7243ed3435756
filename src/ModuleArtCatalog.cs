/*
 * A catalog asset maps each SystemId to a sprite, an emission sprite and material, and a light
 * colour; ModuleArtwork applies the matching entry to a RepairModule's renderers and lights.
 * ModuleArtwork also runs in edit mode and reapplies whenever the module's system or the assigned
 * catalog changes, but animates its lights from the ship's fault state only during play. With no
 * catalog or no matching entry it shows the fallback sprite, colour and scale and switches the
 * emission and lamp off.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CosmicIntern
{
    [CreateAssetMenu(menuName = "Cosmic Intern/Module art catalog")]
    public sealed class ModuleArtCatalog : ScriptableObject
    {
        [System.Serializable]
        public sealed class Entry
        {
            public SystemId system;
            public Sprite sprite;
            public Sprite emission;
            public Material emissionMaterial;
            public Color lightColor = new Color(1f, .8f, .35f);
        }

        public Entry[] entries;
        public Material defaultEmissionMaterial;

        public Entry Find(SystemId system)
        {
            // The first entry with a matching system wins; a null array or no match returns null.
            if (entries != null) foreach (Entry entry in entries) if (entry.system == system) return entry;
            return null;
        }
    }

    [ExecuteAlways]
    [RequireComponent(typeof(RepairModule))]
    public sealed class ModuleArtwork : MonoBehaviour
    {
        public ModuleArtCatalog catalog;
        public SpriteRenderer artwork;
        public SpriteRenderer emission;
        public Light2D lampLight;
        public Light2D alarmLight;
        public Sprite fallbackSprite;
        public Color fallbackColor = Color.white;
        public Vector3 fallbackScale = Vector3.one;
        private RepairModule module;
        private ModuleArtCatalog.Entry entry;
        /// <summary>
        /// These remember what the last Apply used so Update can notice a changed system or
        /// catalog.
        /// </summary>
        private SystemId appliedSystem;
        private ModuleArtCatalog appliedCatalog;
        private bool applied;

        private void OnEnable() { Apply(); }

        public void Apply()
        {
            if (!module) module = GetComponent<RepairModule>();
            // Returning before applied is set means Update calls Apply again every frame until the
            // renderers and lamp are assigned.
            if (!artwork || !emission || !lampLight) return;

            entry = catalog ? catalog.Find(module.system) : null;
            appliedSystem = module.system;
            appliedCatalog = catalog;
            applied = true;
            artwork.sprite = entry != null ? entry.sprite : fallbackSprite;
            artwork.color = entry != null ? Color.white : fallbackColor;
            artwork.transform.localScale = entry != null ? Vector3.one : fallbackScale;
            emission.sprite = entry != null ? entry.emission : null;
            // If neither the entry nor the catalog supplies a material, the emission renderer
            // keeps whatever material it already had.
            if (entry != null && entry.emissionMaterial) emission.sharedMaterial = entry.emissionMaterial;
            else if (catalog && catalog.defaultEmissionMaterial) emission.sharedMaterial = catalog.defaultEmissionMaterial;
            emission.enabled = entry != null;
            lampLight.enabled = entry != null;
            UpdateLights();
        }

        private void Update()
        {
            if (!applied || !module || appliedSystem != module.system || appliedCatalog != catalog)
                Apply();
            // Edit-mode flickering would create endless scene dirtying and performance cost.
            if (Application.isPlaying) UpdateLights();
        }

        private void UpdateLights()
        {
            if (!module) return;
            ShipSystemsController systems = module.systems;
            // In edit mode or without a systems controller every fault flag is false, so only
            // static lamp values are shown.
            bool inPlay = Application.isPlaying && systems;
            bool powerFault = inPlay && systems.IsActive(SystemId.Power);
            bool faulty = inPlay && systems.IsActive(module.system);
            bool cargoGone = inPlay && module.system == SystemId.CargoJettison && systems.game && systems.game.CargoLost;
            float now = Application.isPlaying ? Time.time : 0f;

            if (alarmLight)
            {
                // The alarm needs a running game that hasn't ended, and stays off for the cargo
                // module once its cargo is lost.
                bool alarm = faulty && systems.game && !systems.game.Ended && !cargoGone;
                alarmLight.enabled = alarm;
                alarmLight.color = new Color(1f, .025f, .01f);
                // Cubing the 0-to-1 pulse makes short peaks, so intensity swings from 0.15 to
                // 1.25; in edit mode now is 0, giving a fixed pulse of 0.5 and no rotation.
                float pulse = 0.5f + 0.5f * Mathf.Sin(now * 7);
                alarmLight.intensity = alarm ? 0.15f + 1.1f * Mathf.Pow(pulse, 3) : 0;
                alarmLight.transform.localRotation = Quaternion.Euler(0, 0, -now * 125f);
            }
            if (entry == null || !emission || !lampLight) return;

            // A faulty module flickers between 0.30 and 1.0, while a healthy one only breathes
            // between 0.92 and 1.0.
            float baseLamp = faulty ? 0.65f + 0.35f * Mathf.Sin(now * 5f) : 0.96f + 0.04f * Mathf.Sin(now * 2f);
            // Priority: lost cargo first, then a power fault (dimmed to 22%), then the plain lamp value.
            float intensity = cargoGone ? 0.06f : powerFault ? 0.22f * baseLamp : baseLamp;
            // Emission alpha is 80% and light intensity 38% of the chosen value, so a power fault
            // at a base of 1.0 gives alpha 0.176 and light 0.0836.
            emission.color = faulty ? new Color(1, .18f, .1f, intensity * .8f) : new Color(1, 1, 1, intensity * .8f);
            lampLight.color = entry.lightColor;
            lampLight.intensity = intensity * 0.38f;
        }
    }
}
