/*
 * Base for a system's key-driven fix task. An owner calls Prepare to reset it idle, then
 * BeginAttempt to start. Update runs Tick and sends each pressed key from Keys to HandleKey, and
 * Press injects keys from elsewhere. A subclass ends the attempt through Succeed or Fail, which
 * clear Playing and raise the matching event only once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>
    /// Base class for a ship system's fix task: it owns key input and reports success or failure.
    /// Bindings choose the task prefab per SystemId.
    /// </summary>
    public abstract class ShipMinigame : MonoBehaviour
    {
        [Min(0f), Tooltip("Seconds removed from the existing global timer for each failed attempt.")]
        public float failurePenaltySeconds = 5f;

        [Min(.05f), Tooltip("Delay before a new attempt after failure, in seconds.")]
        public float retryDelay = 0.4f;

        [Header("Настройки попытки")]
        [Tooltip("Use this game's penalty and retry delay instead of the shared runner settings.")]
        public bool overrideFailureSettings;

        public Text instruction;
        public Text status;

        public event Action AttemptSucceeded;
        public event Action AttemptFailed;

        /// <summary>
        /// Gates all input handling and makes Succeed and Fail no-ops once the attempt has ended.
        /// </summary>
        public bool Playing { get; private set; }

        public virtual bool CanFail => true;

        /// <summary>
        /// Frame on which BeginAttempt ran. Update ignores that frame, so the key press that
        /// started the attempt isn't also taken as task input.
        /// </summary>
        private int resetFrame;

        /// <summary>
        /// Both this method and Prepare write to status, so it must be assigned.
        /// </summary>
        public void BeginAttempt()
        {
            Playing = true;
            resetFrame = Time.frameCount;
            status.color = Color.white;
            status.text = "";
            ResetAttempt();
        }

        public void StopAttempt() => Playing = false;

        /// <summary>
        /// Resets the task without starting it. Unlike BeginAttempt, it leaves the status colour as
        /// it is.
        /// </summary>
        public void Prepare()
        {
            Playing = false;
            status.text = "";
            ResetAttempt();
        }

        protected abstract void ResetAttempt();

        protected virtual void Tick(float dt) { }

        /// <summary>
        /// Игровой старт на клавише попадает и в кнопки страниц уровня, и в кнопки этой мини-игры.
        /// Поэтому снимаем выделение с кнопок этой мини-игры до обработки клавиш.
        /// </summary>
        private void Update()
        {
            var eventSystem = EventSystem.current;
            // Clears selection from this game's own UI controls every frame, so keyboard input
            // doesn't also trigger a selected button.
            if (eventSystem && eventSystem.currentSelectedGameObject
                && eventSystem.currentSelectedGameObject.transform.IsChildOf(transform))
                eventSystem.SetSelectedGameObject(null);

            if (!Playing || GameMenus.BlocksGameplay || Time.frameCount == resetFrame) return;
            Tick(Time.deltaTime);
            var keyboard = Keyboard.current;
            if (keyboard == null) return;
            // Playing is checked again for each key, so a key that ends the attempt stops later
            // keys in the same frame.
            foreach (var key in Keys)
                if (Playing && keyboard[key].wasPressedThisFrame) HandleKey(key);
        }

        protected static readonly Key[] FourKeys = { Key.Q, Key.W, Key.E, Key.R };

        protected virtual Key[] Keys => FourKeys;

        protected virtual void HandleKey(Key key) { }

        /// <summary>
        /// Keeps the same gates as Update except the start-frame skip.
        /// </summary>
        public void Press(Key key)
        {
            if (Playing && !GameMenus.BlocksGameplay) HandleKey(key);
        }

        /// <summary>Report success: the current task finishes.</summary>
        protected void Succeed()
        {
            if (!Playing) return;
            Playing = false;
            AttemptSucceeded?.Invoke();
        }

        /// <summary>Report failure: the current attempt is lost.</summary>
        protected void Fail()
        {
            if (!Playing) return;
            Playing = false;
            AttemptFailed?.Invoke();
        }

        protected static readonly Color Good = new Color(0.2f, 0.85f, 0.55f);
        protected static readonly Color Bad = new Color(1f, 0.3f, 0.22f);
        protected static readonly Color Neutral = new Color(0.16f, 0.25f, 0.34f);
    }

    /// <summary>
    /// Pairs a SystemId with the task prefab for it.
    /// </summary>
    [Serializable]
    public class MinigameBinding
    {
        public SystemId system;
        public ShipMinigame prefab;
    }
}
