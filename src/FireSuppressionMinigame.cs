namespace CosmicIntern
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.InputSystem;
    using UnityEngine.UI;

    /// <summary>
    /// Puts out fires in a 3x3 grid of cells, each bound to a key by physical position,
    /// never by printed character.
    /// </summary>
    public class FireSuppressionMinigame : ShipMinigame
    {
        private static readonly Key[] FireKeys =
        {
            Key.Q, Key.W, Key.E,   // top row
            Key.A, Key.S, Key.D,   // middle row
            Key.Z, Key.X, Key.C    // bottom row
        };

        /// <summary>Seconds a lit cell may burn before it counts as a failure.</summary>
        [Min(.1F)] public float reactionTime = .7f;

        /// <summary>Extinguished cells required to win the exercise.</summary>
        [Min(1F)] public int requiredExtinguished = 13;

        /// <summary>Burnt-cell budget that fails the exercise.</summary>
        [Range(1, 3)] public int maxFailures = 3;

        /// <summary>Lower bound of the random idle gap before the next cell ignites.</summary>
        [Min(0f)] public float spawnDelayMin = .15f;

        /// <summary>Upper bound of the random idle gap before the next cell ignites.</summary>
        [Min(0f)] public float spawnDelayMax = .35f;

        /// <summary>Nine cells indexed left-right, top-bottom to match the key order.</summary>
        public Image[] cells;

        /// <summary>Fuse indicators; one burns per failure.</summary>
        public Image[] fuses;

        /// <summary>Per-cell key labels rewritten when burns and extinguishes change the text.</summary>
        public Text[] cellLabels;

        private readonly bool[] burnt = new bool[9];
        private int extinguished;
        private int failures;
        private int active = -1;
        private float remaining;
        private float delay;

        /// <summary>The nine fire keys.</summary>
        protected override Key[] Keys
        {
            get { return FireKeys; }
        }

        protected override void ResetAttempt()
        {
            this.instruction.text = Loc.F("fire.instruction", this.requiredExtinguished, this.maxFailures);
            // Stops pending fuse flashes so they cannot recolour fuses after the reset.
            this.StopAllCoroutines();
            this.active = -1;
            this.extinguished = this.failures = 0;
            // The first fire waits the longest gap.
            this.delay = this.spawnDelayMax;
            for (var i = 0; i < this.cells.Length; i++)
            {
                // Index into burnt[9] assumes at most nine cells.
                this.burnt[i] = false;
                this.cells[i].color = Neutral;
                this.cellLabels[i].text = FireKeys[i].ToString();
            }

            for (var i = 0; i < this.fuses.Length; i++)
            {
                this.fuses[i].gameObject.SetActive(i < this.maxFailures);
                this.fuses[i].color = Good;
                this.fuses[i].GetComponentInChildren<Text>().text = Loc.T("fire.intact");
            }

            this.Refresh();
        }

        /// <summary>Waits out the idle gap, lights a random unburnt cell, and counts down its reaction time.</summary>
        protected override void Tick(float dt)
        {
            if (this.active < 0)
            {
                this.delay -= dt;
                if (this.delay > 0)
                {
                    return;
                }

                // Only unburnt cells can ignite.
                var pool = new System.Collections.Generic.List<int>();
                for (var cell = 0; cell < 9; cell++)
                {
                    if (!this.burnt[cell])
                    {
                        pool.Add(cell);
                    }
                }

                // Once all nine cells have burnt, the pool is empty and this would throw.
                // maxFailures ≤ 3 ends the game first.
                this.active = pool[Random.Range(0, pool.Count)];
                this.remaining = this.reactionTime;
                this.cells[this.active].color = Bad;
                this.cellLabels[this.active].text = FireKeys[this.active] + Loc.T("fire.fire");
            }
            else
            {
                this.remaining -= dt;
                if (this.remaining <= 0f)
                {
                    this.Miss();
                }
            }

            this.Refresh();
        }

        /// <summary>Extinguishes a matching lit cell or records a wrong key as a loss.</summary>
        protected override void HandleKey(Key key)
        {
            if (this.active < 0)
            {
                return;
            }

            // Any wrong key burns the lit cell, the same as timing out.
            if (key != FireKeys[this.active])
            {
                this.Miss();
                return;
            }

            this.cells[this.active].color = Neutral;
            this.cellLabels[this.active].text = FireKeys[this.active].ToString();
            this.extinguished++;
            this.Next();
            this.Refresh();
            if (this.extinguished >= this.requiredExtinguished)
            {
                this.Succeed();
            }
        }

        private void Miss()
        {
            this.burnt[this.active] = true;
            this.cells[this.active].color = new Color(.045f, .045f, .055f);
            this.cellLabels[this.active].text = FireKeys[this.active] + Loc.T("fire.burnt");
            // Captures the failure index before the increment, so each miss burns its own fuse.
            this.StartCoroutine(this.BurnFuse(this.failures));
            this.failures++;
            this.Next();
            this.Refresh();
            if (this.failures >= this.maxFailures)
            {
                this.Fail();
            }
        }

        /// <summary>Flashes the fuse, marks it burnt, and then leaves it dark.</summary>
        private IEnumerator BurnFuse(int index)
        {
            this.fuses[index].color = Color.white;
            yield return new WaitForSeconds(.06f);
            this.fuses[index].color = Bad;
            this.fuses[index].GetComponentInChildren<Text>().text = Loc.T("fire.fuseBurnt");
            yield return new WaitForSeconds(.12f);
            this.fuses[index].color = new Color(.05f, .05f, .06f);
        }

        private void Next()
        {
            this.active = -1;
            // Spawn gaps after the first are random within the configured range.
            this.delay = Random.Range(this.spawnDelayMin, this.spawnDelayMax);
        }

        private void Refresh()
        {
            this.status.text = Loc.F("fire.status", this.extinguished, this.requiredExtinguished,
                    this.failures, this.maxFailures)
                + (this.active < 0 ? "" : "   |   " + this.remaining.ToString("0.0") + "s");
        }
    }
}
