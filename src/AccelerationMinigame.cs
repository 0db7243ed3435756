/*
 * Runs a four-engine timing game. Each indicator bounces up and down its track at a jittered
 * speed, and the player must press the four keys in order while the current indicator sits inside
 * its zone. ResetAttempt seeds the phases and speeds and lays out the zones. Tick moves only the
 * engines not yet locked. HandleKey checks the current engine, locks it and advances, and fails
 * the attempt on a wrong key or a press outside the zone. The shared index current ties all three
 * together.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    public class AccelerationMinigame : ShipMinigame
    {
        public RectTransform[] indicators;
        public RectTransform[] zones;
        public Text[] engineLabels;
        [Tooltip("Sweeps per second (end to end) for Q, W, E, R.")]
        public float[] speeds = { 0.75f, 1.05f, 0.6f, 1.3f };
        [Range(0f, 0.5f), Tooltip("Random ± variation of each speed per attempt.")]
        public float speedJitter = 0.2f;
        public float[] zoneCenters = { 0.55f, 0.7f, 0.4f, 0.65f };
        public float[] zoneSizes = { 0.2f, 0.2f, 0.22f, 0.2f };
        public float trackHeight = 280f;

        /// <summary>
        /// phase grows without bound and PingPong folds it into a position in 0..1, so a phase of
        /// 0.3 and a phase of 1.7 both give 0.3.
        /// </summary>
        readonly float[] phase = new float[4];
        readonly float[] rate = new float[4];
        readonly float[] position = new float[4];
        int current;

        protected override void ResetAttempt()
        {
            current = 0;
            for (int i = 0; i < 4; i++)
            {
                // A random phase in 0..2 covers one full up-and-down cycle, so an indicator can
                // start anywhere on its track, moving either way.
                phase[i] = Random.value * 2f;
                position[i] = Mathf.PingPong(phase[i], 1f);
                // i % speeds.Length lets a shorter speeds array repeat. With a jitter of 0.2 on a
                // speed of 0.75, the rate falls between 0.6 and 0.9.
                rate[i] = speeds[i % speeds.Length] * Random.Range(1f - speedJitter, 1f + speedJitter);
                indicators[i].anchoredPosition = new Vector2(0f, position[i] * trackHeight);
                indicators[i].GetComponent<Image>().color = Color.white;
                zones[i].anchoredPosition = new Vector2(0f, zoneCenters[i] * trackHeight);
                zones[i].sizeDelta = new Vector2(zones[i].sizeDelta.x, zoneSizes[i] * trackHeight);
                engineLabels[i].text = Loc.F("accel.wait", FourKeys[i]);
            }
            engineLabels[0].text = Loc.F("accel.active", FourKeys[0]);
            status.text = Loc.F("accel.status", 0);
        }

        protected override void Tick(float dt)
        {
            // Starting the loop at current freezes each locked engine where it was hit.
            for (int i = current; i < 4; i++)
            {
                phase[i] += dt * rate[i];
                position[i] = Mathf.PingPong(phase[i], 1f);
                indicators[i].anchoredPosition = new Vector2(0f, position[i] * trackHeight);
            }
        }

        protected override void HandleKey(Key key)
        {
            // With center 0.55 and size 0.2, positions 0.45..0.65 pass. Anything further out, or
            // any key other than the current engine's, fails.
            if (key != FourKeys[current] || Mathf.Abs(position[current] - zoneCenters[current]) > zoneSizes[current] / 2f)
            {
                Fail();
                return;
            }
            indicators[current].GetComponent<Image>().color = Good;
            engineLabels[current].text = Loc.F("accel.locked", FourKeys[current]);
            current++;
            status.text = Loc.F("accel.status", current);
            // Success fires right after the fourth lock; until then the next engine's label
            // switches to active.
            if (current == 4) Succeed();
            else engineLabels[current].text = Loc.F("accel.active", FourKeys[current]);
        }
    }
}
