/*
 * Tracks repair progress over an ordered panel array. Only the first panel starts unlocked, and
 * each completed panel unlocks the next one and posts a HUD notice. Progress is stored as an enum
 * value computed from the panel's index.
 */
using System;
using UnityEngine;

namespace CosmicIntern
{
    public class GameProgressController : MonoBehaviour
    {
        public ControlPanel[] panels;
        public GameHud hud;

        public ProgressState State { get; private set; }
        /// <summary>
        /// This is true only when the array holds exactly three panels and all three are repaired;
        /// any other length gives false.
        /// </summary>
        public bool AllRepaired => panels.Length == 3 && panels[0].Repaired && panels[1].Repaired && panels[2].Repaired;

        private void Start()
        {
            for (var i = 0; i < panels.Length; i++) panels[i].Unlocked = i == 0;
        }

        public void PanelCompleted(ControlPanel panel)
        {
            var index = Array.IndexOf(panels, panel);
            // For panel index i the state first becomes 2i+1, and if a later panel exists it is
            // replaced by 2(i+1). Index 0 gives 1 and then 2, while the last of three panels
            // (index 2) stays at 5.
            State = (ProgressState)(index * 2 + 1);
            if (index + 1 < panels.Length)
            {
                panels[index + 1].Unlocked = true;
                State = (ProgressState)((index + 1) * 2);
                // The message arguments are one-based, so completing index 0 reports panels 1 and
                // 2.
                hud.Notify(Loc.F("notify.panelRepaired", index + 1, index + 2));
            }
            else hud.Notify(Loc.T("notify.allPanels"));
        }

        public void SetResult(bool won) => State = won ? ProgressState.Won : ProgressState.Lost;
    }
}
