using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>
    /// Lighting: four vertical lanes; signals fall from the top, each in one lane.
    /// Press the lane's key while a signal in that lane is inside the hit zone to
    /// clear it. Pressing a key with no signal in range in its lane, or letting a
    /// signal fall through, fails. The spawn schedule is data-driven: tune with the
    /// fields below and laneSequence.
    /// </summary>
    public class LightingMinigame : ShipMinigame
    {
        [Min(1)] public int signalCount = 10;
        [Min(1f)] public float signalSpeed = 160f;
        [Min(0.1f)] public float signalInterval = 0.65f;
        [Min(1f)] public float hitWindow = 56f;

        /// <summary>Lane pattern (indices into lanes), cycled.</summary>
        public int[] laneSequence = { 0, 2, 1, 3, 0, 1, 3, 2, 1, 0 };

        public float spawnY = 280f;
        public float hitY = 40f;

        /// <summary>One lane rect per key, in the order of FourKeys.</summary>
        public RectTransform[] lanes;

        /// <summary>Signal Image cloned into the lanes (left disabled in the scene).</summary>
        public Image signalPrefab;

        /// <summary>Marks the vertical press window.</summary>
        public RectTransform hitZone;

        private class Signal
        {
            public int lane;
            public Image view;
            public float y;
        }

        private readonly List<Signal> signals = new List<Signal>();
        private int spawned;
        private int handled;
        private float next;

        protected override void ResetAttempt()
        {
            foreach (var s in signals)
            {
                if (s.view) Destroy(s.view.gameObject);
            }
            signals.Clear();
            spawned = 0;
            handled = 0;
            next = 0f;

            // Sizes the visible zone to match the numeric window the hit and miss checks use.
            hitZone.sizeDelta = new Vector2(hitZone.sizeDelta.x, hitWindow);
            hitZone.anchoredPosition = new Vector2(hitZone.anchoredPosition.x, hitY);
            status.text = "0 / " + signalCount;
        }

        protected override void Tick(float dt)
        {
            // Decrementing rather than resetting keeps leftover time, so spawns stay on schedule;
            // next starts at 0, so the first signal spawns on the first tick.
            next -= dt;
            if (spawned < signalCount && next <= 0f)
            {
                // Modulo cycles the pattern when signalCount exceeds its length, e.g. signal 12 of
                // a 10-entry pattern uses index 2.
                int lane = laneSequence[spawned % laneSequence.Length];
                var img = Instantiate(signalPrefab, lanes[lane]);
                img.gameObject.SetActive(true);
                signals.Add(new Signal { lane = lane, view = img, y = spawnY });
                spawned++;
                // At most one spawn per tick: with a frame longer than signalInterval, next stays
                // negative and the later spawns come on following frames.
                next += signalInterval;
            }

            foreach (var s in signals)
            {
                s.y -= signalSpeed * dt;
                s.view.rectTransform.anchoredPosition = new Vector2(0f, s.y);

                // Fallen past the hit zone = missed.
                if (s.y < hitY - hitWindow / 2f)
                {
                    Fail();
                    // Returning right away stops iterating after Fail, which may reset and clear
                    // this list.
                    return;
                }
            }
        }

        protected override void HandleKey(Key key)
        {
            int lane = System.Array.IndexOf(FourKeys, key);
            // Signals are appended in spawn order and all fall at the same speed, so the first
            // match in a lane is the lowest, the one closest to the hit zone.
            var hit = signals.Find(s => s.lane == lane);
            if (hit == null || Mathf.Abs(hit.y - hitY) > hitWindow / 2f)
            {
                Fail();  // no signal in this lane, or not yet inside the hit zone
                return;
            }

            Destroy(hit.view.gameObject);
            signals.Remove(hit);
            handled++;
            status.text = handled + " / " + signalCount;
            if (handled >= signalCount) Succeed();
        }
    }
}
