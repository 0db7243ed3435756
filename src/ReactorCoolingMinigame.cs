/*
 * Runs a cooling attempt as three phases in Tick: counting down next before a spawn, moving the
 * active element vertically, and sliding a sorted element sideways for route seconds. HandleKey
 * ends the vertical phase: the matching key counts the element and starts routing, and any other
 * key fails the attempt. Each element's type comes from hotSequence by the sorted count, and its
 * direction is random. Its speed rises from initialSpeed to finalSpeed as more elements are sorted
 * and is multiplied by a random factor. Succeed is called when the routing of the last element
 * finishes.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>
    /// Elements move along a rail; hot elements are sent with A and cold ones with D.
    /// A wrong key or a missed element fails the attempt.
    /// </summary>
    public class ReactorCoolingMinigame : ShipMinigame
    {
        public Image element;
        public Text elementLabel;
        public Text hotDestination;
        public Text coldDestination;
        public GameObject hotIcon;
        public GameObject coldIcon;
        [Min(1)] public int elementCount = 11;
        [Min(1)] public float initialSpeed = 180f;
        [Min(1)] public float finalSpeed = 290f;
        [Min(1f), Tooltip("Each block moves at the base speed times a random factor from 1 to this value.")]
        public float maxSpeedFactor = 1.8f;
        [Range(0f, 1f), Tooltip("Chance that a block rises from the bottom instead of falling from the top.")]
        public float riseChance = 0.5f;
        [Min(0f)] public float spawnInterval = 0.65f;
        [Min(0f)] public float routingDuration = 0.2f;
        public float spawnY = 135f;
        public float missY = -150f;
        public bool[] hotSequence = { true, false, true, true, false, false, true, false, true, false, true };

        public Color hotColor = new Color(1f, 0.3f, 0.22f);
        public Color coldColor = new Color(0.2f, 0.7f, 1f);

        protected override Key[] Keys { get; } = { Key.A, Key.D };

        /// <summary>
        /// Count sorted so far; it also indexes hotSequence and sets the speed ramp.
        /// </summary>
        int sorted;
        /// <summary>
        /// True while an element is on the rail and waiting for a key.
        /// </summary>
        bool active;
        bool hot;
        /// <summary>
        /// Seconds left before the next element spawns.
        /// </summary>
        float next;
        float route;          // >0 while the element is moving to its compartment.
        float y;
        float speedFactor = 1f;
        int vertical = -1;    // -1 falls from the top; 1 rises from the bottom.
        int direction;

        protected override void ResetAttempt()
        {
            // Clears custom materials and resets the label, icon and destination colours before
            // every attempt.
            foreach (var graphic in element.GetComponentsInChildren<Graphic>(true))
                graphic.material = null;
            elementLabel.color = new Color(0.04f, 0.06f, 0.07f);
            foreach (var icon in new[] { hotIcon, coldIcon })
                foreach (var graphic in icon.GetComponentsInChildren<Graphic>(true))
                    graphic.color = elementLabel.color;
            if (hotDestination) { hotDestination.material = null; hotDestination.color = hotColor; }
            if (coldDestination) { coldDestination.material = null; coldDestination.color = coldColor; }
            sorted = 0;
            active = false;
            route = 0f;
            // The first element appears 0.4 s after a reset.
            next = 0.4f;
            element.gameObject.SetActive(false);
            status.text = Loc.F("cooling.sorted", 0, elementCount);
        }

        protected override void Tick(float dt)
        {
            if (route > 0)
            {
                // The sorted element slides sideways at 1000 units per second: left for hot, right
                // for cold.
                element.rectTransform.anchoredPosition += new Vector2(direction * 1000 * dt, 0);
                route -= dt;
                if (route <= 0)
                {
                    element.gameObject.SetActive(false);
                    if (sorted >= elementCount) Succeed();
                    else next = spawnInterval;
                }
                return;
            }
            if (!active)
            {
                next -= dt;
                if (next > 0) return;
                // The sequence wraps when elementCount exceeds its length.
                hot = hotSequence[sorted % hotSequence.Length];
                active = true;
                speedFactor = Random.Range(1f, maxSpeedFactor);
                vertical = Random.value < riseChance ? 1 : -1;
                // Falling elements start at spawnY and rising ones at -spawnY.
                y = vertical < 0 ? spawnY : -spawnY;
                element.gameObject.SetActive(true);
                element.color = hot ? hotColor : coldColor;
                elementLabel.text = Loc.T(hot ? "cooling.hot" : "cooling.cold");
                hotIcon.SetActive(hot);
                coldIcon.SetActive(!hot);
            }

            // Example: with 11 elements and 5 sorted, the ramp is at 0.5, so the base speed is 235
            // before speedFactor. Max(1, ...) avoids dividing by zero when elementCount is 1.
            y += vertical * Mathf.Lerp(initialSpeed, finalSpeed, sorted / (float)Mathf.Max(1, elementCount - 1))
                * speedFactor * dt;
            element.rectTransform.anchoredPosition = new Vector2(0, y);
            // With missY = -150, a falling element fails below -150 and a rising one fails above
            // 150.
            if (vertical < 0 ? y < missY : y > -missY) Fail();
        }

        protected override void HandleKey(Key key)
        {
            if (!active) return;
            if ((hot && key != Key.A) || (!hot && key != Key.D))
            {
                Fail();
                return;
            }
            active = false;
            sorted++;
            direction = hot ? -1 : 1;
            // At least 0.01, so a zero routingDuration still passes through the routing phase that
            // spawns the next element or succeeds.
            route = Mathf.Max(0.01f, routingDuration);
            status.text = Loc.F("cooling.sorted", sorted, elementCount);
        }
    }
}
