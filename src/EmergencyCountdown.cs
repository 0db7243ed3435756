namespace CosmicIntern
{
    using System;
    using UnityEngine;

    /// <summary>
    /// A named countdown that raises <see cref="Expired"/> once when it runs out.
    /// </summary>
    public sealed class EmergencyCountdown
    {
        public EmergencyCountdown(string name, float seconds)
        {
            this.Name = name;
            this.Remaining = seconds;
            // A non-positive duration never runs and never raises Expired.
            this.Running = seconds > 0F;
        }

        public event Action Expired;

        public string Name { get; }
        public float Remaining { get; private set; }
        public bool Running { get; private set; }

        /// <summary>Stops the clock without raising the expiry.</summary>
        public void Stop()
        {
            this.Running = false;
        }

        /// <summary>Advances the clock and reports expiry exactly once.</summary>
        public void Tick(float delta)
        {
            if (!this.Running)
            {
                return;
            }

            // Clamped at zero so Remaining never reads negative after a large delta.
            this.Remaining = Mathf.Max(0F, this.Remaining - delta);
            if (this.Remaining > 0F)
            {
                return;
            }

            // Running is cleared before invoking, so a handler re-entering Tick cannot fire
            // Expired twice.
            this.Running = false;
            this.Expired?.Invoke();
        }
    }
}
