/*
 * Counts Remaining down from duration in scaled time once Begin runs, and RemoveSeconds takes
 * extra time off. Either way, reaching zero calls game.SelfDestructExpired. Calling Begin while
 * running does not reset the count; after Stop, a later Begin starts again from the full duration.
 */
using UnityEngine;

namespace CosmicIntern
{
    /// <summary>
    /// Self-destruct countdown. Ends the run when it reaches zero.
    /// </summary>
    public class SelfDestructTimer : MonoBehaviour
    {
        public GameManager game;
        [Min(1f)] public float duration = 300f;

        public float Remaining { get; private set; }
        public bool Running { get; private set; }

        void Awake() => Remaining = duration;

        public void Begin()
        {
            // A second Begin during a countdown is ignored, so the remaining time is kept.
            if (!Running)
            {
                Remaining = duration;
                Running = true;
            }
        }

        public void Stop() => Running = false;

        public void RemoveSeconds(float seconds)
        {
            if (!Running || game.Ended) return;
            // Negative amounts are treated as zero, and Remaining never drops below zero.
            Remaining = Mathf.Max(0f, Remaining - Mathf.Max(0f, seconds));
            if (Remaining <= 0f) game.SelfDestructExpired();
        }

        void Update()
        {
            if (!Running || game.Ended) return;
            // Uses scaled time, so the countdown pauses whenever Time.timeScale is zero.
            Remaining = Mathf.Max(0f, Remaining - Time.deltaTime);
            if (Remaining <= 0f) game.SelfDestructExpired();
        }
    }
}
