using UnityEngine;
using UnityEngine.UI;

namespace CosmicIntern
{
    /// <summary>
    /// Procedural UI sprites (no image assets): a soft-cornered rectangle and a
    /// rounded rectangle with a thin border. Both keep their corners via 22px 9-slice borders.
    /// </summary>
    public static class UiSprites
    {
        static Sprite rounded;
        static Sprite roundedFrame;

        /// <summary>Rounded rectangle outline, white-on-clear (tint it).</summary>
        public static Sprite RoundedFrame
        {
            get
            {
                if (roundedFrame) return roundedFrame;
                // The 22px 9-slice border is wider than the 20px corner, so the whole curve stays
                // in the unstretched corner slices.
                const int size = 64, corner = 20, border = 22, stroke = 3;
                Texture2D tex = new Texture2D(size, size, TextureFormat.RGBA32, false)
                { wrapMode = TextureWrapMode.Clamp, name = "Rounded frame" };
                Color[] pixels = new Color[size * size];
                for (int y = 0; y < size; y++)
                    for (int x = 0; x < size; x++)
                    {
                        // dx is zero outside the left and right strips and dy outside the top and
                        // bottom ones, so d is the distance from the corner's circle centre only
                        // inside a corner.
                        float dx = Mathf.Max(0f, Mathf.Max(corner - x - 0.5f, x + 0.5f - (size - corner)));
                        float dy = Mathf.Max(0f, Mathf.Max(corner - y - 0.5f, y + 0.5f - (size - corner)));
                        float d = Mathf.Sqrt(dx * dx + dy * dy);
                        // Distance to the nearest edge along the straight sides.
                        float edge = Mathf.Min(Mathf.Min(x + 0.5f, size - x - 0.5f),
                                               Mathf.Min(y + 0.5f, size - y - 0.5f));
                        // In a corner the distance inward is the radius minus d; along the
                        // straight sides it is the plain distance to the texture edge.
                        float fromEdge = dx > 0f && dy > 0f ? corner - d : edge;
                        // Keep only a thin outline.
                        float outside = Mathf.Clamp01(fromEdge + 0.5f);
                        float inside = Mathf.Clamp01(stroke - fromEdge + 0.5f);
                        pixels[y * size + x] = new Color(1f, 1f, 1f, outside * inside);
                    }
                tex.SetPixels(pixels);
                // Readable is turned off after upload, which frees the CPU copy of the pixels.
                tex.Apply(false, true);
                return roundedFrame = Sprite.Create(tex, new Rect(0, 0, size, size),
                    new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect, new Vector4(border, border, border, border));
            }
        }

        /// <summary>Rounded rectangle, white-on-clear (tint it, no own colour).</summary>
        public static Sprite Rounded
        {
            get
            {
                if (rounded) return rounded;
                const int size = 64, corner = 20, border = 22;
                Texture2D tex = new Texture2D(size, size, TextureFormat.RGBA32, false)
                { wrapMode = TextureWrapMode.Clamp, name = "Rounded" };
                Color[] pixels = new Color[size * size];
                for (int y = 0; y < size; y++)
                {
                    for (int x = 0; x < size; x++)
                    {
                        float dx = Mathf.Max(0f, Mathf.Max(corner - x - 0.5f, x + 0.5f - (size - corner)));
                        float dy = Mathf.Max(0f, Mathf.Max(corner - y - 0.5f, y + 0.5f - (size - corner)));
                        float d = Mathf.Sqrt(dx * dx + dy * dy);
                        // Pixels within half a pixel of the corner arc get partial alpha, giving
                        // an antialiased edge; every pixel outside a corner has d below the radius and is opaque.
                        pixels[y * size + x] = new Color(1f, 1f, 1f, Mathf.Clamp01(corner - d + 0.5f));
                    }
                }
                tex.SetPixels(pixels);
                tex.Apply(false, true);
                // Cached in a static, so the texture is built once per run and shared by every
                // image using it.
                return rounded = Sprite.Create(tex, new Rect(0, 0, size, size),
                    new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect, new Vector4(border, border, border, border));
            }
        }
    }
}
