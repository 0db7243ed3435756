using System.Collections.Generic;
using UnityEngine;

namespace CosmicIntern
{
    /// <summary>Fire-suppression foam: white lumpy masses spreading over the ship floor, dimmed in the dark.</summary>
    public sealed class ShipFoam : MonoBehaviour
    {
        [Min(10)] public int blobCount = 620;
        public Vector2 blobSize = new Vector2(1.6f, 3.4f);
        [Tooltip("Above the deck (≤ 98), below characters and modules (DepthSort band ≈ 140–420).")]
        public int sortingOrder = 100;
        public Color tint = new Color(0.9f, 0.92f, 0.93f, 0.98f);
        /// <summary>Foam spreads in over this time…</summary>
        public float fadeInSeconds = 1.6f;
        /// <summary>…and evaporates over this time.</summary>
        public float fadeOutSeconds = 2.2f;
        [Range(0f, 1f)]
        [Tooltip("Foam brightness during a Lights/Power blackout.")]
        public float darkBrightness = 0.25f;
        public int seed = 1337;

        private sealed class Blob
        {
            public SpriteRenderer renderer;
            public float delay;
            public float scale;
            public float phase;
        }

        private readonly List<Blob> blobs = new List<Blob>();
        private GameManager game;
        private Transform root;
        private float amount;
        private float brightness = 1f;

        private void Start()
        {
            // GameManager is read from this same GameObject; when it is absent Start and Update
            // return straight away and no foam is shown.
            game = GetComponent<GameManager>();
            if (!game) return;
            root = new GameObject("Extinguisher Foam").transform;

            var sprites = new[]
            {
                MakeBlobSprite(11), MakeBlobSprite(23), MakeBlobSprite(47), MakeBlobSprite(71), MakeBlobSprite(97)
            };

            // Unlit: foam should glow against dark floors rather than be shaded by the scene lights.
            var unlit = Shader.Find("Universal Render Pipeline/2D/Sprite-Unlit-Default");
            Material mat;
            if (unlit) { mat = new Material(unlit) { name = "Foam (unlit)" }; }
            else
            {
                // No unlit 2D shader in the build: reuse a lit sprite material already used in the scene.
                mat = FindLitSpriteMaterial();
            }

            // A fixed seed gives the same foam layout every run.
            var rng = new System.Random(seed);
            var layout = game.layout;
            var min = new Vector2(-86f, -25f);
            var max = new Vector2(-22f, 38f);
            int attempts = 0;
            // Random points are rejection-sampled against the ship floor, capped at 40 tries a blob
            // in all; a small floor can leave fewer than blobCount blobs.
            while (blobs.Count < blobCount && attempts++ < blobCount * 40)
            {
                var p = new Vector2(
                    Mathf.Lerp(min.x, max.x, (float)rng.NextDouble()),
                    Mathf.Lerp(min.y, max.y, (float)rng.NextDouble()));
                if (!layout.OnShipFloor(p)) continue;

                var go = new GameObject("Foam", typeof(SpriteRenderer));
                go.transform.SetParent(root, false);
                go.transform.position = p;
                go.transform.rotation = Quaternion.Euler(0f, 0f, (float)rng.NextDouble() * 360f);
                var sr = go.GetComponent<SpriteRenderer>();
                sr.sprite = sprites[rng.Next(sprites.Length)];
                if (mat) sr.sharedMaterial = mat;
                // The 0 to 2 offset on the order lets neighbouring lumps overlap in varying order
                // instead of tiling flat.
                sr.sortingOrder = sortingOrder + rng.Next(3);
                sr.color = new Color(tint.r, tint.g, tint.b, 0f);
                blobs.Add(new Blob
                {
                    renderer = sr,
                    delay = (float)rng.NextDouble() * 0.6f,
                    scale = Mathf.Lerp(blobSize.x, blobSize.y, (float)rng.NextDouble()),
                    phase = (float)rng.NextDouble() * 10f
                });
                // Blobs start inactive; Update turns each one on once its staggered share of the
                // spread goes above zero.
                go.SetActive(false);
            }
        }

        private static Material FindLitSpriteMaterial()
        {
            // Returns null when no lit sprite is found, and the renderers then keep their default
            // material.
            foreach (var sr in Object.FindObjectsByType<SpriteRenderer>())
                if (sr.sharedMaterial && sr.sharedMaterial.shader && sr.sharedMaterial.shader.name.Contains("Sprite-Lit-Default"))
                    return sr.sharedMaterial;
            return null;
        }

        /// <summary>
        /// White lump at 128 px/unit: organic blob outline, faint lump shadings, soft fade-out towards
        /// the rim. Shaded from a fixed light direction instead of flat white.
        /// </summary>
        private static Sprite MakeBlobSprite(int seed)
        {
            const int size = 128;
            var tex = new Texture2D(size, size, TextureFormat.RGBA32, false) { wrapMode = TextureWrapMode.Clamp, name = "Foam lump" };
            var rng = new System.Random(seed);

            var balls = new List<Vector3>();
            for (var i = 0; i < 11; i++)
            {
                var a = (float)rng.NextDouble() * Mathf.PI * 2f;
                var d = (float)rng.NextDouble() * 0.2f;
                // Eleven balls sit within 0.2 UV of the centre with radii 0.09 to 0.19, so the
                // merged shape stays inside the texture.
                balls.Add(new Vector3(0.5f + Mathf.Cos(a) * d, 0.5f + Mathf.Sin(a) * d, 0.09f + (float)rng.NextDouble() * 0.1f));
            }
            // Dents that carve pockets and facets into the blob instead of leaving it a smooth disc.
            var dents = new List<Vector3>();
            for (var i = 0; i < 38; i++)
                dents.Add(new Vector3((float)rng.NextDouble(), (float)rng.NextDouble(), 0.012f + (float)rng.NextDouble() * 0.03f));

            float Metaball(Vector2 uv)
            {
                var v = 0f;
                foreach (var b in balls)
                {
                    var d2 = (uv - new Vector2(b.x, b.y)).sqrMagnitude;
                    // The floor on d2 stops a division by zero when a texel falls exactly on a
                    // ball centre.
                    v += b.z * b.z / Mathf.Max(d2, 0.00001f);
                }
                return v;
            }

            // Per-texel normal from the metaball field: this is what turns the flat white disc into
            // rounded lumps under the fixed light direction.
            float Height(Vector2 q) => 1f - Mathf.Exp(-Mathf.Max(0f, Metaball(q) - 0.9f) * 1.6f);
            var pix = new Color32[size * size];
            var lightDir = new Vector3(-0.5f, 0.6f, 0.62f).normalized;
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    var uv = new Vector2((x + 0.5f) / size, (y + 0.5f) / size);
                    var v = Metaball(uv);
                    // Anti-aliased blob edge instead of a hard threshold.
                    var coverage = Mathf.SmoothStep(0f, 1f, (v - 0.9f) / 0.18f);
                    // Texels below the field threshold are transparent white, so bilinear
                    // filtering at the edge does not blend in dark fringes.
                    if (coverage <= 0f) { pix[y * size + x] = new Color32(255, 255, 255, 0); continue; }

                    const float d = 1f / size;
                    // Central differences one texel apart, scaled by 6 to make the lumps read more
                    // strongly.
                    var normal = new Vector3((Height(uv - Vector2.right * d) - Height(uv + Vector2.right * d)) * 6f,
                                             (Height(uv - Vector2.up * d) - Height(uv + Vector2.up * d)) * 6f, 1f).normalized;
                    var lit = Mathf.Clamp01(Vector3.Dot(normal, lightDir));
                    var shade = 0.8f + 0.2f * lit;
                    shade -= 0.16f * (1f - Mathf.SmoothStep(0f, 1f, (v - 0.9f) / 0.5f)); // shadow gathering towards the rim/undersides
                    foreach (var dn in dents)
                    {
                        // Distance is normalised to the dent radius: below 1 darkens a pocket, and
                        // below 0.3 brightens a small highlight in its middle.
                        var dentDistance = (uv - new Vector2(dn.x, dn.y)).magnitude / (dn.z * 0.45f);
                        if (dentDistance < 1f) shade -= 0.035f * (1f - dentDistance);
                        if (dentDistance < 0.3f) shade += 0.06f;
                    }
                    shade = Mathf.Clamp01(shade);
                    pix[y * size + x] = new Color(shade * 0.98f, shade * 0.99f, Mathf.Min(1f, shade * 1.01f), coverage);
                }
            tex.SetPixels32(pix);
            // The texture is made non-readable after upload, so its pixels cannot be read back
            // from the CPU side later.
            tex.Apply(false, true);
            return Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 128f);
        }

        private void Update()
        {
            if (!game || blobs.Count == 0) return;

            // Foam clears after a win even if suppression is still active.
            var target = game.systems.IsActive(SystemId.FireSuppression) && !(game.Ended && game.Won) ? 1f : 0f;
            // The rate is chosen by direction, so rising takes fadeInSeconds and falling takes
            // fadeOutSeconds; the 0.05 floor keeps a zero setting from dividing by zero.
            amount = Mathf.MoveTowards(amount, target, Time.deltaTime / Mathf.Max(0.05f, target > amount ? fadeInSeconds : fadeOutSeconds));
            var visible = amount > 0f;

            // During a Lights/Power blackout dim the white foam so it doesn't glow over the dark floor.
            var dark = game.systems.IsActive(SystemId.Power) || game.systems.IsActive(SystemId.Lights);
            // Brightness changes at 2 per second, so a full drop from 1 to 0.25 takes about 0.375
            // s.
            brightness = Mathf.MoveTowards(brightness, dark ? darkBrightness : 1f, Time.deltaTime * 2f);

            var now = Time.time;
            foreach (var b in blobs)
            {
                // Multiplying amount by 1.6 lets the last blob, whose delay is up to 0.6, reach
                // full size when amount reaches 1, since 1.6 - 0.6 = 1.
                var local = Mathf.Clamp01(amount * 1.6f - b.delay);
                var show = visible && local > 0f;
                if (b.renderer.gameObject.activeSelf != show) b.renderer.gameObject.SetActive(show);
                if (!show) continue;

                // Smoothstep easing, the same as Mathf.SmoothStep(0, 1, local).
                var eased = local * local * (3f - 2f * local);
                var jitter = 1f + Mathf.Sin(now * 1.3f + b.phase) * 0.04f;
                b.renderer.transform.localScale = Vector3.one * (b.scale * eased * jitter);
                // Brightness scales only the RGB; alpha is set on the next line from the spread
                // alone.
                var c = tint * brightness;
                c.a = tint.a * eased;
                b.renderer.color = c;
            }
        }

        private void OnDestroy()
        {
            // The foam root is not parented to this object, so it has to be destroyed here
            // explicitly.
            if (root) Destroy(root.gameObject);
        }
    }
}
