// Plain stand-in of the Unity engine, written for the CosmicIntern scripts: events, rect transforms on a
// 1600 x 1000 overlay, UI components that keep their values, and the pointer/submit event loop. No drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        /// <summary>
        /// Invoke is internal in this stub, while Unity's UnityEvent.Invoke is public.
        /// </summary>
        internal void Invoke() { foreach (var call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        internal void Invoke(T0 arg0) { foreach (var call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        bool IsRootCanvas => !(parentTransform is RectTransform) && go.GetComponent<Canvas>() is Canvas c && c.renderMode != RenderMode.WorldSpace;

        Vector2 Size
        {
            get
            {
                if (IsRootCanvas) return new Vector2(Screen.width, Screen.height);
                var p = parentTransform is RectTransform parent ? parent.rect.size : Vector2.zero;
                return new Vector2(p.x * (anchorMax.x - anchorMin.x), p.y * (anchorMax.y - anchorMin.y)) + sizeDelta;
            }
        }

        public Rect rect
        {
            get { var s = Size; return new Rect(new Vector2(-pivot.x * s.x, -pivot.y * s.y), s); }
        }

        Vector2 AnchorReference
        {
            get
            {
                if (!(parentTransform is RectTransform parent)) return Vector2.zero;
                var r = parent.rect;
                return new Vector2(r.x + r.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                    r.y + r.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (IsRootCanvas) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                var p = AnchorReference + anchoredPosition;
                return new Vector3(p.x, p.y, localPos.z);
            }
            set
            {
                anchoredPosition = (Vector2)value - AnchorReference;
                localPos = new Vector3(0, 0, value.z);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    /// <summary>Overlay canvases only: a screen point is a world point, so the camera is ignored.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) =>
            rect.rect.Contains(rect.InverseTransformPoint(screenPoint));
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c) root = c;
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
    }

    public struct TextGenerationSettings
    {
        internal int fontSize;
        internal float lineSpacing;
        internal float wrapWidth;
    }

    /// <summary>Measures text as about half the font size a character and 1.15 font sizes a line.</summary>
    public sealed class TextGenerator
    {
        internal static string Plain(string s) => System.Text.RegularExpressions.Regex.Replace(s ?? "", "<[^>]*>", "");

        internal static List<string> Lines(string text, int fontSize, float wrapWidth)
        {
            var lines = new List<string>();
            var perLine = wrapWidth > 0 ? Math.Max(1, (int)(wrapWidth / (0.5f * fontSize))) : int.MaxValue;
            foreach (var raw in Plain(text).Split('\n'))
            {
                var line = "";
                foreach (var word in raw.Split(' '))
                {
                    if (line.Length > 0 && line.Length + 1 + word.Length > perLine) { lines.Add(line); line = word; }
                    else line = line.Length == 0 ? word : line + " " + word;
                }
                lines.Add(line);
            }
            return lines;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings) =>
            Lines(str, settings.fontSize, 0).Max(l => l.Length) * 0.5f * settings.fontSize;

        public float GetPreferredHeight(string str, TextGenerationSettings settings) =>
            Lines(str, settings.fontSize, settings.wrapWidth).Count * 1.15f * settings.fontSize * settings.lineSpacing;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);
    }

    public sealed class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get; set; } = 1;
        public float pixelsPerUnitMultiplier { get; set; } = 1;
        public override Material material { get; set; }
    }

    public sealed class RawImage : Graphic { public Texture texture { get; set; } }

    public sealed class Text : Graphic
    {
        [NonSerialized] readonly TextGenerator generator = new TextGenerator();
        public Text() { color = new Color(0.196f, 0.196f, 0.196f); }
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public bool supportRichText { get; set; } = true;
        public float lineSpacing { get; set; } = 1;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        /// <summary>
        /// Fixed at 1 here, whereas Unity's Text works this value out from the canvas scale factor
        /// and the font.
        /// </summary>
        public float pixelsPerUnit => 1;
        public TextGenerator cachedTextGeneratorForLayout => generator;

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { fontSize = fontSize, lineSpacing = lineSpacing, wrapWidth = horizontalOverflow == HorizontalWrapMode.Wrap ? extents.x : 0 };

        public float preferredWidth => generator.GetPreferredWidth(text, GetGenerationSettings(Vector2.zero));
        public float preferredHeight => generator.GetPreferredHeight(text, GetGenerationSettings(rectTransform.rect.size));
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public float fadeDuration { get; set; }
    }

    public struct Navigation
    {
        public enum Mode { None, Horizontal, Vertical, Automatic, Explicit }
        public Mode mode { get; set; }
    }

    public class Selectable : Behaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };
        public ColorBlock colors { get; set; } = new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f), selectedColor = new Color(0.96f, 0.96f, 0.96f), fadeDuration = 0.1f,
        };
    }

    public sealed class Button : Selectable
    {
        public sealed class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public sealed class Slider : Selectable
    {
        public sealed class SliderEvent : Events.UnityEvent<float> { }
        float current;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => current;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                var t = maxValue > minValue ? (v - minValue) / (maxValue - minValue) : 0;
                if (fillRect) fillRect.anchorMax = new Vector2(t, fillRect.anchorMax.y);
                if (handleRect) handleRect.anchorMin = handleRect.anchorMax = new Vector2(t, handleRect.anchorMin.y);
                onValueChanged.Invoke(v);
            }
        }

        internal void SetFromPointer(Vector2 screenPoint)
        {
            var area = fillRect && fillRect.parent is RectTransform r ? r : (RectTransform)transform;
            var local = (Vector2)area.InverseTransformPoint(screenPoint);
            var box = area.rect;
            value = minValue + (maxValue - minValue) * Mathf.Clamp01((local.x - box.xMin) / box.width);
        }
    }

    public class Shadow : Behaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
        public bool useGraphicAlpha { get; set; } = true;
    }

    public sealed class Outline : Shadow { }

    /// <summary>
    /// This scaler only keeps its settings. The root canvas size here comes straight from
    /// Screen.width and Screen.height, whereas Unity's CanvasScaler rescales the canvas toward
    /// referenceResolution.
    /// </summary>
    public sealed class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
    }

    /// <summary>
    /// An empty marker here: Unity's GraphicRaycaster does the raycast itself, while in this stub
    /// EventSystem only checks that one is present and enabled on the root canvas.
    /// </summary>
    public sealed class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is dropped, whereas Unity's BaseEventData keeps it for
        /// members such as selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
    }

    /// <summary>Also plays the input module: raycasts the pointer onto the overlay graphics and sends the events.</summary>
    public sealed class EventSystem : Behaviour
    {
        static Vector2 pointer, pressAt;
        static bool down, wasDown, dragging;
        static GameObject hovered, dragTarget, sliding;
        static Button clickButton;

        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only the new selection gets OnSelect; unlike Unity, the object losing the selection
            // is sent no OnDeselect.
            if (selected == currentSelectedGameObject) return;
            currentSelectedGameObject = selected;
            if (selected)
                foreach (var h in selected.GetComponents<ISelectHandler>()) Safe(() => h.OnSelect(new BaseEventData(this)));
        }

        internal static void MovePointer(Vector2 screenPoint) => pointer = screenPoint;
        internal static void SetPointerDown(bool value) => down = value;
        internal static void ResetPointer() { down = wasDown = dragging = false; hovered = dragTarget = sliding = null; clickButton = null; current = null; }

        static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e) { Engine.Report(e); }
        }

        static IEnumerable<GameObject> Chain(GameObject go)
        {
            for (var t = go ? go.transform : null; t != null; t = t.parent) yield return t.gameObject;
        }

        static T Handler<T>(GameObject go) where T : class =>
            Chain(go).Select(g => g.GetComponent<T>()).FirstOrDefault(h => h != null);

        static GameObject Raycast(Vector2 screenPoint)
        {
            var order = 0;
            var hits = new List<(int sorting, int order, Graphic graphic)>();
            foreach (var canvas in Object.FindObjectsByType<Canvas>())
            {
                if (canvas.rootCanvas != canvas || canvas.renderMode != RenderMode.ScreenSpaceOverlay || !canvas.enabled) continue;
                if (!(canvas.GetComponent<GraphicRaycaster>() is GraphicRaycaster caster) || !caster.enabled) continue;
                foreach (var g in canvas.GetComponentsInChildren<Graphic>())
                {
                    order++;
                    if (!g.enabled || !g.raycastTarget || !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screenPoint)) continue;
                    if (g.GetComponentsInParentAll<CanvasGroup>().Any(cg => cg.enabled && !cg.blocksRaycasts)) continue;
                    hits.Add((canvas.sortingOrder, order, g));
                }
            }
            return hits.OrderByDescending(h => h.sorting).ThenByDescending(h => h.order).Select(h => h.graphic.gameObject).FirstOrDefault();
        }

        PointerEventData Data() => new PointerEventData(this) { position = pointer, pressPosition = pressAt, button = PointerEventData.InputButton.Left };

        internal static void ProcessFrame()
        {
            var es = current;
            if (!es || !es.isActiveAndEnabled) { wasDown = down; return; }
            var over = Raycast(pointer);
            if (over != hovered)
            {
                var oldChain = Chain(hovered).ToList();
                var newChain = Chain(over).ToList();
                foreach (var g in oldChain.Except(newChain))
                    foreach (var h in g.GetComponents<IPointerExitHandler>()) Safe(() => h.OnPointerExit(es.Data()));
                hovered = over;
                foreach (var g in newChain.Except(oldChain))
                    foreach (var h in g.GetComponents<IPointerEnterHandler>()) Safe(() => h.OnPointerEnter(es.Data()));
            }

            if (down && !wasDown)
            {
                pressAt = pointer;
                clickButton = Handler<Button>(over);
                dragTarget = Chain(over).FirstOrDefault(g => g.GetComponent<IDragHandler>() != null || g.GetComponent<IBeginDragHandler>() != null);
                var selectable = Handler<Selectable>(over);
                es.SetSelectedGameObject(selectable && selectable.interactable ? selectable.gameObject : null);
                var slider = Handler<Slider>(over);
                sliding = slider && slider.interactable ? slider.gameObject : null;
                if (sliding) Safe(() => slider.SetFromPointer(pointer));
                dragging = false;
            }
            else if (down && wasDown)
            {
                if (sliding) Safe(() => sliding.GetComponent<Slider>().SetFromPointer(pointer));
                if (dragTarget && !dragging && (pointer - pressAt).magnitude >= 10)
                {
                    dragging = true;
                    if (clickButton && clickButton.gameObject != dragTarget) clickButton = null;
                    foreach (var h in dragTarget.GetComponents<IBeginDragHandler>()) Safe(() => h.OnBeginDrag(es.Data()));
                }
                if (dragging && dragTarget)
                    foreach (var h in dragTarget.GetComponents<IDragHandler>()) Safe(() => h.OnDrag(es.Data()));
            }
            else if (!down && wasDown)
            {
                if (dragging && dragTarget)
                    foreach (var h in dragTarget.GetComponents<IEndDragHandler>()) Safe(() => h.OnEndDrag(es.Data()));
                var button = clickButton;
                if (button && Handler<Button>(over) == button && button.interactable && button.isActiveAndEnabled)
                    Safe(() => button.onClick.Invoke());
                dragTarget = sliding = null;
                clickButton = null;
                dragging = false;
            }
            wasDown = down;

            var kb = InputSystem.Keyboard.current;
            if (kb.enterKey.wasPressedThisFrame || kb.numpadEnterKey.wasPressedThisFrame || kb.spaceKey.wasPressedThisFrame)
            {
                var selected = es.currentSelectedGameObject;
                var submit = selected && selected.activeInHierarchy ? selected.GetComponent<Button>() : null;
                if (submit && submit.interactable && submit.enabled) Safe(() => submit.onClick.Invoke());
            }
        }
    }

    internal static class ComponentExtensions
    {
        internal static IEnumerable<T> GetComponentsInParentAll<T>(this Component c)
        {
            for (var t = c.transform; t != null; t = t.parent)
                foreach (var x in t.gameObject.GetComponents<T>()) yield return x;
        }
    }
}
