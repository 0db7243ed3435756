/*
 * Runs a subset-sum puzzle: the player toggles container buttons until their weights add up to a
 * target, then confirms with the button or Enter. ResetAttempt picks a random problem, shows only
 * as many containers as it has weights, and clears the selection. Toggle and Refresh keep the
 * running sum and the status line in step. Submit succeeds only on an exact match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    [System.Serializable]
    public class CargoProblem
    {
        /// <summary>
        /// The default problem's target of 13 is reachable as 5 + 8.
        /// </summary>
        public int target = 13;
        public int[] weights = { 3, 5, 8, 12, 17 };
    }

    public class CargoJettisonMinigame : ShipMinigame
    {
        public Button[] containers;
        public Button confirm;
        public Text targetLabel;
        public CargoProblem[] problems = { new CargoProblem() };

        CargoProblem problem;
        bool[] selected;
        int sum;

        /// <summary>
        /// Either Enter key is handed to HandleKey, which submits.
        /// </summary>
        protected override Key[] Keys { get { return new[] { Key.Enter, Key.NumpadEnter }; } }

        void Awake()
        {
            for (int i = 0; i < containers.Length; i++)
            {
                // Copying the index gives each listener its own value instead of the shared loop
                // variable.
                int index = i;
                containers[i].onClick.AddListener(() => Toggle(index));
            }
            confirm.onClick.AddListener(Submit);
        }

        protected override void ResetAttempt()
        {
            problem = problems[Random.Range(0, problems.Length)];
            selected = new bool[problem.weights.Length];
            instruction.text = Loc.T("cargo.instruction");
            targetLabel.text = Loc.F("cargo.target", problem.target);
            Text confirmText = confirm.GetComponentInChildren<Text>();
            if (confirmText) confirmText.text = Loc.T("cargo.confirm");
            // Containers beyond the weight count are hidden, so the containers array needs at
            // least as many buttons as the longest weights array.
            for (int i = 0; i < containers.Length; i++) containers[i].gameObject.SetActive(i < problem.weights.Length);
            Refresh();
        }

        public void Toggle(int index)
        {
            // Ignores clicks made outside an active attempt.
            if (!Playing) return;
            selected[index] = !selected[index];
            Refresh();
        }

        void Refresh()
        {
            sum = 0;
            List<string> parts = new List<string>();
            for (int i = 0; i < selected.Length; i++)
            {
                containers[i].GetComponent<Image>().color = selected[i] ? Good : Neutral;
                containers[i].GetComponentInChildren<Text>().text = problem.weights[i] + Loc.T("cargo.unit") + (selected[i] ? Loc.T("cargo.selected") : "");
                if (selected[i]) { sum += problem.weights[i]; parts.Add(problem.weights[i].ToString()); }
            }
            // Selecting 5 and 8 against a target of 13 shows "5 + 8 = 13 / 13" followed by the
            // unit.
            status.text = (parts.Count == 0 ? "0" : string.Join(" + ", parts)) + " = " + sum + " / " + problem.target + Loc.T("cargo.unit");
        }

        public void Submit()
        {
            if (!Playing) return;
            // Only an exact sum passes; going over or under fails.
            if (sum == problem.target) Succeed(); else Fail();
        }

        protected override void HandleKey(Key key)
        {
            Submit();
        }
    }
}
