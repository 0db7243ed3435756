/*
 * Runs a four-slot puzzle panel in which modules sit in slots. The panel counts as repaired once
 * every module's target system matches its slot's expected system. Awake validates the inspector
 * data, builds a starting arrangement that is not already solved and installs fresh module
 * instances. Views and input then call SwapModules, ExecuteSlot and Scan. Each of these checks its
 * guards, changes state and raises Changed so views can refresh. Completion is reported to game
 * progress once, and later swaps are refused.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CosmicIntern
{
    public class ControlPanel : Interactable
    {
        public GameManager game;
        public int panelNumber = 1;
        public PanelSlot[] slots = new PanelSlot[4];
        [Tooltip("Four distinct module identities. Target systems belong to modules, never to their current slots.")]
        public CommandModule[] moduleDefinitions = new CommandModule[4];
        [Tooltip("Module definition indices in Q/W/E/R order. Each index 0..3 must occur once; the resulting systems must not all match.")]
        public int[] initialModuleOrder = new[] { 3, 2, 1, 0 };
        [Min(0)] public int diagnosticCharges;
        public static readonly Key[] SlotKeys = { Key.Q, Key.W, Key.E, Key.R };
        public int DiagnosticsRemaining { get; private set; }
        public bool Repaired { get; private set; }
        public bool Unlocked { get; set; }
        public event Action Changed;
        public override string Prompt => Loc.F("prompt.panel", panelNumber, Loc.T(!Unlocked ? "prompt.panelNoAccess" : Repaired ? "prompt.panelRepaired" : "prompt.panelModules"));
        void Awake()
        {
            // With bad data the component disables itself, and Interact and ExecuteSlot then
            // ignore this panel.
            if (!ValidDefinitions()) { Debug.LogError("Panel " + panelNumber + ": configure four unique modules and four matching expected systems.", this); enabled = false; return; }
            // The array is cloned so the fallback below never overwrites the inspector array.
            var order = initialModuleOrder == null ? null : (int[])initialModuleOrder.Clone();
            // The fallback gives slot i the module meant for slot i+1, and slot 3 gets the module
            // for slot 0, so no slot starts correct. FindIndex always finds a match here because
            // ValidDefinitions has already passed.
            if (!ValidOrder(order) || CorrectOrder(order)) { order = new int[4]; for (int i = 0; i < 4; i++) order[i] = Array.FindIndex(moduleDefinitions, m => m.TargetSystem == slots[(i + 1) % 4].expectedSystem); }
            // Installed modules are new instances, so identifying them never alters the
            // definitions.
            for (int i = 0; i < 4; i++) { var source = moduleDefinitions[order[i]]; slots[i].Index = i; slots[i].KeyboardKey = SlotKeys[i]; slots[i].InstalledModule = new CommandModule(source.Id, source.TargetSystem); }
            DiagnosticsRemaining = Mathf.Max(0, diagnosticCharges);
        }
        public bool ValidDefinitions()
        {
            if (slots == null || moduleDefinitions == null || slots.Length != 4 || moduleDefinitions.Length != 4) return false;
            for (int i = 0; i < 4; i++)
            {
                if (slots[i] == null || moduleDefinitions[i] == null) return false;
                for (int o = 0; o < i; o++) if (slots[i].expectedSystem == slots[o].expectedSystem || moduleDefinitions[i].Id == moduleDefinitions[o].Id || moduleDefinitions[i].TargetSystem == moduleDefinitions[o].TargetSystem) return false;
                // Together with the distinctness checks above, this makes targets and expected
                // systems match one to one, so a solved arrangement always exists.
                if (Array.FindIndex(moduleDefinitions, m => m != null && m.TargetSystem == slots[i].expectedSystem) < 0) return false;
            }
            return true;
        }
        public bool ValidOrder(int[] order)
        {
            if (order == null || order.Length != 4) return false;
            // IndexOf returns the first occurrence, so a repeated index fails at its second
            // position. For {0,1,1,2}, i=2 finds index 1 and the method returns false.
            for (int i = 0; i < 4; i++) if (order[i] < 0 || order[i] >= 4 || Array.IndexOf(order, order[i]) != i) return false;
            return true;
        }
        public bool CorrectOrder(int[] order)
        {
            if (!ValidDefinitions() || !ValidOrder(order)) return false;
            for (int i = 0; i < 4; i++) if (moduleDefinitions[order[i]].TargetSystem != slots[i].expectedSystem) return false;
            return true;
        }
        public CommandModule ModuleAt(int slot) => slots[slot].InstalledModule;
        public bool IsCorrectSlot(int slot) => ModuleAt(slot).TargetSystem == slots[slot].expectedSystem;
        public int SlotOf(CommandModule module) => Array.FindIndex(slots, slot => slot.InstalledModule == module);
        public override void Interact(PlayerInteractor player)
        {
            if (!enabled || game.Ended) return;
            if (!Unlocked) { game.hud.Notify(Loc.T("notify.noAccess")); return; }
            game.panelWindow.Open(this);
        }
        public bool SwapModules(int fromSlot, int toSlot)
        {
            // Once Repaired is set, every later swap is refused, so PanelCompleted runs only once.
            if (!Unlocked || Repaired || game.Ended || fromSlot < 0 || fromSlot >= 4 || toSlot < 0 || toSlot >= 4 || fromSlot == toSlot) return false;
            var swap = slots[fromSlot].InstalledModule; slots[fromSlot].InstalledModule = slots[toSlot].InstalledModule; slots[toSlot].InstalledModule = swap;
            bool repaired = true;
            foreach (var slot in slots) if (slot.InstalledModule.TargetSystem != slot.expectedSystem) repaired = false;
            if (repaired) { Repaired = true; game.progress.PanelCompleted(this); }
            Changed?.Invoke();
            return true;
        }
        public bool ExecuteSlot(int index)
        {
            if (!Unlocked || game.Ended || !enabled || index < 0 || index >= 4) return false;
            // The active state is read before anything runs, so the check below can tell whether
            // this press newly switched the system on.
            var module = ModuleAt(index); bool correct = IsCorrectSlot(index); bool wasActive = game.systems.IsActive(module.TargetSystem);
            if (module.TargetSystem == SystemId.AbortSelfDestruct)
            {
                module.Identify();
                // The abort module works only from its correct slot after all panels are repaired.
                // Otherwise it is still identified and the player is told it is locked.
                if (correct && game.progress.AllRepaired) game.systems.Activate(module.TargetSystem); else game.hud.Notify(Loc.T("notify.abortLocked"));
                Changed?.Invoke(); return true;
            }
            // Only a wrong slot activates its system here. A correct press just identifies the
            // module.
            if (!correct) { game.systems.Activate(module.TargetSystem); game.Begin(); }
            module.Identify();
            // The slot message is skipped when the game has ended or when a wrong press newly
            // activated a system.
            if (!game.Ended && (correct || wasActive || !game.systems.IsActive(module.TargetSystem)))
                game.hud.Notify(SlotKeys[index] + " - " + game.systems.Label(module.TargetSystem) + Loc.T(correct ? "notify.correctSlot" : "notify.wrongSlot"));
            Changed?.Invoke();
            return true;
        }
        public bool Scan(CommandModule module)
        {
            if (!Unlocked || game.Ended || DiagnosticsRemaining <= 0 || module == null || module.Identified || SlotOf(module) < 0) return false;
            module.Identify(); DiagnosticsRemaining--; game.hud.Notify(Loc.F("notify.diagnostic", module.Id.ToString("00"), game.systems.Label(module.TargetSystem))); Changed?.Invoke();
            return true;
        }
    }
}
