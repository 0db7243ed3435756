using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>One speech bubble that follows the line's speaker: a little triangle tail, word
    /// wrapping so long sentences never overlap their neighbours, and a mood colour (dark when the
    /// ship is going down).</summary>
    public sealed class SpeechBubbles : MonoBehaviour
    {
        public float maxWidth = 440f, worldOffset = 1.35f;
        public int fontSize = 22;
        RectTransform canvasRect, bubble;
        RectTransform tail;
        Image back, tailImage;
        Text text;
        Transform speaker;
        float offset;

        /// <summary>A screen-space overlay canvas under <paramref name="parent"/> holding the bubble.</summary>
        public static SpeechBubbles Create(Transform parent)
        {
            GameObject go = new GameObject("Speech Bubbles", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            go.transform.SetParent(parent, false);
            Canvas canvas = go.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay; canvas.sortingOrder = 1500;
            CanvasScaler scaler = go.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1600f, 1000f);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            SpeechBubbles c = go.AddComponent<SpeechBubbles>();
            c.Build();
            return c;
        }

        void Build()
        {
            canvasRect = transform as RectTransform;
            bubble = new GameObject("Bubble", typeof(RectTransform)).GetComponent<RectTransform>();
            bubble.SetParent(transform, false);
            bubble.pivot = new Vector2(0.5f, 0f);
            back = bubble.gameObject.AddComponent<Image>();
            back.sprite = RoundedSprite(); back.type = Image.Type.Sliced; back.raycastTarget = false;

            tail = new GameObject("Tail", typeof(RectTransform)).GetComponent<RectTransform>();
            tail.SetParent(bubble, false);
            tail.anchorMin = tail.anchorMax = new Vector2(0.5f, 0f);
            tail.pivot = new Vector2(0.5f, 1f);
            tail.sizeDelta = new Vector2(26f, 18f);
            tailImage = tail.gameObject.AddComponent<Image>();
            tailImage.sprite = TailSprite(); tailImage.raycastTarget = false;

            RectTransform textRect = new GameObject("Text", typeof(RectTransform)).GetComponent<RectTransform>();
            textRect.SetParent(bubble, false);
            textRect.anchorMin = Vector2.zero; textRect.anchorMax = Vector2.one;
            textRect.offsetMin = new Vector2(18f, 12f); textRect.offsetMax = new Vector2(-18f, -12f);
            text = textRect.gameObject.AddComponent<Text>();
            text.font = GameFont.Main; text.fontSize = fontSize;
            text.alignment = TextAnchor.MiddleCenter; text.raycastTarget = false;
            text.horizontalOverflow = HorizontalWrapMode.Wrap;   // the whole point: wrap, never exceed width
            text.verticalOverflow = VerticalWrapMode.Overflow;
            bubble.gameObject.SetActive(false);
        }

        /// <summary>Show <paramref name="line"/> above <paramref name="who"/>.</summary>
        public void Say(Transform who, string line, bool dark = false, float heightOffset = -1f)
        {
            speaker = who;
            offset = heightOffset >= 0f ? heightOffset : worldOffset;
            back.color = tailImage.color = dark
                ? new Color(0.05f, 0.07f, 0.08f, 0.96f)
                : new Color(0.97f, 0.96f, 0.92f, 0.98f);
            text.color = dark ? new Color(1f, 0.38f, 0.30f) : new Color(0.08f, 0.10f, 0.12f);
            text.fontStyle = dark ? FontStyle.Bold : FontStyle.Normal;
            SetText(line);
            bubble.gameObject.SetActive(true);
            LateUpdate();   // place it this frame, not next
        }

        /// <summary>Replace the line under the current speaker — lets a line (such as the intro countdown) update in place.</summary>
        public void SetText(string line)
        {
            text.text = line;
            // size it to its own text: the widest a word-wrapped line can be is maxWidth, so ask the
            // renderer where the text actually wraps rather than guessing
            TextGenerationSettings gs = text.GetGenerationSettings(new Vector2(maxWidth - 36f, 0f));
            float wanted = Mathf.Min(maxWidth,
                text.cachedTextGeneratorForLayout.GetPreferredWidth(line, gs) / text.pixelsPerUnit + 40f);
            // Height must be measured at the final width, since a narrower bubble wraps into more
            // lines; 26 px covers the 12 px top and bottom text insets.
            gs = text.GetGenerationSettings(new Vector2(wanted - 36f, 0f));
            float height = text.cachedTextGeneratorForLayout.GetPreferredHeight(line, gs) / text.pixelsPerUnit + 26f;
            bubble.sizeDelta = new Vector2(wanted, height);
        }

        public void Hide() { speaker = null; bubble.gameObject.SetActive(false); }
        /// <summary>Show/hide the bubble without forgetting who is speaking.</summary>
        public void SetVisible(bool visible) { if (speaker) bubble.gameObject.SetActive(visible); }

        void LateUpdate()
        {
            // With no speaker or a hidden bubble there is nothing to place, so the bubble stays
            // where it was last put.
            if (!speaker || !bubble.gameObject.activeSelf) return;
            Camera cam = Camera.main;
            if (cam == null) return;
            Vector3 screen = cam.WorldToScreenPoint(speaker.position + Vector3.up * offset);
            // A null camera is required here because the canvas is a screen-space overlay.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screen, null, out Vector2 local);
            Vector2 half = canvasRect.rect.size * 0.5f;
            Vector2 pos = local + new Vector2(0f, 18f);
            float hw = bubble.sizeDelta.x * 0.5f;
            // Clamped so the whole bubble stays 12 px inside the canvas; x uses half the width
            // because the pivot is centred, and y uses the full height because the pivot is at the
            // bottom.
            Vector2 at = new Vector2(Mathf.Clamp(pos.x, -half.x + hw + 12f, half.x - hw - 12f),
                                     Mathf.Clamp(pos.y, -half.y + 12f, half.y - bubble.sizeDelta.y - 12f));
            bubble.anchoredPosition = at;
            // the tail keeps pointing at the mouth even when the bubble is forced sideways
            tail.anchoredPosition = new Vector2(Mathf.Clamp(local.x - at.x, -hw + 22f, hw - 22f), 2f);
        }

        /// <summary>A rounded rectangle made in code, so it scales without a pixel seam at the corners.</summary>
        static Sprite RoundedSprite()
        {
            const int size = 64, radiusPx = 20;
            Texture2D t = new Texture2D(size, size, TextureFormat.RGBA32, false) { wrapMode = TextureWrapMode.Clamp, name = "Bubble" };
            Color[] px = new Color[size * size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    // Distance past the inner square on each axis, negative inside it; pixel
                    // centres sit at +0.5.
                    float dx = Mathf.Max(radiusPx - x - 0.5f, x + 0.5f - (size - radiusPx));
                    float dy = Mathf.Max(radiusPx - y - 0.5f, y + 0.5f - (size - radiusPx));
                    float d = Mathf.Sqrt(Mathf.Max(0f, dx) * Mathf.Max(0f, dx) + Mathf.Max(0f, dy) * Mathf.Max(0f, dy));
                    // Alpha falls from 1 to 0 over one pixel at the radius edge, which antialiases
                    // the corner.
                    px[y * size + x] = new Color(1f, 1f, 1f, Mathf.Clamp01(radiusPx - d + 0.5f));
                }
            t.SetPixels(px); t.Apply(false, true);
            // Border of radius+2 keeps the whole rounded corner out of the stretched middle when
            // the image is sliced.
            return Sprite.Create(t, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f, 0u, SpriteMeshType.FullRect,
                new Vector4(radiusPx + 2, radiusPx + 2, radiusPx + 2, radiusPx + 2));
        }

        /// <summary>A triangle pointing down (the mouth), same colour as the bubble.</summary>
        static Sprite TailSprite()
        {
            const int width = 32, height = 22;
            Texture2D t = new Texture2D(width, height, TextureFormat.RGBA32, false) { wrapMode = TextureWrapMode.Clamp, name = "Bubble tail" };
            Color[] px = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                // narrows as it goes down; a touch of feathering on the edges
                float half = (y + 0.5f) / height * width * 0.5f;
                for (int x = 0; x < width; x++)
                {
                    float dx = Mathf.Abs(x + 0.5f - width * 0.5f);
                    px[y * width + x] = new Color(1f, 1f, 1f, Mathf.Clamp01(half - dx + 0.5f));
                }
            }
            t.SetPixels(px); t.Apply(false, true);
            // Pivot at the top centre matches the tail RectTransform pivot, so it hangs from the
            // bubble's bottom edge.
            return Sprite.Create(t, new Rect(0, 0, width, height), new Vector2(0.5f, 1f), 100f);
        }
    }
}
