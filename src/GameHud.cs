/*
 * Redraws the heads-up display every frame from GameManager state: the timer readout, caption and
 * fill, the objective line and pips from the repaired panel count, the interaction prompt, the
 * fault list, the notification plate and the alarm strip. Notify and Warn store a text with an
 * expiry time, which Update clears and fades out. ShowResult is called separately to open the
 * result screen, and Update fades that screen in. Awake needs game, resultRoot and restartButton
 * assigned.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern
{
    public class GameHud : MonoBehaviour
    {
        public GameManager game;
        public PlayerInteractor player;
        public Text timerText;
        public Text objectiveText;
        public Text promptText;
        public Text alertText;
        public Text notificationText;
        public Text introText;
        public Text resultTitle;
        public Text resultDetail;
        public Image timerDisplay;
        public Image alarmStrip;
        public Text timerCaption;
        public Image timerFill;
        public Image[] progressPips;
        public RectTransform alertPlate;
        public RectTransform notificationPlate;
        public RectTransform promptPlate;
        public CanvasGroup notificationGroup;
        public GameObject resultRoot;
        public Button restartButton;
        public float notificationDuration = 5f;
        [Tooltip("Notifications that start a countdown (pods, cargo, section, doors, oxygen, reactor).")]
        public float urgentNotificationDuration = 10f;
        public float resultFadeDuration = 0.25f;
        /// <summary>
        /// The expiry uses scaled Time.time, so notifications hold while time is stopped. The shown
        /// time uses unscaled time and drives only the pop animation.
        /// </summary>
        float notificationUntil;
        float notificationShownAt;
        bool notificationUrgent;
        [System.NonSerialized] public Image notificationFrame;
        [System.NonSerialized] public Image notificationBadge;
        readonly StringBuilder alerts = new StringBuilder();
        float resultShownAt;
        CanvasGroup resultGroup;

        void Awake()
        {
            resultGroup = resultRoot.GetComponent<CanvasGroup>();
            resultRoot.SetActive(false);
            restartButton.onClick.AddListener(game.Restart);
            DirectionIndicator.CreatePanelGuide();
            HudStyle.Apply(this);
        }

        public void Notify(string text) => Notify(text, notificationDuration);

        public void Warn(string text, float seconds)
        {
            Notify(text, seconds);
            // Set after Notify, because Notify clears the urgent flag.
            notificationUrgent = true;
        }

        public void Notify(string text, float seconds)
        {
            notificationText.text = text;
            // Every notification lasts at least half a second, even with zero or negative seconds.
            notificationUntil = Time.time + Mathf.Max(0.5f, seconds);
            notificationShownAt = Time.unscaledTime;
            notificationUrgent = false;
        }

        /// <summary>
        /// Rounds up, so 59.2 s shows "01:00", 0.1 s shows "00:01" and 125 s shows "02:05".
        /// </summary>
        public static string TimeLabel(float seconds)
        {
            int rounded = Mathf.CeilToInt(seconds);
            return $"{rounded / 60:00}:{rounded % 60:00}";
        }

        void Update()
        {
            // Fade the result screen in.
            if (game.Ended && resultGroup)
                resultGroup.alpha = Mathf.Clamp01((Time.unscaledTime - resultShownAt) / Mathf.Max(0.01f, resultFadeDuration));

            // The reactor counts as online whenever the Power system is not active.
            bool reactorOnline = !game.systems.IsActive(SystemId.Power);
            bool danger = game.Started && game.timer.Remaining < 60f && !game.Ended;
            Color paper = new Color(0.91f, 0.89f, 0.84f), gold = new Color(0.91f, 0.68f, 0.39f),
                  red = new Color(1f, 0.36f, 0.29f);

            timerText.text = !reactorOnline || !game.Started ? "--:--"
                : game.Won ? Loc.T("hud.safe")
                : TimeLabel(game.timer.Remaining);
            // In danger, the lerp factor swings between 0 and 0.36 at 5 rad/s, so the digits pulse
            // from pure red toward paper.
            timerText.color = !reactorOnline ? new Color(0.35f, 0.38f, 0.39f)
                : danger ? Color.Lerp(red, paper, 0.18f + 0.18f * Mathf.Sin(Time.time * 5f))
                : paper;
            timerDisplay.color = new Color(0.055f, 0.065f, 0.07f, 0.94f);
            if (timerCaption)
            {
                timerCaption.text = Loc.T(!reactorOnline ? "hud.powerOffline"
                    : !game.Started ? "hud.standby"
                    : game.Won ? "hud.cancelled" : "hud.selfDestruct");
                timerCaption.color = game.Started ? gold : new Color(0.52f, 0.57f, 0.58f);
            }
            if (timerFill)
            {
                // With 150 of 300 s remaining, the fill is 0.5. Max(1, duration) keeps a zero
                // duration from dividing by zero.
                timerFill.fillAmount = reactorOnline && game.Started
                    ? game.timer.Remaining / Mathf.Max(1f, game.timer.duration) : 0f;
                timerFill.color = danger ? red : gold;
            }
            int repaired = 0;
            foreach (ControlPanel panel in game.progress.panels) if (panel.Repaired) repaired++;
            // Three repaired panels mean the abort is ready. Otherwise the line names the next
            // panel, repaired + 1.
            objectiveText.text = repaired == 3 ? Loc.T("hud.abortReady")
                : Loc.F("hud.reorder", repaired + 1);
            // Repaired pips turn green, the current one gold and the rest dark.
            if (progressPips != null)
                for (int i = 0; i < progressPips.Length; i++)
                    if (progressPips[i])
                        progressPips[i].color = i < repaired ? new Color(0.56f, 0.74f, 0.65f)
                            : i == repaired ? gold : new Color(0.18f, 0.22f, 0.23f);

            // A null Nearest fails both type tests, so prompting is false and current.Prompt is
            // read only for a non-null target.
            Interactable current = player.Nearest;
            // Prompt only for repairable modules and unlocked panels.
            bool prompting = (current is RepairModule module ? module.systems.CanRepair(module.system)
                : !(current is Door) && current is ControlPanel controlPanel && controlPanel.Unlocked) && !game.Ended && !game.InputBlocked;
            promptText.text = prompting ? current.Prompt : "";
            introText.gameObject.SetActive(false);
            // Compared against scaled time, matching notificationUntil.
            if (Time.time > notificationUntil) notificationText.text = "";

            alerts.Clear();
            foreach (SystemDefinition definition in game.systems.definitions)
            {
                // After the game ends, every definition is skipped, so the list comes out empty.
                if (!definition.active || game.Ended) continue;
                alerts.Append(game.systems.Label(definition.id)).Append(": ");
                // A fault either still waits for its repair to start, showing the start window, or
                // shows its state plus any running countdown.
                if (definition.WaitingForRepairStart)
                    alerts.Append(Loc.T("hud.cancelWithin")).Append(" ").Append(TimeLabel(definition.startWindowRemaining));
                else
                {
                    alerts.Append(Loc.SystemState(definition.id));
                    if (definition.countdown != null && definition.countdown.Running)
                        alerts.Append("  ").Append(TimeLabel(definition.countdown.Remaining));
                }
                alerts.AppendLine();
            }
            if (game.CargoLost && !game.Ended) alerts.AppendLine(Loc.T("hud.cargoLost"));
            if (game.CrewEvacuated && !game.Ended) alerts.AppendLine(Loc.T("hud.crewGone"));
            if (game.Started && !game.Ended)
            {
                // With the game running and no active fault, the list still shows where to go
                // next.
                bool anyFault = System.Array.Exists(game.systems.definitions, f => f.active);
                if (!anyFault) alerts.AppendLine(repaired == 3 ? Loc.T("hud.noFaultsAbort") : Loc.F("hud.noFaultsReorder", repaired + 1));
            }
            alertText.text = alerts.ToString();

            // The plate grows with the list so each fault stays on its own line.
            int activeCount = 0;
            foreach (SystemDefinition definition in game.systems.definitions) if (definition.active) activeCount++;
            if (alertPlate)
            {
                int extra = (game.CargoLost ? 1 : 0) + (game.CrewEvacuated ? 1 : 0);
                alertPlate.gameObject.SetActive(!game.Ended && !game.InputBlocked && activeCount + extra > 0);
                // Two faults plus lost cargo give 44 + 3 × 24 = 116 units, with the text 40 less
                // at 76. At least one row is sized even when the plate is hidden.
                alertPlate.sizeDelta = new Vector2(alertPlate.sizeDelta.x, 44f + Mathf.Max(1, activeCount + extra) * 24f);
                alertText.rectTransform.sizeDelta = new Vector2(alertText.rectTransform.sizeDelta.x, alertPlate.sizeDelta.y - 40f);
            }
            if (notificationPlate)
            {
                notificationPlate.gameObject.SetActive(!game.Ended && !string.IsNullOrEmpty(notificationText.text));
                notificationPlate.anchoredPosition = new Vector2(0f, -62f);
                // The width follows the text plus a 96-unit margin, clamped to 340–480. The text
                // is then measured at that wrapped width, and the height is divided by
                // pixelsPerUnit to get layout units.
                float width = Mathf.Clamp(notificationText.preferredWidth + 96f, 340f, 480f);
                notificationText.resizeTextForBestFit = false;
                var settings = notificationText.GetGenerationSettings(new Vector2(width - 96f, 0f));
                float textHeight = notificationText.cachedTextGeneratorForLayout.GetPreferredHeight(notificationText.text, settings) / notificationText.pixelsPerUnit;
                notificationPlate.sizeDelta = new Vector2(width, Mathf.Max(56f, textHeight + 20f));
                notificationText.rectTransform.anchoredPosition = new Vector2(20f, 0f);
                notificationText.rectTransform.sizeDelta = new Vector2(width - 96f, textHeight + 4f);
                // A little pop when a notification appears.
                float age = Time.unscaledTime - notificationShownAt;
                // A damped cosine, 1.18 at age 0, near 1 after half a second, since exp(-4.5) ≈
                // 0.011.
                float pop = 1f + 0.18f * Mathf.Exp(-age * 9f) * Mathf.Cos(age * 22f);
                notificationPlate.localScale = Vector3.one * pop;
                // Caution = amber, pulsing red emergency = distress red.
                Color caution = notificationUrgent ? new Color(1f, 0.3f, 0.22f) : new Color(0.96f, 0.7f, 0.33f);
                // Urgent frames pulse their alpha between 0.55 and 1, and others stay fully
                // opaque.
                float pulse = notificationUrgent
                    ? 0.55f + 0.45f * Mathf.Abs(Mathf.Sin(Time.unscaledTime * 5f)) : 1f;
                if (notificationFrame) notificationFrame.color = new Color(caution.r, caution.g, caution.b, pulse);
                if (notificationBadge)
                {
                    notificationBadge.color = caution;
                    notificationBadge.rectTransform.anchoredPosition = new Vector2(-width * 0.5f + 32f, 0f);
                }
            }
            if (notificationGroup)
                notificationGroup.alpha = Mathf.Clamp01((notificationUntil - Time.time) / 0.4f);
            if (promptPlate) promptPlate.gameObject.SetActive(!string.IsNullOrEmpty(promptText.text));
            alarmStrip.gameObject.SetActive(game.Started && !game.Ended);
            // In danger the strip's alpha oscillates between 0.25 and 0.85; otherwise it stays at
            // 0.5.
            alarmStrip.color = new Color(1f, 0.36f, 0.29f, danger ? 0.55f + 0.3f * Mathf.Sin(Time.time * 5f) : 0.5f);
        }

        public void ShowResult()
        {
            // The start time is set and alpha zeroed before the screen is activated, so the fade
            // in Update begins from transparent.
            resultShownAt = Time.unscaledTime;
            if (resultGroup) resultGroup.alpha = 0f;
            resultRoot.SetActive(true);
            int ending = game.EndingNumber;
            resultTitle.text = Loc.T($"ending.{ending}");
            // Green for a win, amber if the captain survived, red otherwise.
            resultTitle.color = game.Won ? new Color(0.3f, 1f, 0.65f)
                : game.CaptainSurvived ? new Color(1f, 0.8f, 0.35f)
                : new Color(1f, 0.3f, 0.3f);
            resultDetail.text = $"{Loc.F("result.ending", ending)}\n\n{Loc.T($"ending.summary.{ending}")}\n{game.EndReason}\n{Loc.T(game.CargoLost ? "result.cargoLost" : "result.cargoSecured")}";
            var label = restartButton.GetComponentInChildren<Text>();
            if (label) label.text = Loc.T("result.restart");
        }
    }
}
