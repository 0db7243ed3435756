/*
 * Builds a full-screen overlay canvas at runtime, fills it with credits text and scrolls that text
 * upward until it passes off the top. It then destroys itself and runs a callback. Play creates
 * the canvas and adds the component. Build sets the static Playing flag and lays out the backdrop,
 * the text and the skip hint. Update scrolls the text and watches the keys, and Finish is the
 * single exit for clicks, keys and the end of the scroll.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// A vertical credits roll shown full screen above everything else.
    public sealed class CreditsRoll : MonoBehaviour
    {
        public float scrollSpeed = 70f;

        /// True while the roll is on screen.
        public static bool Playing { get; private set; }

        /// <summary>
        /// Runs before the first scene loads, so Playing does not carry over from an earlier play
        /// session when statics are kept.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() { Playing = false; }

        /// <summary>
        /// The title heading and closing thanks appear only when includeTitle is true, and the roll
        /// always passes true. Everything else is rich text with size and color tags.
        /// </summary>
        public static string Text(bool includeTitle) =>
            (includeTitle ? "<size=96><b>" + Loc.T("game.title") + "</b></size>\n\n\n" : "")
            + "<color=#F2B25E>" + Loc.T("credits.design") + "</color>\n"
            + "<size=40>" + Loc.T("credits.person1") + "</size>\n\n\n"
            + "<color=#F2B25E>" + Loc.T("credits.code") + "</color>\n"
            + "<size=40>" + Loc.T("credits.person2") + "</size>\n\n\n"
            + "<color=#F2B25E>" + Loc.T("credits.music") + "</color>\n"
            + "<size=34>Qatar by EuGenius Music | https://www.eugeniusmusic.com</size>\n"
            + "Royalty Free Music by https://www.free-stock-music.com\n"
            + "Creative Commons / Attribution-ShareAlike 3.0 Unported (CC BY-SA 3.0)\n"
            + "https://creativecommons.org/licenses/by-sa/3.0/deed.en_US"
            + (includeTitle ? "\n\n\n\n<size=44>" + Loc.T("credits.thanks") + "</size>" : "");

        /// Plays the roll full screen above everything else and then continues
        /// with <paramref name="onDone"/>. Click or press Space, Enter or Escape to move on.
        public static void Play(Transform parent, Action onDone)
        {
            var go = new GameObject("Credits Roll", typeof(RectTransform), typeof(Canvas),
                typeof(CanvasScaler), typeof(GraphicRaycaster));
            // Sorting order 5800 puts the roll above the menu and cutscene canvases.
            go.transform.SetParent(parent, false); var canvas = go.GetComponent<Canvas>(); canvas.renderMode = RenderMode.ScreenSpaceOverlay; canvas.sortingOrder = 5800;
            // Scales from a 1600 by 1000 reference and expands, so the whole reference area stays
            // visible at other aspect ratios.
            var scaler = go.GetComponent<CanvasScaler>(); scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize; scaler.referenceResolution = new Vector2(1600, 1000); scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            var roll = go.AddComponent<CreditsRoll>(); roll.done = onDone; roll.Build();
        }

        Action done;
        RectTransform body;
        float height, startedAt;
        bool finished;

        void Build()
        {
            Playing = true;
            startedAt = Time.unscaledTime;
            var backdrop = Stretch("Black", transform); backdrop.gameObject.AddComponent<Image>().color = Color.black;
            /// A button across the whole screen, so any click moves straight on.
            var click = backdrop.gameObject.AddComponent<Button>(); click.transition = Selectable.Transition.None;
            click.onClick.AddListener(Finish);

            body = new GameObject("Credits", typeof(RectTransform)).GetComponent<RectTransform>();
            body.SetParent(transform, false);
            // The text is anchored at bottom center with a top pivot. At position zero its top
            // edge sits on the screen's bottom edge, so the roll starts fully hidden.
            body.anchorMin = body.anchorMax = new Vector2(0.5f, 0f);
            body.pivot = new Vector2(0.5f, 1f);
            var text = body.gameObject.AddComponent<Text>();
            text.font = GameFont.Main; text.fontSize = 28;
            text.color = new Color(0.95f, 0.94f, 0.89f);
            text.alignment = TextAnchor.UpperCenter;
            text.supportRichText = true; text.raycastTarget = false;
            text.horizontalOverflow = HorizontalWrapMode.Wrap;
            text.verticalOverflow = VerticalWrapMode.Overflow;
            // The width is fixed before measuring so that preferredHeight wraps at 1400 units. The
            // height of 10 is only temporary.
            body.sizeDelta = new Vector2(1400, 10);
            text.text = Text(true);
            height = text.preferredHeight;
            body.sizeDelta = new Vector2(1400, height);
            body.anchoredPosition = Vector2.zero;

            var skip = Stretch("Skip", transform);
            skip.anchorMin = new Vector2(0, 0); skip.anchorMax = new Vector2(1, 0); skip.pivot = new Vector2(0.5f, 0);
            // The hint spans the bottom edge with 30 units clear on each side, is 50 units high
            // and sits 16 units above the bottom.
            skip.sizeDelta = new Vector2(-60, 50);
            skip.anchoredPosition = new Vector2(0, 16);
            var hint = skip.gameObject.AddComponent<Text>();
            hint.font = text.font; hint.fontSize = 18;
            hint.color = new Color(0.6f, 0.66f, 0.68f);
            hint.alignment = TextAnchor.MiddleRight;
            hint.text = Loc.T("credits.skip");
            hint.raycastTarget = false;
        }

        void Update()
        {
            /// A short wait so the button that opened the roll cannot
            /// immediately finish it as well.
            var k = Keyboard.current;
            if (Time.unscaledTime - startedAt > 0.3f && k != null
                && (k.spaceKey.wasPressedThisFrame || k.enterKey.wasPressedThisFrame || k.escapeKey.wasPressedThisFrame))
            { Finish(); return; }
            body.anchoredPosition += Vector2.up * scrollSpeed * Time.unscaledDeltaTime;
            /// The last line has left the top of the screen.
            var screenHeight = ((RectTransform)transform).rect.height;
            // The top edge must travel screenHeight to reach the top, then height more for the
            // rest of the text, plus a 40-unit margin. With a 1000-unit screen, 2000-unit text and
            // speed 70, the roll ends after about 43 seconds.
            if (body.anchoredPosition.y > screenHeight + height + 40) Finish();
        }

        void Finish()
        {
            // Clicks, keys and the end of the scroll can all trigger Finish, and only the first
            // one counts.
            if (finished) return;
            finished = true; Playing = false;
            // The callback is taken and cleared before it runs, so it is called at most once.
            var next = done; done = null;
            Destroy(gameObject);
            next?.Invoke();
        }
        /// <summary>
        /// Covers destruction without Finish, such as the parent going away. After Finish the flag
        /// is left alone, so a new roll started by the callback keeps Playing true.
        /// </summary>
        void OnDestroy() { if (!finished) Playing = false; }

        static RectTransform Stretch(string name, Transform parent)
        {
            var rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
            rt.offsetMin = rt.offsetMax = Vector2.zero;
            return rt;
        }
    }
}
