using UnityEngine;

namespace CosmicIntern
{
    /// One of a few alternative appearances for a sprite (for instance one of
    /// four crew members). Only the chosen variant is active, so the other
    /// sprites do not draw on top of it.
    [ExecuteAlways]
    public sealed class CrewAppearance : MonoBehaviour
    {
        [Range(0, 3)] public int variant;
        public GameObject[] variants;
        int appliedVariant = -1;
        void OnEnable() => Apply();
        /// <summary>
        /// Checking every frame, in the editor too, picks up changes made in the inspector.
        /// </summary>
        void Update() { if (appliedVariant != variant) Apply(); }
        public void Apply()
        {
            if (variants == null || variants.Length == 0) return;
            // Clamping keeps the index valid when fewer than four variants are assigned.
            variant = Mathf.Clamp(variant, 0, variants.Length - 1);
            for (int i = 0; i < variants.Length; i++)
                if (variants[i] && variants[i].activeSelf != (i == variant)) variants[i].SetActive(i == variant);
            appliedVariant = variant;
        }
    }
}
