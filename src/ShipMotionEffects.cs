/*
 * Drives the ship's acceleration effects from fault state. FixedUpdate sets the player's control
 * modes from the Gravity and FireSuppression faults, and while Acceleration is active ramps a
 * leftward drift velocity that is pushed onto the player and onto every crew member found at
 * Awake. Intensity, the drift as a fraction of its maximum, scales camera shake, the
 * AccelerationStreaks effect on the main camera, and the travel speed that Update writes to a
 * global shader vector. The negative execution order makes these updates run before scripts at the
 * default order.
 */
using UnityEngine;

namespace CosmicIntern
{
    [DefaultExecutionOrder(-100)]
    public class ShipMotionEffects : MonoBehaviour
    {
        public ShipSystemsController systems;
        public PlayerMovement player;
        public Material streakMaterial;
        public float acceleration = 1.7f, maximumDriftSpeed = 3.5f;
        [Range(0, 1)] public float followingDriftBoost = .35f;
        [Min(0)] public float cameraShake = .065f;
        [Header("Ship travel (water sliding past)")]
        [Min(0), Tooltip("Normal cruising speed through the water, world units per second.")]
        public float cruiseSpeed = 1.3f;
        [Min(0), Tooltip("Speed at full acceleration.")]
        public float boostSpeed = 11f;
        static readonly int Cruise = Shader.PropertyToID("_CosmicCruise");
        float travel;
        CrewMember[] crew;
        CameraFollow cameraFollow;
        float drift;
        /// <summary>
        /// Stays between 0 and 1 because drift never exceeds maximumDriftSpeed, and returns 0 when
        /// the maximum is not positive to avoid dividing by it.
        /// </summary>
        public float Intensity =>
            maximumDriftSpeed > 0 ? drift / maximumDriftSpeed : 0;
        void Awake()
        {
            // The crew list is taken once here, so members created later receive no drift.
            crew = FindObjectsByType<CrewMember>(FindObjectsSortMode.None);
            var camera = Camera.main;
            if (!camera) return;
            cameraFollow = camera.GetComponent<CameraFollow>();
            var streaks = camera.GetComponent<AccelerationStreaks>();
            // The streak effect is added to the camera when it is missing and then pointed at this
            // component.
            if (!streaks) streaks = camera.gameObject.AddComponent<AccelerationStreaks>();
            streaks.motion = this;
            streaks.material = streakMaterial;
        }
        // Applies the same forward boost used by all ship movement.
        public static Vector2 ApplyDrift(Vector2 movement, Vector2 driftVelocity,
            float boost)
        {
            // Alignment is clamped to 0..1, so only movement along the drift gets the extra push;
            // moving (-1,0) with drift (-3.5,0) and boost 0.35 gives (-1,0) + (-4.725,0) =
            // (-5.725,0), while moving against it gives the plain sum.
            float aligned = Mathf.Max(0, Vector2.Dot(movement.normalized,
                                                      driftVelocity.normalized));
            return movement + driftVelocity * (1 + aligned * boost);
        }
        void Update()
        {
            // Travel speed responds to the burn: cruise while on standby, boost under acceleration.
            float speed = Mathf.Lerp(cruiseSpeed, boostSpeed, Intensity);
            // Travel wraps at 10000 so the shader value stays small enough for float precision.
            travel = (travel + speed * Time.deltaTime) % 10000;
            Shader.SetGlobalVector(Cruise,
                new Vector4(travel, Intensity, 0, 0));
        }
        void FixedUpdate()
        {
            player.rotateControls = systems.IsActive(SystemId.Gravity);
            player.slippery = systems.IsActive(SystemId.FireSuppression);
            bool burning = !systems.game.Ended && systems.IsActive(SystemId.Acceleration);
            // Ramps by acceleration per second, so 1.7 reaches 3.5 in about 2.06 s; drift drops
            // straight to 0 when the burn stops or the game ends.
            drift = burning
                ? Mathf.MoveTowards(drift, maximumDriftSpeed, acceleration *
                                                               Time.fixedDeltaTime)
                : 0;
            player.externalVelocity = Vector2.left * drift;
            player.followingDriftBoost = followingDriftBoost;
            foreach (var member in crew)
                if (member)
                {
                    member.externalVelocity = player.externalVelocity;
                    member.followingDriftBoost = followingDriftBoost;
                }
            if (cameraFollow) cameraFollow.shakeStrength = cameraShake * Intensity;
        }
        void OnDisable()
        {
            // Clears drift and every pushed velocity and the shake, so nothing keeps sliding after
            // this component is disabled.
            drift = 0;
            if (player) player.externalVelocity = Vector2.zero;
            if (crew != null)
                foreach (var member in crew)
                    if (member) member.externalVelocity = Vector2.zero;
            if (cameraFollow) cameraFollow.shakeStrength = 0;
        }
    }
}
