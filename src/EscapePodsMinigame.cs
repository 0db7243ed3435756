namespace CosmicIntern
{
    using UnityEngine;
    using UnityEngine.InputSystem;
    using UnityEngine.UI;

    /// <summary>
    /// Repeatedly launches escape pods when a rotating radar sweep reaches a hidden sector.
    /// </summary>
    public class EscapePodsMinigame : ShipMinigame
    {
        /// <summary>Number of successful launches required to complete the exercise.</summary>
        [Min(1F)] public int requiredLaunches = 10;

        /// <summary>Starting sector positions in degrees; subsequent sectors jump to new random angles.</summary>
        [Tooltip("Starting sector positions (degrees); after that sectors jump to random spots.")]
        public float[] sectorAngles = { 80f, 220f, 330f };

        /// <summary>Needle angular speed in degrees per second.</summary>
        [Tooltip("Needle speed (degrees per second), cycling through the list as hits add up.")]
        public float[] rotationSpeeds = { 150f, 170f, 190f, 210f };

        /// <summary>Angular width of the accepted target in degrees.</summary>
        [Range(10f, 120f)] public float sectorWidth = 32f;

        /// <summary>Minimum angular separation between the needle and a newly placed sector.</summary>
        [Min(0f)] [Tooltip("Minimum angle between the needle and a newly placed sector.")]
        public float newSectorClearance = 70f;

        /// <summary>Needle that rotates between launch attempts.</summary>
        public RectTransform launchLine;

        /// <summary>Radar ticks lit for the current target sector.</summary>
        public Image[] radarTicks;

        /// <summary>Bright target-sector tick colour.</summary>
        [Tooltip("Target sector ticks: bright and large; the rest dim and small, so the zone stands out on the CRT.")]
        public Color targetColor = new Color(0.45f, 1f, 0.35f);

        /// <summary>Dim off-target tick colour.</summary>
        [Tooltip("Target sector ticks: bright and large; the rest dim and small, so the zone stands out on the CRT.")]
        public Color idleColor = new Color(0.1f, 0.22f, 0.14f, 0.8f);

        /// <summary>Target-sector tick size (px).</summary>
        public Vector2 targetTickSize = new Vector2(13f, 40f);

        /// <summary>Off-target tick size (px).</summary>
        public Vector2 idleTickSize = new Vector2(5f, 14f);

        private int launched;
        private int direction;
        private float angle;
        private float sector;

        /// <summary>Pods launch with a single key press.</summary>
        protected override Key[] Keys
        {
            get { return new[] { Key.Space }; }
        }

        protected override void ResetAttempt()
        {
            foreach (var tick in this.radarTicks)
            {
                tick.material = null;
            }

            // Restore the needle's default material and tint.
            var image = this.launchLine.GetComponent<Image>();
            if (image)
            {
                image.material = null;
                image.color = Color.white;
            }

            this.instruction.text = Loc.F("pods.instruction", this.requiredLaunches);
            this.launched = 0;
            this.angle = 0f;
            this.direction = 1;
            this.sector = this.sectorAngles.Length != 0 ? this.sectorAngles[0] : 90f;
            this.launchLine.localRotation = Quaternion.identity;
            this.Refresh();
        }

        protected override void Tick(float dt)
        {
            // Each launch moves to the next speed in the list, wrapping around, and Repeat keeps
            // the angle in [0,360).
            this.angle = Mathf.Repeat(this.angle + this.direction * this.rotationSpeeds[this.launched % this.rotationSpeeds.Length] * dt, 360f);
            // Negated so a positive angle sweeps clockwise on screen.
            this.launchLine.localRotation = Quaternion.Euler(0f, 0f, -this.angle);
        }

        /// <summary>Launches only when the needle overlaps the active target sector.</summary>
        protected override void HandleKey(Key key)
        {
            // DeltaAngle handles wrap-around, so a sector at 350° still accepts a needle at 5°.
            if (Mathf.Abs(Mathf.DeltaAngle(this.angle, this.sector)) > this.sectorWidth / 2f)
            {
                this.Fail();
                return;
            }

            this.launched++;
            if (this.launched >= this.requiredLaunches)
            {
                this.Succeed();
                return;
            }

            // Each hit reverses the sweep direction.
            this.direction = -this.direction;
            do
            {
                // Rerolls until the sector lies at least newSectorClearance from the needle. A
                // clearance above 180° could never be met, and the loop would never end.
                this.sector = Random.Range(0f, 360f);
            }
            while (Mathf.Abs(Mathf.DeltaAngle(this.angle, this.sector)) < this.newSectorClearance);

            this.Refresh();
        }

        private void Refresh()
        {
            for (var i = 0; i < this.radarTicks.Length; i++)
            {
                // Tick i sits at i·360/n degrees. With 12 ticks and a 32° width, only the ticks
                // within 16° of the sector light.
                var on = Mathf.Abs(Mathf.DeltaAngle(i * 360f / this.radarTicks.Length, this.sector)) <= this.sectorWidth / 2f;
                this.radarTicks[i].color = on ? this.targetColor : this.idleColor;
                this.radarTicks[i].rectTransform.sizeDelta = on ? this.targetTickSize : this.idleTickSize;
            }

            this.status.text = Loc.F("pods.status", this.launched, this.requiredLaunches);
        }
    }
}
