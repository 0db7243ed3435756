/*
 * Shows one achievement banner at a time in the bottom-right corner. Create builds an overlay
 * canvas and adds the component, and Build then makes the panel hierarchy in code. While enabled,
 * the component queues every entry raised by AchievementStore.Unlocked. Update takes the next
 * entry when idle, slides the panel up, holds it, slides it out and then frees the slot. Timing
 * uses unscaled time, so toasts still play while the game's time scale is changed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern
{
    public sealed class AchievementToast : MonoBehaviour
    {
        public Sprite[] icons;
        public float showSeconds = 4.5f;
        public float slideSeconds = 0.35f;
        static readonly Vector2 Size = new Vector2(380f, 100f);
        readonly Queue<AchievementStore.Entry> queue = new Queue<AchievementStore.Entry>();
        RectTransform panel;
        Image icon;
        Image glow;
        Text caption;
        Text title;
        /// <summary>
        /// Negative means idle; otherwise it holds the unscaled time at which the current toast
        /// appeared.
        /// </summary>
        float shownAt = -1f;

        public static AchievementToast Create(Transform parent, Sprite[] icons)
        {
            GameObject canvasObject = new GameObject("Achievement Toast", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            canvasObject.transform.SetParent(parent, false);
            Canvas canvas = canvasObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 6000;
            CanvasScaler scaler = canvasObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1600f, 1000f);
            // Expand keeps the whole 1600x1000 reference area visible at any aspect ratio.
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            AchievementToast toast = canvasObject.AddComponent<AchievementToast>();
            toast.icons = icons;
            toast.Build();
            return toast;
        }

        void OnEnable() { AchievementStore.Unlocked += Enqueue; }
        void OnDisable() { AchievementStore.Unlocked -= Enqueue; }

        public void Enqueue(AchievementStore.Entry entry) { queue.Enqueue(entry); }

        void Build()
        {
            panel = Rect("Toast", transform, Size);
            // A bottom-right anchor and pivot make anchoredPosition an offset from that corner,
            // which Update animates.
            panel.anchorMin = panel.anchorMax = panel.pivot = new Vector2(1f, 0f);
            panel.gameObject.AddComponent<Image>().color = new Color(0.09f, 0.13f, 0.18f, 0.97f);
            RectTransform shade = Rect("Shade", panel, new Vector2(Size.x, Size.y * 0.5f));
            // With centre anchors, an offset of a quarter of the height places this half-height
            // rect flush with the bottom.
            shade.anchoredPosition = new Vector2(0f, -Size.y * 0.25f);
            shade.gameObject.AddComponent<Image>().color = new Color(0.05f, 0.07f, 0.1f, 0.55f);
            RectTransform edge = Rect("Edge", panel, new Vector2(Size.x, 2f));
            edge.anchoredPosition = new Vector2(0f, Size.y * 0.5f - 1f);
            edge.gameObject.AddComponent<Image>().color = new Color(0.4f, 0.62f, 0.82f, 0.9f);
            glow = Rect("Icon frame", panel, new Vector2(104f, 80f)).gameObject.AddComponent<Image>();
            glow.rectTransform.anchoredPosition = new Vector2(-Size.x * 0.5f + 62f, 0f);
            glow.color = new Color(0.4f, 0.62f, 0.82f, 0.35f);
            icon = Rect("Icon", glow.transform, new Vector2(100f, 76f)).gameObject.AddComponent<Image>();
            icon.preserveAspect = true;
            caption = Label("Caption", new Vector2(58f, 22f), 15, new Color(0.62f, 0.7f, 0.78f), FontStyle.Normal);
            title = Label("Title", new Vector2(58f, -12f), 19, Color.white, FontStyle.Bold);
            // The panel stays hidden until Update has an entry to show.
            panel.gameObject.SetActive(false);
        }

        Text Label(string name, Vector2 pos, int size, Color color, FontStyle style)
        {
            // Fonts under size 16 get a 22-high box; larger fonts get 48.
            RectTransform rect = Rect(name, panel, new Vector2(Size.x - 140f, size < 16 ? 22 : 48));
            rect.anchoredPosition = pos;
            Text text = rect.gameObject.AddComponent<Text>();
            text.font = GameFont.Main; text.fontSize = size; text.color = color; text.fontStyle = style;
            text.alignment = TextAnchor.MiddleLeft;
            // Best fit lets long titles shrink down to 11 but never grow past the requested size.
            text.resizeTextForBestFit = true; text.resizeTextMinSize = 11; text.resizeTextMaxSize = size;
            text.raycastTarget = false;
            return text;
        }

        static RectTransform Rect(string name, Transform parent, Vector2 size)
        {
            RectTransform rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.one * 0.5f;
            rect.sizeDelta = size;
            return rect;
        }

        void Update()
        {
            if (shownAt < 0f)
            {
                if (queue.Count == 0) return;
                AchievementStore.Entry entry = queue.Dequeue();
                caption.text = Loc.T("achievements.toast");
                title.text = entry.Title;
                // A missing sprite array or an out-of-range index gives no sprite, and the icon is
                // then hidden rather than drawn blank.
                icon.sprite = icons != null && entry.icon < icons.Length ? icons[entry.icon] : null;
                icon.enabled = icon.sprite;
                shownAt = Time.unscaledTime;
                panel.gameObject.SetActive(true);
                GameAudio.PlayAchievement();
            }
            float elapsed = Time.unscaledTime - shownAt;
            // Time on screen is the hold plus two slides: 4.5 + 0.7 = 5.2 s with the defaults.
            float total = showSeconds + slideSeconds * 2f;
            // t ramps 0 to 1 over the first slide and 1 to 0 over the last; at 0.175 s into a 0.35
            // s slide it is 0.5 before smoothing.
            float t = Mathf.Min(Mathf.Clamp01(elapsed / slideSeconds), Mathf.Clamp01((total - elapsed) / slideSeconds));
            // Smoothstep eases both ends of each slide.
            t = t * t * (3f - 2f * t);
            // At t = 0 the panel sits 10 units below the screen bottom, fully hidden; at t = 1 it
            // sits 18 units above it.
            panel.anchoredPosition = new Vector2(-18f, Mathf.Lerp(-Size.y - 10f, 18f, t));
            // Glow alpha holds at 0.5 through the slide-in, then fades to 0.25 over the next 1.2
            // s.
            glow.color = new Color(0.4f, 0.62f, 0.82f, 0.25f + 0.25f * Mathf.Clamp01(1f - (elapsed - slideSeconds) / 1.2f));
            // Past the total time the panel hides and shownAt resets, so the next queued entry
            // starts on the following frame.
            if (elapsed < total) return;
            panel.gameObject.SetActive(false);
            shownAt = -1f;
        }
    }
}
