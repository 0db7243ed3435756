/*
 * Restyles an existing GameHud in one pass. It repositions and resizes the timer, mission card,
 * fault warning, toast, prompt and result screen, gives plates and bars a rounded translucent
 * sprite, sets fonts and colors, and hides accent children by name. It also creates a Frame and a
 * Badge under the toast plate and stores them on the hud. Optional parts are skipped with Unity's
 * null checks, while timerDisplay, objectiveText, resultRoot and restartButton are used directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern
{
    public static class HudStyle
    {
        /// <summary>
        /// Plate supplies only the black base; each use sets its own alpha through PlateLook.
        /// </summary>
        private static readonly Color Plate = new(0f, 0f, 0f, 0.78f);
        private static readonly Color Amber = new(0.96f, 0.70f, 0.33f);
        private static readonly Color Paper = new(0.96f, 0.95f, 0.91f);

        public static void Apply(GameHud hud)
        {
            var timerRoot = (RectTransform)hud.timerDisplay.transform;
            // Shape sets anchoredPosition and sizeDelta but leaves anchors and pivot alone, so
            // these offsets are measured from whatever anchors the timer already has.
            Shape(timerRoot, new Vector2(-138f, -72f), new Vector2(236f, 108f));
            PlateLook(hud.timerDisplay, 0.78f);
            // Hide ignores any of these names that are not found among the timer's direct
            // children.
            foreach (var child in new[] { "Upper edge", "Lower edge", "Left edge", "Right edge" }) Hide(timerRoot, child);
            if (hud.timerCaption) Style(hud.timerCaption, new Vector2(0f, 34f), new Vector2(210f, 22f), 14, TextAnchor.MiddleCenter);
            Style(hud.timerText, new Vector2(0f, -2f), new Vector2(214f, 62f), 48, TextAnchor.MiddleCenter);

            // Countdown meter: a single rounded bar.
            var track = timerRoot.Find("Countdown track") as RectTransform;
            if (track)
            {
                Shape(track, new Vector2(0f, -40f), new Vector2(196f, 5f));
                Round(track.GetComponent<Image>(), new Color(1f, 1f, 1f, 0.14f));
            }
            // The fill is given the same position and size as the track, so it lies exactly over
            // it.
            if (hud.timerFill) Shape(hud.timerFill.rectTransform, new Vector2(0f, -40f), new Vector2(196f, 5f));
            if (hud.alarmStrip) Shape(hud.alarmStrip.rectTransform, new Vector2(0f, 50f), new Vector2(180f, 3f));

            // Mission card: fixed width and discrete step pips.
            var objective = hud.objectiveText.transform.parent as RectTransform;
            // The "as" cast yields null when the parent is not a RectTransform, and then the whole
            // card block is skipped.
            if (objective)
            {
                Shape(objective, new Vector2(190f, -66f), new Vector2(340f, 96f));
                PlateLook(objective.GetComponent<Image>(), 0.78f);
                Hide(objective, "Progress accent");
                var caption = objective.Find("Progress caption");
                if (caption) Style(caption.GetComponent<Text>(), new Vector2(-10f, 30f), new Vector2(300f, 22f), 14, TextAnchor.UpperLeft, Amber);
                Style(hud.objectiveText, new Vector2(-10f, 0f), new Vector2(300f, 42f), 17, TextAnchor.UpperLeft);
                if (hud.progressPips != null)
                {
                    for (var i = 0; i < hud.progressPips.Length; i++)
                    {
                        if (!hud.progressPips[i]) continue;
                        // Pips are spaced 104 units apart starting at −104, so three pips sit at
                        // −104, 0 and 104. Their width of 92 leaves 12-unit gaps, and any extra
                        // pips continue to the right.
                        Shape(hud.progressPips[i].rectTransform, new Vector2(-104f + i * 104f, -34f), new Vector2(92f, 6f));
                        // Passing the pip's own color means only the sprite and slicing change
                        // here.
                        Round(hud.progressPips[i], hud.progressPips[i].color);
                    }
                }
            }

            // Fault warning: pinned under the mission card with its own fixed
            // top edge, so the message can never slide over the progress text.
            if (hud.alertPlate)
            {
                // The pivot is set before Shape, so y = −122 fixes the top edge and extra height
                // grows downward. Shape keeps the plate's existing height.
                hud.alertPlate.pivot = new Vector2(0.5f, 1f);
                Shape(hud.alertPlate, new Vector2(190f, -122f), new Vector2(340f, hud.alertPlate.sizeDelta.y));
                PlateLook(hud.alertPlate.GetComponent<Image>(), 0.78f);
                Hide(hud.alertPlate, "Fault accent");
                var caption = hud.alertPlate.Find("Fault caption");
                if (caption) Style(caption.GetComponent<Text>(), new Vector2(-10f, -20f), new Vector2(300f, 22f), 14, TextAnchor.UpperLeft, new Color(1f, 0.45f, 0.38f));
                hud.alertText.rectTransform.anchoredPosition = new Vector2(-10f, -38f);
                hud.alertText.rectTransform.sizeDelta = new Vector2(300f, hud.alertText.rectTransform.sizeDelta.y);
                hud.alertText.font = GameFont.Main;
                hud.alertText.fontSize = 15;
                hud.alertText.color = Paper;
                hud.alertText.lineSpacing = 1.1f;
                // Unlike Style, this turns best fit off, so the alert text stays at size 15
                // whatever its length.
                hud.alertText.resizeTextForBestFit = false;
            }

            // Toast: anchor/pivot kept in sync so the plate stays centered at top.
            if (hud.notificationPlate)
            {
                hud.notificationPlate.anchorMin = hud.notificationPlate.anchorMax = new Vector2(0.5f, 1f);
                hud.notificationPlate.pivot = new Vector2(0.5f, 1f);
                PlateLook(hud.notificationPlate.GetComponent<Image>(), 0.92f);
                Hide(hud.notificationPlate, "Notification accent");
                // Style receives the text's existing size, so only its position, font and color
                // change.
                Style(hud.notificationText, Vector2.zero, hud.notificationText.rectTransform.sizeDelta, 18, TextAnchor.MiddleCenter, Paper, FontStyle.Bold);

                // Thin rounded outline plus a small badge.
                var frame = new GameObject("Frame", typeof(RectTransform)).AddComponent<Image>();
                // Passing false to SetParent keeps the local layout values set below instead of
                // preserving the world placement.
                frame.transform.SetParent(hud.notificationPlate, false);
                frame.rectTransform.anchorMin = Vector2.zero;
                frame.rectTransform.anchorMax = Vector2.one;
                // Anchors spanning 0–1 with zero offsets make the frame fill the whole plate.
                frame.rectTransform.offsetMin = frame.rectTransform.offsetMax = Vector2.zero;
                frame.sprite = UiSprites.RoundedFrame;
                frame.type = Image.Type.Sliced;
                // A higher multiplier draws the sliced border smaller, so 4 gives a thin outline
                // while the badge uses 1.2 for rounder corners.
                frame.pixelsPerUnitMultiplier = 4f;
                // These decorative images are made non-raycast so they do not catch pointer input
                // meant for controls.
                frame.raycastTarget = false;
                // Every call to Apply creates a new Frame and Badge and points these hud fields at
                // the newest ones.
                hud.notificationFrame = frame;

                var badge = new GameObject("Badge", typeof(RectTransform)).AddComponent<Image>();
                badge.transform.SetParent(hud.notificationPlate, false);
                badge.rectTransform.sizeDelta = new Vector2(34f, 34f);
                badge.sprite = UiSprites.Rounded;
                badge.type = Image.Type.Sliced;
                badge.pixelsPerUnitMultiplier = 1.2f;
                badge.raycastTarget = false;
                var mark = new GameObject("Mark", typeof(RectTransform)).AddComponent<Text>();
                mark.transform.SetParent(badge.transform, false);
                mark.rectTransform.sizeDelta = new Vector2(34f, 34f);
                mark.font = GameFont.Main;
                mark.fontSize = 26;
                mark.fontStyle = FontStyle.Bold;
                mark.color = Color.black;
                mark.alignment = TextAnchor.MiddleCenter;
                mark.text = "!";
                mark.raycastTarget = false;
                hud.notificationBadge = badge;
            }

            if (hud.promptPlate)
            {
                PlateLook(hud.promptPlate.GetComponent<Image>(), 0.8f);
                Style(hud.promptText, Vector2.zero, hud.promptText.rectTransform.sizeDelta, 15, TextAnchor.MiddleCenter, Amber);
            }
            var scrim = hud.resultRoot.GetComponent<Image>();
            if (scrim) scrim.color = new Color(0f, 0f, 0f, 0.93f);
            // The title is raised 20 units from wherever it currently sits, so the offset is
            // relative and not absolute.
            Style(hud.resultTitle, hud.resultTitle.rectTransform.anchoredPosition + Vector2.up * 20f, new Vector2(900f, 80f), 50, TextAnchor.MiddleCenter, null, FontStyle.Bold);
            Style(hud.resultDetail, hud.resultDetail.rectTransform.anchoredPosition, new Vector2(760f, 110f), 19, TextAnchor.MiddleCenter, new Color(0.78f, 0.78f, 0.76f));
            var buttonImage = hud.restartButton.GetComponent<Image>();
            // The restart button gets a faint rounded background at 10% white.
            if (buttonImage) Round(buttonImage, new Color(1f, 1f, 1f, 0.10f));
            var label = hud.restartButton.GetComponentInChildren<Text>();
            if (label)
            {
                label.font = GameFont.Main;
                label.fontSize = 24;
                label.color = Paper;
            }
        }

        /// <summary>
        /// Shape only writes anchored position and size; anchors and pivot must be set by the
        /// caller if they matter.
        /// </summary>
        private static void Shape(RectTransform r, Vector2 position, Vector2 size)
        {
            r.anchoredPosition = position;
            r.sizeDelta = size;
        }

        private static void Hide(Transform parent, string child)
        {
            // Find with a plain name searches only direct children, and a missing child is
            // silently ignored.
            var t = parent.Find(child);
            if (t) t.gameObject.SetActive(false);
        }

        private static void Round(Image image, Color color)
        {
            // A null image is skipped, so callers can pass GetComponent results without checking
            // them.
            if (!image) return;
            image.sprite = UiSprites.Rounded;
            image.type = Image.Type.Sliced;
            image.pixelsPerUnitMultiplier = 4f;
            image.color = color;
        }

        private static void PlateLook(Image image, float alpha = 0.78f) => Round(image, new Color(Plate.r, Plate.g, Plate.b, alpha));

        /// <summary>
        /// Applies a shared font and layout to a label, and leaves the existing color when color is
        /// null.
        /// </summary>
        private static void Style(Text text, Vector2 position, Vector2 size, int fontSize, TextAnchor align, Color? color = null, FontStyle style = FontStyle.Normal)
        {
            if (!text) return;
            text.font = GameFont.Main;
            text.fontStyle = style;
            text.alignment = align;
            text.rectTransform.anchoredPosition = position;
            text.rectTransform.sizeDelta = size;
            // Keep translated lines inside their panels: scale down before wrapping wider.
            text.fontSize = fontSize;
            text.resizeTextForBestFit = true;
            // Best fit may shrink text to half its size but never below 9. Size 48 can drop to 24,
            // while sizes 14 and 18 can drop to 9.
            text.resizeTextMinSize = Mathf.Max(9, fontSize / 2);
            text.resizeTextMaxSize = fontSize;
            if (color.HasValue) text.color = color.Value;
            // Clearing the material makes the label use the default UI material.
            text.material = null;
        }
    }
}
