/*
 * Drives a procedural gait on this transform and its arm, leg and helmet children after each
 * frame's physics and animation, reading velocity from a parent Rigidbody2D and a "Panic" bool
 * from a parent Animator. The first enable records the rest pose. AdvancePose and Celebrate then
 * set every piece as an offset from those rest values, so nothing accumulates between frames, and
 * OnDisable puts them back. While celebrating is set, the cutscene hop replaces the gait and runs
 * on unscaled time. AdvancePose can also be called directly with explicit velocity, panic and
 * timing.
 */
using UnityEngine;

namespace CosmicIntern
{
    // Supplies the supplied crew sprites with procedural gait. The artwork is a
    // static side view, not a skinned rig; moving limb pieces turns it into a
    // silly full-body run while leaving the helmet separately animated.
    public sealed class CrewLocomotion : MonoBehaviour
    {
        public Transform leftArm;
        public Transform rightArm;
        public Transform leftLeg;
        public Transform rightLeg;
        public Transform helmet;

        [Min(0.1f)]
        public float strideLength = 1.35f;
        [Range(0f, 1f)]
        public float phaseOffset;
        [Tooltip("The supplied PSD characters face left in their unmirrored pose.")]
        public bool artworkFacesRight = false;
        [Tooltip("Set by the victory cutscene: jump with raised, waving arms (unscaled time).")]
        public bool celebrating;

        Rigidbody2D body;
        Animator animator;
        Vector3 restRoot;
        Vector3 restScale;
        Vector3 restLeftLeg;
        Vector3 restRightLeg;
        Vector3 restHelmet;
        float phase;
        float blend;
        float helmetY;
        float helmetVelocity;
        /// <summary>
        /// Multiplies restScale.x and keeps its last sign while horizontal speed stays at or below
        /// 0.12, so a character that stops keeps facing the way it was going; Celebrate reuses it.
        /// </summary>
        float facing = 1f;
        float panicBlend;
        bool initialized;

        void OnEnable()
        {
            // Rest values are captured only on the first enable, so later enables still offset
            // from the original pose; the legs and helmet must be assigned by then.
            if (!initialized)
            {
                body = GetComponentInParent<Rigidbody2D>();
                animator = GetComponentInParent<Animator>();
                restRoot = transform.localPosition;
                restScale = transform.localScale;
                restLeftLeg = leftLeg.localPosition;
                restRightLeg = rightLeg.localPosition;
                restHelmet = helmet.localPosition;
                initialized = true;
            }
            // Spreads crew across the cycle, e.g. phaseOffset 0.25 starts at π/2, so several
            // members do not step in unison.
            phase = phaseOffset * Mathf.PI * 2f;
        }

        void LateUpdate()
        {
            // Celebrating bypasses AdvancePose, so phase and blend stay frozen until it is
            // cleared.
            if (celebrating) { Celebrate(Time.unscaledTime); return; }
            if (body)
                AdvancePose(body.linearVelocity,
                    animator && animator.GetBool("Panic"),
                    Time.deltaTime, Time.time);
        }

        public void AdvancePose(Vector2 velocity, bool panic, float deltaTime, float time)
        {
            // With a zero delta, such as a paused game, the pose is left as it was.
            if (!initialized || deltaTime <= 0f) return;

            float speed = velocity.magnitude;
            // Blend target is 0 at or below speed 0.06 and 1 at or above 0.65, e.g. 0.355 gives
            // 0.5; at 7 per second a full change takes about 0.14 s.
            float target = Mathf.InverseLerp(0.06f, 0.65f, speed);
            blend = Mathf.MoveTowards(blend, target, deltaTime * 7f);
            panicBlend = Mathf.MoveTowards(panicBlend, panic ? 1f : 0f, deltaTime * 5f);
            // One full cycle per strideLength of travel, with speed capped at 7, e.g. speed 2.7
            // and stride 1.35 give two cycles a second; the modulo keeps phase within one turn.
            phase = (phase + Mathf.Min(speed, 7f) * deltaTime * Mathf.PI * 2f /
                     strideLength) % (Mathf.PI * 2f);

            // Since the unmirrored artwork faces left by default, moving toward +x yields facing
            // -1, which flips scale.x.
            if (Mathf.Abs(velocity.x) > 0.12f)
                facing = Mathf.Sign(velocity.x) * (artworkFacesRight ? 1f : -1f);
            transform.localScale = new Vector3(restScale.x * facing, restScale.y, restScale.z);

            float stride = Mathf.Sin(phase) * blend;
            // Doubling the phase lifts the root twice per stride, once per footfall, up to 0.036
            // at full blend, while the small idle sway fades in as blend drops.
            float bounce = (1f - Mathf.Cos(phase * 2f)) * 0.018f * blend;
            float idle = Mathf.Sin(time * 2.1f + phaseOffset * 6f) * 0.006f * (1f - blend);
            transform.localPosition = restRoot + Vector3.up * (bounce + idle);
            // The lean uses the raw panic flag, not panicBlend, so its size switches at once
            // between 1.3° and 2.5° per unit of stride.
            transform.localRotation = Quaternion.Euler(0f, 0f,
                -stride * (panic ? 2.5f : 1.3f));

            // At panicBlend 0 the arms swing ±23° opposite each other; at 1 they are raised near
            // ±105° and wave ±28°, the right arm 1.8 rad behind.
            float wave = time * 11f + phaseOffset * 6f;
            leftArm.localRotation = Quaternion.Euler(0f, 0f,
                Mathf.Lerp(-stride * 23f, 105f + Mathf.Sin(wave) * 28f, panicBlend));
            rightArm.localRotation = Quaternion.Euler(0f, 0f,
                Mathf.Lerp(stride * 23f, -105f + Mathf.Sin(wave + 1.8f) * 28f, panicBlend));
            leftLeg.localRotation = Quaternion.Euler(0f, 0f, stride * 18f);
            rightLeg.localRotation = Quaternion.Euler(0f, 0f, -stride * 18f);
            // Each leg lifts, by at most 0.045, only during its own half of the swing.
            leftLeg.localPosition = restLeftLeg + Vector3.up * (Mathf.Max(0f, stride) * 0.045f);
            rightLeg.localPosition = restRightLeg + Vector3.up * (Mathf.Max(0f, -stride) * 0.045f);

            // The helmet target lags the body bounce by 0.65 rad, and SmoothDamp delays it
            // further, so it trails the body.
            float followerBounce = (1f - Mathf.Cos(phase * 2f - 0.65f)) * 0.025f * blend;
            helmetY = Mathf.SmoothDamp(helmetY, followerBounce, ref helmetVelocity,
                0.045f, Mathf.Infinity, deltaTime);
            helmet.localPosition = restHelmet + Vector3.up * helmetY;
            helmet.localRotation = Quaternion.Euler(0f, 0f,
                Mathf.Sin(phase - 0.4f) * 2.5f * blend);
        }

        // Jubilant hop: the suit stretch-squashes with child-like energy while
        // both arms fling upward; unscaled so it runs during victory pauses.
        public void Celebrate(float time)
        {
            if (!initialized) return;
            // rise = |sin(cycle/2)| repeats every 2π/7.5 ≈ 0.84 s; at landing (rise 0) stretch is
            // 0.88 and width 1.12, a squash, and near mid-hop both return to about 1.
            float cycle = time * 7.5f + phaseOffset * 5f;
            float rise = Mathf.Abs(Mathf.Sin(cycle * 0.5f));
            float stretch = 1f - Mathf.Pow(1f - rise, 6f) * 0.12f;
            transform.localScale = new Vector3(restScale.x * facing * (2f - stretch),
                restScale.y * stretch, restScale.z);
            transform.localPosition = restRoot + Vector3.up * (rise * 0.38f);
            transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(cycle * 0.25f) * 6f);

            leftArm.localRotation = Quaternion.Euler(0f, 0f, 150f + Mathf.Sin(cycle) * 22f);
            rightArm.localRotation = Quaternion.Euler(0f, 0f,
                -150f - Mathf.Sin(cycle + 1.4f) * 22f);
            leftLeg.localRotation = Quaternion.Euler(0f, 0f, -rise * 14f);
            rightLeg.localRotation = Quaternion.Euler(0f, 0f, rise * 14f);
            leftLeg.localPosition = restLeftLeg + Vector3.up * (rise * 0.05f);
            rightLeg.localPosition = restRightLeg + Vector3.up * (rise * 0.05f);
            // The helmet offset is largest at landing and zero at the top of the hop.
            helmet.localPosition = restHelmet + Vector3.up * ((1f - rise) * 0.03f);
            helmet.localRotation = Quaternion.Euler(0f, 0f,
                Mathf.Sin(cycle * 0.5f) * 5f);
        }

        /// <summary>
        /// Restores the rest pose and clears blend state so the next enable starts standing; facing
        /// is kept, and OnEnable resets phase.
        /// </summary>
        void OnDisable()
        {
            if (!initialized) return;
            transform.localPosition = restRoot;
            transform.localScale = restScale;
            transform.localRotation = Quaternion.identity;
            leftArm.localRotation = rightArm.localRotation = Quaternion.identity;
            leftLeg.localRotation = rightLeg.localRotation = helmet.localRotation =
                Quaternion.identity;
            leftLeg.localPosition = restLeftLeg;
            rightLeg.localPosition = restRightLeg;
            helmet.localPosition = restHelmet;
            blend = helmetY = helmetVelocity = panicBlend = 0f;
        }
    }
}
