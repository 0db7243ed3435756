/*
 * A balance minigame in which a ball is steered with WASD inside a square field and must stay
 * within a wandering circular zone. ResetAttempt sizes the UI elements and seeds the position,
 * velocity, zone phase and gust timer. Each Tick moves the zone, applies random gusts, integrates
 * thrust, outward drift, gust and damping, and then fails the attempt if the ball touches the
 * field edge. Otherwise it adds to or drains banked stable time and succeeds once enough is
 * banked. All positions are anchored UI units measured from the field center, and the keyboard is
 * read directly rather than through Keys.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CosmicIntern
{
    public class GravityMinigame : ShipMinigame
    {
        [Min(1)] public float fieldSize = 320f;
        [Min(1)] public float safeRadius = 45f;
        [Min(1)] public float ballRadius = 9f;
        [Min(0)] public float controlAcceleration = 260f;
        // A constant push away from the field's center, so the ball never rests.
        [Min(0)] public float driftAcceleration = 22f;
        [Min(0)] public float damping = 2.5f;
        [Min(0.1f)] public float stableSeconds = 1.8f;
        public Vector2 startPosition = new(95f, 65f);
        public Vector2 initialVelocity = new(8f, -6f);
        [Header("Сложность")]
        [Min(0f), Tooltip("Radius of the path the green zone travels along (UI units).")] public float zoneTravel = 70f;
        [Min(0f), Tooltip("Speed of the wandering green zone.")] public float zoneSpeed = 0.6f;
        [Min(0f), Tooltip("Strength of random gravity gusts.")] public float gustStrength = 190f;
        [Min(0.2f), Tooltip("Average seconds between gusts.")] public float gustInterval = 1.1f;
        [Min(0f), Tooltip("Stable seconds lost per second outside the zone.")] public float decayRate = 1.5f;

        public RectTransform ball;
        public RectTransform safeZone;
        public RectTransform boundary;

        private Vector2 position;
        private Vector2 velocity;
        private Vector2 zone;
        private Vector2 gust;
        private float stable;
        private float clock;
        private float gustTimer;

        protected override Key[] Keys => Array.Empty<Key>();

        protected override void ResetAttempt()
        {
            position = startPosition;
            velocity = initialVelocity;
            stable = 0f;
            // Starting the clock at a random 0–6 s puts the zone at a different phase on each
            // attempt.
            clock = UnityEngine.Random.value * 6f;
            gust = Vector2.zero;
            gustTimer = gustInterval;
            boundary.sizeDelta = Vector2.one * fieldSize;
            safeZone.sizeDelta = Vector2.one * safeRadius * 2f;
            ball.sizeDelta = Vector2.one * ballRadius * 2f;
            zone = ZoneAt(clock);
            safeZone.anchoredPosition = zone;
            ball.anchoredPosition = position;
            status.text = Loc.F("gravity.hold", stableSeconds.ToString("0.0"));
            instruction.text = Loc.T("gravity.instruction");
        }

        private Vector2 ZoneAt(float t)
        {
            // x swings by the full zoneTravel and y by 0.8 of it, at different rates (1.3 and
            // 0.9), so the path is not a simple circle. At speed 0.6 the x swing repeats about
            // every 8 s.
            return new Vector2(Mathf.Sin(t * zoneSpeed * 1.3f), Mathf.Sin(t * zoneSpeed * 0.9f + 1.1f) * 0.8f) * zoneTravel;
        }

        protected override void Tick(float dt)
        {
            clock += dt;
            zone = ZoneAt(clock);
            safeZone.anchoredPosition = zone;

            // Gravity gusts kick the ball at short, irregular intervals; each one must be countered.
            gustTimer -= dt;
            if (gustTimer <= 0f)
            {
                gust = UnityEngine.Random.insideUnitCircle.normalized * gustStrength;
                // The next gust arrives after 70–130% of gustInterval, for example 0.77–1.43 s at
                // 1.1.
                gustTimer = gustInterval * UnityEngine.Random.Range(0.7f, 1.3f);
            }
            // A gust fades linearly at 1.6 times its full strength per second, so a fresh gust
            // reaches zero after 1/1.6 = 0.625 s.
            gust = Vector2.MoveTowards(gust, Vector2.zero, gustStrength * 1.6f * dt);

            var keyboard = Keyboard.current;
            var thrust = Vector2.zero;
            if (keyboard != null)
            {
                if (keyboard.wKey.isPressed) thrust.y += 1f;
                if (keyboard.sKey.isPressed) thrust.y -= 1f;
                if (keyboard.dKey.isPressed) thrust.x += 1f;
                if (keyboard.aKey.isPressed) thrust.x -= 1f;
            }
            // Within one unit of the center, drift points right instead of along a near-zero
            // vector that cannot be normalized.
            var drift = (position.sqrMagnitude > 1f ? position.normalized : Vector2.right) * driftAcceleration;
            // Clamping makes diagonal thrust (length √2) as strong as straight thrust. With thrust
            // alone, damping caps the speed near 260/2.5 = 104 units/s.
            velocity += (Vector2.ClampMagnitude(thrust, 1f) * controlAcceleration + drift + gust - velocity * damping) * dt;
            position += velocity * dt;
            ball.anchoredPosition = position;

            var halfField = fieldSize / 2f;
            // The field is square, so the larger axis offset is what counts. With a 320 field and
            // radius 9, the attempt fails once |x| or |y| reaches 151.
            if (Mathf.Max(Mathf.Abs(position.x), Mathf.Abs(position.y)) + ballRadius >= halfField)
            {
                Fail();
                return;
            }

            // The whole ball must fit inside the zone, so its center may sit at most 45 − 9 = 36
            // units from the zone center.
            var inside = (position - zone).magnitude + ballRadius <= safeRadius;
            // Outside the zone, banked time drains but never goes below zero; at 1.5 per second, 1
            // s of banked time is gone in about 0.67 s.
            stable = inside ? stable + dt : Mathf.Max(0f, stable - decayRate * dt);
            status.text = Loc.F("gravity.stable", stable.ToString("0.0"), stableSeconds.ToString("0.0"));
            if (stable >= stableSeconds) Succeed();
        }
    }
}
