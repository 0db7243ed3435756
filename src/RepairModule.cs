/*
 * An interactable for one ship system. It asks ShipSystemsController whether that system can be
 * repaired and adapts its priority, prompt and action to the answer. Interacting opens a minigame
 * when one accepts this module, otherwise it repairs directly, and it shows the prompt's message
 * if no repair happens.
 */
using UnityEngine;

namespace CosmicIntern
{
    /// <summary>A ship system module the captain can repair.</summary>
    public class RepairModule : Interactable
    {
        public ShipSystemsController systems;
        public SystemId system;
        [Min(0f), Tooltip("How close the captain must stand to the module's edge. 0 = default interaction radius.")]
        public float reach;

        public override float Reach => reach;

        /// <summary>
        /// A repairable module outranks nearby objects in PlayerInteractor's scoring, and one that
        /// cannot be repaired ranks below them.
        /// </summary>
        public override int Priority => systems.CanRepair(system) ? 10 : -1;

        public override string Prompt => "E  " + (systems.CanRepair(system)
            ? Loc.SystemAction(system)
            : systems.Label(system) + Loc.T(
                system == SystemId.CargoJettison && systems.game.CargoLost ? "prompt.cargoLost"
                : system == SystemId.EscapePods && systems.game.CrewEvacuated ? "prompt.crewGone"
                : "prompt.systemOk"));

        public override void Interact(PlayerInteractor player)
        {
            if (systems.CanRepair(system)
                && systems.game.minigames && systems.game.minigames.Open(this))
                return;
            // Substring(3) drops the leading "E" and two spaces from the prompt before showing it
            // as a notice.
            if (!systems.Repair(system))
                systems.game.hud.Notify(Prompt.Substring(3));
        }
    }
}
