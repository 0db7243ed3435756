/*
 * Turns the move action, or an autopilot direction, into the Rigidbody2D velocity on each physics
 * step. Input is clamped to unit length and optionally rotated. A controlled velocity is then
 * eased toward input times moveSpeed, at an acceleration set by the slippery flag, and
 * ShipMotionEffects combines it with external drift. SetAutopilot and ClearAutopilot switch the
 * input source; autopilot keeps moving the captain while the game blocks input, unless a menu or
 * cutscene is active.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace CosmicIntern
{
    /// <summary>
    /// Top-down captain movement driven by the "Player/Move" input action.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class PlayerMovement : MonoBehaviour
    {
        public GameManager game;
        public InputActionAsset inputActions;
        public float moveSpeed = 5f;
        public Animator animator;

        [HideInInspector] public bool rotateControls;
        [HideInInspector] public bool slippery;
        [HideInInspector] public Vector2 externalVelocity;
        [HideInInspector] public float followingDriftBoost;
        public void SetAutopilot(Vector2 direction)
        {
            autopilot = Vector2.ClampMagnitude(direction, 1f);
            AutopilotActive = true;
        }
        public void ClearAutopilot()
        {
            autopilot = Vector2.zero;
            AutopilotActive = false;
        }
        public bool AutopilotActive { get; private set; }
        Vector2 autopilot;

        public float normalAcceleration = 55f;
        public float slipperyAcceleration = 5f;
        public float slipperyBraking = 1.2f;

        InputActionAsset actions;
        InputAction move;
        Rigidbody2D body;
        Vector2 controlledVelocity;

        public Rigidbody2D Body => body;

        void Awake()
        {
            body = GetComponent<Rigidbody2D>();
            // A per-instance copy of the input asset, so this component enables and disables its
            // own move action; OnDestroy destroys the copy.
            actions = Instantiate(inputActions);
            // Passing true makes the lookup throw if the action is missing.
            move = actions.FindAction("Player/Move", true);
        }

        void OnEnable() => move?.Enable();

        void OnDisable() => move?.Disable();

        void OnDestroy()
        {
            if (actions) Destroy(actions);
        }

        void FixedUpdate()
        {
            if (game.Ended)
            {
                body.linearVelocity = Vector2.zero;
                animator.SetBool("Moving", false);
                return;
            }

            // Input counts as blocked when the game blocks it, unless autopilot is driving and
            // neither a menu nor a cutscene is up.
            bool inputBlocked = game.InputBlocked && (!AutopilotActive
                || GameMenus.BlocksGameplay || CutsceneDirector.Playing);
            // With rotateControls, (x, y) becomes (y, -x): W's (0, 1) turns into (1, 0), a move to
            // the right.
            Vector2 input = inputBlocked
                ? Vector2.zero
                : AutopilotActive ? autopilot : Vector2.ClampMagnitude(move.ReadValue<Vector2>(), 1f);
            // "Rotate controls": W moves the captain right, and so on.
            // Applied here so it works with every rebinding.
            if (rotateControls && !AutopilotActive) input = new Vector2(input.y, -input.x);

            // Example at a 0.02 s step: slippery with input changes velocity by 5 × 0.02 = 0.1 per
            // step, and with no input it brakes by only 1.2 × 0.02 = 0.024.
            float acceleration = !slippery ? normalAcceleration
                : input.sqrMagnitude > 0.01f ? slipperyAcceleration : slipperyBraking;
            controlledVelocity = Vector2.MoveTowards(
                controlledVelocity, input * moveSpeed, acceleration * Time.fixedDeltaTime);
            // Zeroing while blocked leaves no leftover glide once input returns.
            if (inputBlocked) controlledVelocity = Vector2.zero;
            // External drift is applied on top of the controlled velocity.
            body.linearVelocity = ShipMotionEffects.ApplyDrift(
                controlledVelocity, externalVelocity, followingDriftBoost);

            // A squared threshold of 0.08 means the walk animation plays above roughly 0.28 units
            // per second.
            animator.SetBool("Moving", body.linearVelocity.sqrMagnitude > 0.08f);
        }
    }
}
