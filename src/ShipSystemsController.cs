/*
 * Holds the ship's fault state: each SystemDefinition carries configured timings plus runtime
 * flags, and the controller activates, engages, repairs and expires those faults, raising
 * Activated, Repaired and Changed. Activate starts the fault's emergency countdown and, when
 * configured, a start window that drains in Update until Engage marks the fault engaged. When
 * either timer runs out, Expire applies the fault's ExpiryOutcome through GameManager. Abort
 * self-destruct is not a fault: activating it wins the game when all repairs are done and only
 * posts a notice otherwise.
 */
using System;
using UnityEngine;

namespace CosmicIntern
{
    [Serializable]
    public class SystemDefinition
    {
        public SystemId id;
        [Tooltip("Fallback label; the displayed name comes from localization.")]
        public string displayName;
        [Tooltip("Zero means this fault has no secondary countdown."), Min(0)]
        public float emergencySeconds;
        public ExpiryOutcome expiryOutcome;
        [Tooltip("Seconds the player has to open this fault's minigame before it expires. " +
                 "Zero disables the window."), Min(0)]
        public float startWindowSeconds;
        /// <summary>
        /// Runtime fields are not serialized and are reset by Activate each time the fault starts.
        /// </summary>
        [NonSerialized] public bool active;
        // True once the player has started this fault's minigame; until then the fault
        // waits against startWindowRemaining.
        [NonSerialized] public bool engaged;
        [NonSerialized] public float startWindowRemaining;
        [NonSerialized] public EmergencyCountdown countdown;
        /// <summary>
        /// True only while the fault is active, not yet engaged, and has a start window configured.
        /// </summary>
        public bool WaitingForRepairStart => active && !engaged && startWindowSeconds > 0;
    }

    public class ShipSystemsController : MonoBehaviour
    {
        public event Action Changed;
        public event Action<SystemId> Activated;
        public event Action<SystemId> Repaired;
        public GameManager game;
        public SystemDefinition[] definitions;

        /// <summary>
        /// Returns the first definition with this id, or null when none matches, so a duplicate id
        /// is never used.
        /// </summary>
        public SystemDefinition Get(SystemId id) => Array.Find(definitions, x => x.id == id);
        public string Label(SystemId id) => Loc.SystemName(id);
        public bool IsActive(SystemId id) => Get(id)?.active == true;
        /// <summary>
        /// A system counts as gone once its loss has already happened: cargo lost for the cargo
        /// jettison, crew evacuated for the escape pods.
        /// </summary>
        public bool IsGone(SystemId id) =>
            id == SystemId.CargoJettison && game.CargoLost ||
            id == SystemId.EscapePods && game.CrewEvacuated;
        public bool CanRepair(SystemId id) => IsActive(id) && !IsGone(id);

        public void Activate(SystemId id)
        {
            if (game.Ended) return;
            if (id == SystemId.AbortSelfDestruct)
            {
                if (game.progress.AllRepaired)
                    game.Win();
                else
                    game.hud.Notify(Loc.T("notify.abortInterlock"));
                return;
            }
            var fault = Get(id);
            // Activating an unknown, already active or gone system does nothing, so repeated
            // activations neither restart timers nor re-announce.
            if (fault == null || fault.active || IsGone(id)) return;
            fault.active = true;
            fault.engaged = false;
            fault.startWindowRemaining = fault.startWindowSeconds;
            fault.countdown = new EmergencyCountdown(fault.displayName,
                fault.emergencySeconds);
            fault.countdown.Expired += () => Expire(fault);
            // Faults with any timer get the longer urgent notification duration.
            bool urgent = fault.startWindowSeconds > 0 || fault.emergencySeconds > 0;
            game.hud.Warn(ActivationMessage(fault),
                urgent ? game.hud.urgentNotificationDuration : game.hud.notificationDuration);
            Activated?.Invoke(id);
            Changed?.Invoke();
        }

        string ActivationMessage(SystemDefinition fault)
        {
            // The start window is preferred over the emergency time; a start window of 0 with 12.4
            // emergency seconds shows 13 after rounding up.
            float time = fault.startWindowSeconds > 0 ? fault.startWindowSeconds :
                         fault.emergencySeconds;
            return Loc.F("on." + fault.id, Mathf.CeilToInt(time));
        }

        // Localized loss reason keyed by the failing system.
        public static string LossReason(SystemId id)
        {
            // Falls back to the generic ship-lost reason when no system-specific text exists.
            return Loc.Has("reason." + id) ? Loc.T("reason." + id) : Loc.T("reason.shipLost");
        }

        // Called when the player starts a fault's minigame; its start window stops running out.
        public void Engage(SystemId id)
        {
            var fault = Get(id);
            if (fault == null || !fault.active) return;
            fault.engaged = true;
        }

        void Expire(SystemDefinition fault)
        {
            // Ignored once the game is over or the fault is no longer active, so a second expiry
            // of the same fault has no effect.
            if (game.Ended || !fault.active) return;
            fault.countdown?.Stop();
            switch (fault.expiryOutcome)
            {
                // Losing cargo and evacuating crew clear the fault and let play continue,
                // detaching keeps it active, and any other outcome loses the game.
                case ExpiryOutcome.LoseCargo:
                    fault.active = false;
                    game.MarkCargoLost();
                    Changed?.Invoke();
                    break;
                case ExpiryOutcome.CrewEvacuates:
                    fault.active = false;
                    game.EvacuateCrew();
                    Changed?.Invoke();
                    break;
                case ExpiryOutcome.DetachMainSection:
                    game.DetachMainSection(Loc.T("reason.detach"));
                    break;
                default:
                    game.Lose(LossReason(fault.id));
                    break;
            }
        }

        public bool Repair(SystemId id)
        {
            // CanRepair already requires the fault to be active and its system not gone, so Get
            // cannot return null past this line.
            if (game.Ended || !CanRepair(id)) return false;
            var fault = Get(id);
            fault.active = false;
            fault.countdown?.Stop();
            if (id == SystemId.CargoJettison) AchievementStore.Unlock("precious");
            // Abandoning the escape pods stays silent; every other repair announces itself.
            if (id != SystemId.EscapePods) game.hud.Notify(Loc.T("off." + id));
            Repaired?.Invoke(id);
            Changed?.Invoke();
            return true;
        }

        public void StopCountdowns()
        {
            foreach (var fault in definitions) fault.countdown?.Stop();
        }

        void Update()
        {
            if (game.Ended) return;
            foreach (var fault in definitions)
            {
                // Countdowns tick only for active faults, and a tick can end the game, hence the
                // check right after it.
                if (fault.active) fault.countdown?.Tick(Time.deltaTime);
                if (game.Ended) break;
                // Ignored faults expire up front rather than waiting for a start.
                if (fault.WaitingForRepairStart)
                {
                    fault.startWindowRemaining -= Time.deltaTime;
                    // Reaching zero or below expires the fault exactly as its emergency countdown
                    // would.
                    if (fault.startWindowRemaining <= 0) Expire(fault);
                    if (game.Ended) break;
                }
            }
        }
    }
}
