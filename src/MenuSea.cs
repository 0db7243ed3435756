/*
 * Builds and animates an underwater menu backdrop: a generated water texture, a light-ray overlay
 * whose alpha pulses, and a layer of rising bubbles. Create must be used to set it up, since it
 * makes the child objects and assigns the area, overlay, bubble layer and sprite that Update
 * relies on. Bubbles are spawned at a steady rate from the bottom edge, drift up with a sine
 * wobble and are destroyed once they pass the top; disabling the component destroys all of them.
 * All motion uses unscaled time, so the scene keeps moving while Time.timeScale is 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RawImage = UnityEngine.UI.RawImage;

namespace CosmicIntern
{
    public sealed class MenuSea : MonoBehaviour
    {
        /// <summary>
        /// Fractional rates accumulate in spawn, so 3.5 gives seven bubbles every two seconds.
        /// </summary>
        public float bubblesPerSecond = 3.5f;
        /// <summary>
        /// x and y are the lower and upper bounds for Random.Range, as with bubbleSpeed below.
        /// </summary>
        public Vector2 bubbleSize = new Vector2(10, 30);
        public Vector2 bubbleSpeed = new Vector2(45, 110);
        [Range(0, 1)] public float bubbleAlpha = .45f;
        private readonly List<Bubble> bubbles = new List<Bubble>();
        /// <summary>
        /// phase offsets each bubble's sine wobble so they don't sway in step, and wobble is its
        /// horizontal speed amplitude.
        /// </summary>
        private class Bubble { public RectTransform rect; public Image image; public float speed, phase, wobble; }
        private RectTransform area, bubbleLayer;
        private Image shimmer;
        private Sprite bubbleSprite;
        private float spawn;

        public static MenuSea Create(Transform parent)
        {
            RectTransform root = Stretch("Sea", parent);
            // AddComponent runs OnEnable at once on an active object, before area is set, so the
            // initial burst of bubbles is skipped there.
            MenuSea sea = root.gameObject.AddComponent<MenuSea>();
            sea.area = root;

            RawImage background = root.gameObject.AddComponent<RawImage>();
            background.texture = WaterTexture(false);
            background.raycastTarget = false;

            RectTransform rays = Stretch("Rays", root);
            sea.shimmer = rays.gameObject.AddComponent<Image>();
            // The rect covers the whole 320x400 texture from WaterTexture.
            sea.shimmer.sprite = Sprite.Create(WaterTexture(true), new Rect(0, 0, 320, 400), new Vector2(.5f, .5f));
            sea.shimmer.raycastTarget = false;

            sea.bubbleLayer = Stretch("Bubbles", root);
            sea.bubbleSprite = ProceduralSprites.Bubble(48);
            return sea;
        }

        private static Texture2D WaterTexture(bool raysOnly)
        {
            Texture2D texture = new Texture2D(320, 400, TextureFormat.RGBA32, false) { wrapMode = TextureWrapMode.Clamp, filterMode = FilterMode.Bilinear, name = raysOnly ? "Menu rays" : "Menu water" };
            Color[] colors = new Color[320 * 400];
            float[] xs = { -.42f, -.27f, -.14f, -.05f, .06f, .16f, .3f, .44f };
            float[] widths = { .05f, .035f, .06f, .03f, .045f, .03f, .05f, .04f };
            float[] strengths = { .5f, .7f, .9f, 1, .8f, .65f, .75f, .45f };
            for (int y = 0; y < 400; y++)
            for (int x = 0; x < 320; x++)
            {
                float u = (x + .5f) / 320, v = (y + .5f) / 400;
                // The angle is measured from a point above the image at its horizontal centre (v =
                // 1.25), so the rays fan out downward from above; in SetPixels row 0 is the
                // bottom.
                float angle = Mathf.Atan2(u - .5f, 1.25f - v), rays = 0;
                for (int i = 0; i < xs.Length; i++)
                {
                    // Each of the eight rays is a Gaussian in angle with its own centre, width and
                    // strength; the overlay shifts each centre by up to 0.025 so its rays sit
                    // slightly off those baked into the background.
                    float center = raysOnly ? xs[i] + .025f * Mathf.Sin(i * 1.7f) : xs[i];
                    float d = (angle - center) / widths[i]; rays += Mathf.Exp(-d * d) * strengths[i];
                }
                // The smooth step is 0 for v up to about 0.083 and 1 from about 0.917, fading the
                // rays out toward the bottom, and Perlin noise varies them between 55% and 100%.
                rays *= Mathf.SmoothStep(0, 1, v * 1.2f - .1f) * (.55f + .45f * Mathf.PerlinNoise(u * 3, v * 8 + 5));
                if (raysOnly) colors[y * 320 + x] = new Color(.75f, 1, 1, Mathf.Clamp01(rays * .16f));
                else
                {
                    Color deep = new Color(.02f, .13f, .16f), mid = new Color(.10f, .40f, .44f);
                    // The base colour runs from the deep tone at the bottom to the mid tone at the
                    // top.
                    Color c = Color.Lerp(deep, mid, Mathf.Pow(v, 1.25f));
                    // The glow peaks at the horizontal centre and grows toward the top through the
                    // v^2.6 term.
                    float d = u - .5f, sun = Mathf.Exp(-d * d / .06f) * Mathf.Pow(v, 2.6f);
                    c += new Color(.55f, .9f, .9f) * sun * .75f;
                    float noise = Mathf.PerlinNoise(u * 4 + 11, v * 3.5f + 3) * .6f + Mathf.PerlinNoise(u * 11, v * 9) * .4f;
                    // The noise scales brightness between 0.82 and 1.14.
                    c *= .82f + .32f * noise;
                    c += new Color(.4f, .8f, .8f) * rays * .22f;
                    c.a = 1;
                    colors[y * 320 + x] = c;
                }
            }
            // Apply(false, true) uploads without mipmaps and makes the texture non-readable, which
            // frees the CPU-side pixel copy.
            texture.SetPixels(colors); texture.Apply(false, true); return texture;
        }

        private void OnEnable()
        {
            if (!area) return;
            // Fourteen bubbles at random heights fill the view right away instead of it starting
            // empty.
            for (int i = 0; i < 14; i++) SpawnBubble(Random.value);
        }

        private void OnDisable()
        {
            // Bubbles are destroyed here, so each enable starts with a fresh set.
            foreach (Bubble b in bubbles) if (b.rect) Destroy(b.rect.gameObject);
            bubbles.Clear();
        }

        private void SpawnBubble(float height01)
        {
            Vector2 size = area.rect.size;
            RectTransform rect = new GameObject("Bubble", typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(bubbleLayer, false);
            rect.anchorMin = rect.anchorMax = new Vector2(.5f, 0);
            float diameter = Random.Range(bubbleSize.x, bubbleSize.y);
            rect.sizeDelta = Vector2.one * diameter;
            // Anchors sit at the bottom centre, so x spans the area's width and a height01 of 0
            // starts the bubble 20 units below the bottom edge.
            rect.anchoredPosition = new Vector2(Random.Range(-.5f, .5f) * size.x, height01 * size.y - 20);
            Image image = rect.gameObject.AddComponent<Image>();
            image.sprite = bubbleSprite; image.raycastTarget = false;
            image.color = new Color(.85f, 1, 1, bubbleAlpha * Random.Range(.5f, 1));
            // Speed scales with size: a bubble at the maximum diameter keeps its full random
            // speed, and with the default 30 maximum a 15-unit bubble gets 0.75 of it.
            bubbles.Add(new Bubble
            {
                rect = rect, image = image,
                speed = Random.Range(bubbleSpeed.x, bubbleSpeed.y) * (diameter / bubbleSize.y * .5f + .5f),
                phase = Random.value * 10, wobble = Random.Range(4, 14)
            });
        }

        private void Update()
        {
            float dt = Time.unscaledDeltaTime, t = Time.unscaledTime;
            if (shimmer) shimmer.color = new Color(1, 1, 1, 0.5f + 0.5f * Mathf.Sin(t * .7f));
            spawn += dt * bubblesPerSecond;
            // A long frame can owe several bubbles; a 0.5 s frame at 3.5 per second adds 1.75,
            // spawning one and carrying 0.75.
            while (spawn >= 1) { spawn--; SpawnBubble(0); }
            // The 40-unit margin lets bubbles of the default sizes leave the view before they are
            // removed.
            float top = area.rect.height + 40;
            // Iterating backwards keeps RemoveAt from skipping the next bubble.
            for (int i = bubbles.Count - 1; i >= 0; i--)
            {
                Bubble b = bubbles[i]; Vector2 p = b.rect.anchoredPosition;
                p.y += b.speed * dt; p.x += Mathf.Sin(t * 2 + b.phase) * b.wobble * dt;
                b.rect.anchoredPosition = p;
                if (p.y > top) { Destroy(b.rect.gameObject); bubbles.RemoveAt(i); }
            }
        }

        private static RectTransform Stretch(string name, Transform parent)
        {
            RectTransform rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.offsetMin = rt.offsetMax = Vector2.zero;
            return rt;
        }
    }
}
