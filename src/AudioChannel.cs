/*
 * Scales its AudioSource volume by the music or effects preference, and applies it again whenever
 * AudioPreferences.Changed fires while enabled.
 */
using UnityEngine;

namespace CosmicIntern
{
    [RequireComponent(typeof(AudioSource))]
    public sealed class AudioChannel : MonoBehaviour
    {
        public SoundCategory category = SoundCategory.Effects;
        AudioSource source;
        /// <summary>
        /// The source's own volume is captured once in Awake, so repeated Apply calls multiply from
        /// it instead of compounding.
        /// </summary>
        float baseVolume;

        void Awake()
        {
            source = GetComponent<AudioSource>();
            baseVolume = source.volume;
        }

        void OnEnable()
        {
            AudioPreferences.Changed += Apply;
            Apply();
        }

        void OnDisable() { AudioPreferences.Changed -= Apply; }

        public void Apply()
        {
            if (!source) return;
            // Any category other than Music uses the effects level.
            source.volume = baseVolume * (category == SoundCategory.Music ? AudioPreferences.Music : AudioPreferences.Effects);
        }
    }
}
