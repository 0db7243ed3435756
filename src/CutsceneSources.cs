namespace CosmicIntern
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    // =========================================================================
    // Procedural sprites for the cutscenes, and a ground-depth sort
    // =========================================================================

    /// <summary>
    /// Builds white one-pixel-per-sample sprites at runtime - a soft glow disc and an irregular
    /// rock fragment - tinted and scaled by whatever uses them.
    /// </summary>
    public static class ProceduralSprites
    {
        /// <summary>An anti-aliased glow disc that fades to transparent at its edge.</summary>
        public static Sprite SoftCircle(int size)
        {
            return Make(size, delegate (float ux, float uy)
            {
                // Distance is scaled so 0 is the centre and 1 the inscribed circle's edge;
                // clamping keeps the corners at 1, so they come out fully transparent.
                var distance = Mathf.Clamp01(new Vector2(ux - 0.5f, uy - 0.5f).magnitude * 2f);
                var fade = 1f - distance;
                // Smoothstep of the fade, 3f²-2f³: alpha is 1 at the centre, 0 at the rim, and has
                // zero slope at both ends. For example, at distance 0.5 the fade is 0.5 and alpha
                // is 0.5.
                return new Color(1f, 1f, 1f, fade * fade * (3f - 2f * fade));
            });
        }

        /// <summary>A rim-lit circle reading as a translucent bubble: a soft wall ring brighter
        /// than the thin fill inside it, with a small specular glint.</summary>
        public static Sprite Bubble(int size)
        {
            return Make(size, delegate (float ux, float uy)
            {
                var distance = new Vector2(ux - 0.5f, uy - 0.5f).magnitude * 2f;  // 0 centre, 1 at the rim
                if (distance > 1f)
                {
                    return Color.clear;
                }

                // The ring rises between 0.6 and 0.92 and falls off again by 1, so the wall peaks
                // near 0.92 instead of at the hard edge.
                var ring = Mathf.SmoothStep(0.6f, 0.92f, distance) * (1f - Mathf.SmoothStep(0.92f, 1f, distance));
                // The glint is a small disc centred up and left of the middle, reaching zero about
                // 0.11 UV away (1/9).
                var glint = Mathf.Clamp01(1f - new Vector2(ux - 0.36f, uy - 0.64f).magnitude * 9f);
                // Max rather than sum, so glint and ring never overbright. The 0.08 floor gives
                // the interior its thin fill. Peak alpha is 0.98.
                return new Color(1f, 1f, 1f, Mathf.Max(ring, glint) * 0.9f + 0.08f);
            });
        }

        /// <summary>A small plain white square sprite, for flat fades.</summary>
        public static Sprite Square()
        {
            return Make(4, delegate (float ux, float uy) { return Color.white; });
        }

        /// <summary>A jagged rock fragment: the interior of a randomised five-point polygon.</summary>
        public static Sprite Shard(int seed)
        {
            var random = new System.Random(seed);
            var poly = new Vector2[5];
            for (var k = 0; k < poly.Length; k++)
            {
                // Each vertex keeps its own fifth of the circle plus up to 0.6 rad of jitter.
                // Since 0.6 < 2π/5, the angles stay in order and the polygon never
                // self-intersects.
                var angle = k / (float)poly.Length * Mathf.PI * 2f + (float)random.NextDouble() * 0.6f;
                // Radius is 0.25 to 0.5, so every vertex stays inside the unit square and the
                // shard is never clipped.
                var radius = 0.25f + (float)random.NextDouble() * 0.25f;
                poly[k] = new Vector2(0.5f + Mathf.Cos(angle) * radius, 0.5f + Mathf.Sin(angle) * radius);
            }

            return Make(32, delegate (float ux, float uy)
            {
                return ShipLayout.InsidePolygon(poly, new Vector2(ux, uy)) ? Color.white : Color.clear;
            });
        }

        /// <summary>
        /// Rasterizes a world-space polygon into a sprite spanning its own bounding box, so that
        /// box's centre is the sprite's pivot and `Bounds.size` equals the box extent.
        /// </summary>
        public static Sprite Polygon(Vector2[] worldPoly, Rect box, int resolution)
        {
            // The box is squared to its larger side so pixels stay square. A non-square box gets
            // empty margin along its shorter axis.
            var extent = Mathf.Max(box.width, box.height);
            var texture = new Texture2D(resolution, resolution, TextureFormat.RGBA32, false)
            {
                wrapMode = TextureWrapMode.Clamp,
                name = "Polygon mask"
            };
            var pixels = new Color32[resolution * resolution];
            var origin = box.center - Vector2.one * extent * 0.5f;
            for (var row = 0; row < resolution; row++)
            {
                for (var col = 0; col < resolution; col++)
                {
                    // Samples pixel centres (+0.5) across the squared box, with the grid centred
                    // on the box centre.
                    var point = origin + new Vector2((col + 0.5f) / resolution, (row + 0.5f) / resolution) * extent;
                    pixels[row * resolution + col] = ShipLayout.InsidePolygon(worldPoly, point)
                        ? new Color32(255, 255, 255, 255)
                        : new Color32(0, 0, 0, 0);
                }
            }

            texture.SetPixels32(pixels);
            // makeNoLongerReadable frees the CPU copy. The pixels cannot be read or rewritten
            // afterwards.
            texture.Apply(false, true);
            // Pixels per unit = resolution / extent, so the sprite spans exactly `extent` world
            // units. A zero-size box would divide by zero.
            return Sprite.Create(texture, new Rect(0, 0, resolution, resolution), new Vector2(0.5f, 0.5f),
                resolution / extent);
        }

        private static Sprite Make(int size, Func<float, float, Color> shade)
        {
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                wrapMode = TextureWrapMode.Clamp,
                name = "Cutscene sprite"
            };
            var pixels = new Color[size * size];
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    // Shaders receive pixel-centre UVs in (0,1), never the exact edge.
                    pixels[y * size + x] = shade((x + 0.5f) / size, (y + 0.5f) / size);
                }
            }

            texture.SetPixels(pixels);
            texture.Apply(false, true);
            // Pixels per unit equals size, so every sprite from Make is one world unit wide
            // whatever its resolution.
            return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), size);
        }
    }

    /// <summary>
    /// Sorts a scene entity by the height of its ground contact point - the lowest point of its
    /// first trigger-free collider - so standing behind a piece of scenery puts the closer one in
    /// front. Foot-level depth sorting is the classic top-down convention.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.Rendering.SortingGroup))]
    [DisallowMultipleComponent]
    public sealed class DepthSort : MonoBehaviour
    {
        /// <summary>Sorting order of a ground point sitting on the world origin's latitude.</summary>
        public const int BaseOrder = 300;

        /// <summary>Sorting steps per world unit of height.</summary>
        public const float StepsPerUnit = 4f;

        [Tooltip("Extra offset of the ground point from the collider bottom (world units).")]
        public float footOffset;

        private UnityEngine.Rendering.SortingGroup group;
        private Collider2D foot;

        private void Awake()
        {
            this.group = this.GetComponent<UnityEngine.Rendering.SortingGroup>();
            // The first trigger-free collider on this object is the footprint.
            foreach (var candidate in this.GetComponents<Collider2D>())
            {
                if (!candidate.isTrigger)
                {
                    this.foot = candidate;
                    break;
                }
            }

            // Unity's overloaded bool is used, so destroyed colliders also count as missing.
            if (!this.foot)
            {
                this.foot = this.GetComponent<Collider2D>();  // fall back to any collider, even a trigger
            }

            this.Apply();
        }

        /// <summary>Re-applied late each frame so moving entities stay sorted.</summary>
        private void LateUpdate()
        {
            this.Apply();
        }

        /// <summary>World height of the ground point this entity sorts by.</summary>
        public float GroundY
        {
            get
            {
                // A disabled or missing collider falls back to the transform's pivot height.
                var bottomY = this.foot != null && this.foot.enabled
                    ? this.foot.bounds.min.y
                    : this.transform.position.y;
                return bottomY + this.footOffset;
            }
        }

        /// <summary>The single authority for the rule, also answering a hypothetical height so
        /// callers can ask where an entity would sort.</summary>
        public static int OrderFor(float groundY)
        {
            // Lower ground means a higher order, so it draws in front. At 4 steps per unit,
            // groundY 2.3 rounds to 9, giving order 291. Entities within about 0.125 units of each
            // other can share an order.
            return BaseOrder - Mathf.RoundToInt(groundY * StepsPerUnit);
        }

        private void Apply()
        {
            // Written on the SortingGroup so all child renderers sort together as one unit.
            this.group.sortingOrder = OrderFor(this.GroundY);
        }
    }
}
