/*
 * Each frame sets a lamp colour and a text label from either a control panel or a repair module;
 * if both are assigned, the module's values are written last and win.
 */
using UnityEngine;

namespace CosmicIntern
{
    public class WorldStatusView : MonoBehaviour
    {
        public ControlPanel panel;
        public RepairModule module;
        public SpriteRenderer lamp;
        public TextMesh label;
        [Tooltip("Show the placeholder world text. Off: DepthSort would draw it above the deck; the HUD prompt shows the same state.")]
        public bool showLabel = false;
        public Color offline = new Color(.30f, .36f, .44f), ready = new Color(.2f, .85f, 1f), repaired = new Color(.3f, 1, .55f), fault = new Color(1, .25f, .28f);

        void Awake()
        {
            // Disabling the MeshRenderer keeps the label text updating but hides it unless
            // showLabel is on.
            if (label)
            {
                MeshRenderer renderer = label.GetComponent<MeshRenderer>();
                if (renderer) renderer.enabled = showLabel;
            }
        }

        void Update()
        {
            if (panel)
            {
                lamp.color = panel.Repaired ? repaired : fault;
                label.text = Loc.F("world.panel", panel.panelNumber) + "\n" + Loc.T(!panel.Unlocked ? "world.offline" : panel.Repaired ? "world.repaired" : "world.modules");
            }
            if (module)
            {
                bool gone = module.systems.IsGone(module.system);
                lamp.color = gone ? offline : module.systems.IsActive(module.system) ? fault : repaired;
                // A gone module reads crewGone for escape pods and cargoLost for any other system;
                // otherwise a repairable system shows its "state." key and any other shows
                // world.ok.
                label.text = module.systems.Label(module.system) + "\n" + Loc.T(gone ? module.system == SystemId.EscapePods ? "hud.crewGone" : "hud.cargoLost" : module.systems.CanRepair(module.system) ? "state." + module.system : "world.ok");
            }
        }
    }
}
