/*
 * Stores master, music and effects volumes in PlayerPrefs, with defaults of 0.8, 0.7 and 0.9. Set
 * clamps and writes one channel. Apply then pushes master to the global listener volume and raises
 * Changed so each AudioChannel rescales. Values reach disk only when Save is called.
 */
using System;
using UnityEngine;

namespace CosmicIntern
{
    public static class AudioPreferences
    {
        public static event Action Changed;

        public static float Master { get { return PlayerPrefs.GetFloat("CosmicIntern.audio.master", 0.8f); } }
        public static float Music { get { return PlayerPrefs.GetFloat("CosmicIntern.audio.music", 0.7f); } }
        public static float Effects { get { return PlayerPrefs.GetFloat("CosmicIntern.audio.effects", 0.9f); } }

        /// <summary>
        /// channel is appended to the key prefix, so only "master", "music" or "effects" reach the
        /// getters; the value is clamped to 0..1.
        /// </summary>
        public static void Set(string channel, float value)
        {
            PlayerPrefs.SetFloat("CosmicIntern.audio." + channel, Mathf.Clamp01(value));
            Apply();
        }

        public static void Apply()
        {
            AudioListener.volume = Master;
            Changed?.Invoke();
        }

        public static void Save() { PlayerPrefs.Save(); }

        /// <summary>
        /// Clears subscribers when subsystems register, so handlers from an earlier play session do
        /// not carry over.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetEvents() { Changed = null; }
    }
}
