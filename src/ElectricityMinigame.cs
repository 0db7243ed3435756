namespace CosmicIntern
{
    using System;
    using UnityEngine;
    using UnityEngine.InputSystem;
    using UnityEngine.UI;

    /// <summary>
    /// A power draw profile: a baseline plus the contribution of each of four circuit channels.
    /// </summary>
    [Serializable]
    public class PowerConfiguration
    {
        /// <summary>Baseline draw before channels are added.</summary>
        public float baseline = 24f;

        /// <summary>Signed contribution of each of the four channels.</summary>
        public float[] channels = { 12f, 22f, -28f, 55f };
    }

    /// <summary>Power-grid repair puzzle with weighted toggles and a stability timer.</summary>
    public class ElectricityMinigame : ShipMinigame
    {
        /// <summary>Randomly selected draw profile; each one defines different channel weights.</summary>
        public PowerConfiguration[] configurations = { new PowerConfiguration() };

        /// <summary>Draw at or below this value trips a brownout and fails the repair.</summary>
        public float brownoutThreshold = 10f;

        /// <summary>Draw at or above this value overloads the grid and fails the repair.</summary>
        public float overloadThreshold = 90f;

        /// <summary>Lower edge of the stable band in which the stability timer accumulates.</summary>
        public float normalMin = 48f;

        /// <summary>Upper edge of the stable band in which the stability timer accumulates.</summary>
        public float normalMax = 58f;

        /// <summary>How long the draw must remain inside the band to win.</summary>
        [Min(.1F)] public float stableSeconds = 1f;

        /// <summary>Indicator travel (px) across the full 0-100 scale.</summary>
        public float scaleWidth = 640f;

        /// <summary>Indicator shown at the current draw percentage.</summary>
        public RectTransform indicator;

        /// <summary>Green band marker for the stable range.</summary>
        public RectTransform normalZone;

        /// <summary>Brownout danger zone.</summary>
        public RectTransform lowZone;

        /// <summary>Overload danger zone.</summary>
        public RectTransform highZone;

        /// <summary>The four channel toggle buttons.</summary>
        public Button[] channels;
        private readonly bool[] on = new bool[4];
        private PowerConfiguration configuration;
        private float draw;
        private float stable;

        private void Awake()
        {
            for (var i = 0; i < 4; i++)
            {
                var index = i;
                // Copies the loop variable so each listener keeps its own index rather than the
                // final value of i.
                this.channels[i].onClick.AddListener(delegate { this.Toggle(index); });
            }
        }

        /// <summary>Selects a profile, clears all channels, and renders the target zones.</summary>
        protected override void ResetAttempt()
        {
            // The instruction is rewritten with the localized text on each reset.
            this.instruction.text = Loc.F("power.instruction", this.stableSeconds.ToString("0.#"));
            // An empty configurations array would make Range return 0, and the indexing here would
            // throw.
            this.configuration = this.configurations[UnityEngine.Random.Range(0, this.configurations.Length)];
            Array.Clear(this.on, 0, this.on.Length);
            this.stable = 0f;
            // Zones are placed on a 0-100 scale centred at x=0. For example, band 48-58 at 640 px
            // is 64 px wide, centred at +19.2.
            Zone(this.normalZone, this.normalMin, this.normalMax);
            Zone(this.lowZone, 0f, this.brownoutThreshold);
            Zone(this.highZone, this.overloadThreshold, 100f);
            this.Refresh();
        }

        private void Zone(RectTransform zone, float min, float max)
        {
            zone.sizeDelta = new Vector2((max - min) * this.scaleWidth / 100f, zone.sizeDelta.y);
            zone.anchoredPosition = new Vector2(((min + max) * .5f / 100f - .5f) * this.scaleWidth, 0f);
        }

        /// <summary>Flips one channel, recomputes the draw, and resets stability progress.</summary>
        public void Toggle(int index)
        {
            if (!this.Playing)
            {
                return;
            }

            this.on[index] = !this.on[index];
            // Any toggle restarts the stability clock, even one that stays in the band.
            this.stable = 0f;
            this.Refresh();
            // Failure is checked only on a toggle, since the draw changes nowhere else.
            if (this.draw <= this.brownoutThreshold || this.draw >= this.overloadThreshold)
            {
                this.status.text = Loc.T(this.draw <= this.brownoutThreshold ? "power.brownout" : "power.overload");
                this.status.color = Bad;
                this.Fail();
            }
        }

        private void Refresh()
        {
            // With the default profile and all channels on, the draw is 24+12+22-28+55 = 85.
            this.draw = this.configuration.baseline;
            for (var i = 0; i < 4; i++)
            {
                if (this.on[i])
                {
                    this.draw += this.configuration.channels[i];
                }

                this.channels[i].GetComponent<Image>().color = this.on[i] ? Good : Neutral;
                this.channels[i].GetComponentInChildren<Text>().text =
                    FourKeys[i] + "  " + this.configuration.channels[i].ToString("+0;-0;0") + "\n"
                    + Loc.T(this.on[i] ? "power.on" : "power.off");
            }

            // The indicator is clamped to the scale, but the value it shows is not.
            this.indicator.anchoredPosition = new Vector2((Mathf.Clamp01(this.draw / 100f) - .5f) * this.scaleWidth, 0f);
        }

        /// <summary>Maps a pressed key to its channel index and toggles that channel.</summary>
        protected override void HandleKey(Key key)
        {
            // A key not in FourKeys gives -1, and Toggle would index out of range.
            this.Toggle(Array.IndexOf(FourKeys, key));
        }

        /// <summary>Accumulates stable time while the draw stays inside the normal band.</summary>
        protected override void Tick(float dt)
        {
            // The band is inclusive, and leaving it resets progress to zero rather than pausing
            // it.
            this.stable = this.draw >= this.normalMin && this.draw <= this.normalMax ? this.stable + dt : 0f;
            this.status.text = Loc.F("power.status", this.draw.ToString("0"),
                this.stable.ToString("0.0"), this.stableSeconds.ToString("0.0"));
            if (this.stable >= this.stableSeconds)
            {
                this.Succeed();
            }
        }
    }
}
