/*
 * Draws speed streaks behind and in front of the scene, with brightness, length and speed
 * following a motion intensity. Start builds two bands. Each band is a GameObject parented to the
 * camera with its own dynamic mesh of quads, and a fixed seed makes its layout repeat between
 * runs. LateUpdate scrolls every streak leftward, rewrites its vertex positions and colours in
 * camera-view units, and hides the renderers when intensity is near zero. OnDisable hides the
 * bands, and OnDestroy frees the meshes and objects this component created.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace CosmicIntern
{
    [RequireComponent(typeof(Camera))]
    public sealed class AccelerationStreaks : MonoBehaviour
    {
        public ShipMotionEffects motion;
        public Material material;
        Band[] bands;
        Camera view;

        void Start()
        {
            view = GetComponent<Camera>();
            // Without a material the component disables itself and bands stays null, which the
            // null checks in the later callbacks rely on.
            if (!material) { enabled = false; return; }
            bands = new[] {
                CreateBand("Acceleration trails / background", -1000, 32, 18f, 0.35f, 81),
                CreateBand("Acceleration trails / foreground", 2000, 16, 32f, 0.48f, 219)
            };
        }

        /// <summary>
        /// UVs and triangles never change, so they are built once here; vertices and colours are
        /// rewritten every frame.
        /// </summary>
        Band CreateBand(string label, int order, int count, float speed, float opacity, int seed)
        {
            Band band = new Band {
                root = new GameObject(label),
                mesh = new Mesh { name = label },
                vertices = new Vector3[count * 4],
                colors = new Color[count * 4],
                streaks = new Vector4[count],
                speed = speed,
                opacity = opacity
            };
            band.root.transform.SetParent(transform, false);
            // Ten units ahead in camera-local space puts the quads in front of the camera.
            band.root.transform.localPosition = new Vector3(0f, 0f, 10f);
            band.root.AddComponent<MeshFilter>().sharedMesh = band.mesh;
            band.renderer = band.root.AddComponent<MeshRenderer>();
            band.renderer.sharedMaterial = material;
            band.renderer.sortingOrder = order;
            band.renderer.shadowCastingMode = ShadowCastingMode.Off;
            band.renderer.receiveShadows = false;
            // Starts hidden; LateUpdate enables the renderer once intensity rises.
            band.renderer.enabled = false;
            System.Random random = new System.Random(seed);
            Vector2[] uv = new Vector2[count * 4];
            int[] triangles = new int[count * 6];
            for (int i = 0; i < count; i++)
            {
                // Each streak packs x in 0..1.4 (a wrap range wider than the screen), y in 0..1, a
                // base length of 0.6..2.8 and a half-thickness of 0.015..0.045.
                band.streaks[i] = new Vector4(
                    (float)random.NextDouble() * 1.4f,
                    (float)random.NextDouble(),
                    Mathf.Lerp(0.6f, 2.8f, (float)random.NextDouble()),
                    Mathf.Lerp(0.015f, 0.045f, (float)random.NextDouble()));
                int vertex = i * 4;
                int triangle = i * 6;
                uv[vertex] = new Vector2(0f, 0f);
                uv[vertex + 1] = new Vector2(0f, 1f);
                uv[vertex + 2] = new Vector2(1f, 1f);
                uv[vertex + 3] = new Vector2(1f, 0f);
                // Two triangles per quad, (0,1,2) and (0,2,3), over corners ordered bottom-left,
                // top-left, top-right, bottom-right.
                triangles[triangle] = vertex;
                triangles[triangle + 1] = vertex + 1;
                triangles[triangle + 2] = vertex + 2;
                triangles[triangle + 3] = vertex;
                triangles[triangle + 4] = vertex + 2;
                triangles[triangle + 5] = vertex + 3;
            }
            band.mesh.MarkDynamic();
            band.mesh.vertices = band.vertices;
            band.mesh.uv = uv;
            band.mesh.triangles = triangles;
            return band;
        }

        void LateUpdate()
        {
            if (bands == null) return;
            float intensity = motion && motion.isActiveAndEnabled ? motion.Intensity : 0f;
            // Half extents come from orthographicSize, so the layout assumes an orthographic
            // camera.
            float halfHeight = view.orthographicSize;
            float halfWidth = halfHeight * view.aspect;
            foreach (Band band in bands)
            {
                // Near-zero intensity hides both bands and skips all mesh work.
                band.renderer.enabled = intensity > 0.001f;
                if (!band.renderer.enabled) continue;
                for (int i = 0; i < band.streaks.Length; i++)
                {
                    Vector4 streak = band.streaks[i];
                    // The world speed is scaled from 40% at rest to 100% at full intensity, then
                    // divided by the view width to become a normalized step. Repeat wraps x within
                    // 0..1.4, so streaks that leave on the left come back in on the right.
                    streak.x = Mathf.Repeat(streak.x - band.speed * (0.4f + 0.6f * intensity) * Time.deltaTime / (halfWidth * 2f), 1.4f);
                    band.streaks[i] = streak;
                    // Maps 0..1.4 to -1.4..1.4 half-widths, so both ends lie off-screen and the
                    // wrap is never visible; 0.7 lands at the centre.
                    float x = (streak.x * 2f - 1.4f) * halfWidth;
                    float y = (streak.y * 2f - 1f) * halfHeight;
                    // Length grows from half its base at zero intensity to its full base at
                    // intensity 1.
                    float length = streak.z * (0.5f + 0.5f * intensity);
                    float half = streak.w;
                    int vertex = i * 4;
                    band.vertices[vertex] = new Vector3(x, y - half, 0f);
                    band.vertices[vertex + 1] = new Vector3(x, y + half, 0f);
                    band.vertices[vertex + 2] = new Vector3(x + length, y + half, 0f);
                    band.vertices[vertex + 3] = new Vector3(x + length, y - half, 0f);
                    // Alpha is band opacity times intensity, scaled from 0.35 at the vertical
                    // centre up to 1 at the top and bottom edges.
                    Color color = new Color(1f, 1f, 1f, band.opacity * intensity * Mathf.Lerp(0.35f, 1f, Mathf.Abs(streak.y * 2f - 1f)));
                    for (int j = 0; j < 4; j++) band.colors[vertex + j] = color;
                }
                band.mesh.vertices = band.vertices;
                band.mesh.colors = band.colors;
                // Bounds are recomputed so culling follows the quads after they move.
                band.mesh.RecalculateBounds();
            }
        }

        void OnDisable()
        {
            if (bands == null) return;
            foreach (Band band in bands) if (band.renderer) band.renderer.enabled = false;
        }

        void OnDestroy()
        {
            if (bands == null) return;
            foreach (Band band in bands)
            {
                // Meshes made with new Mesh are not freed with their GameObject, so both are
                // destroyed explicitly.
                if (band.mesh) Destroy(band.mesh);
                if (band.root) Destroy(band.root);
            }
        }

        sealed class Band
        {
            public GameObject root;
            public Mesh mesh;
            public MeshRenderer renderer;
            public Vector3[] vertices;
            public Color[] colors;
            public Vector4[] streaks;
            public float speed;
            public float opacity;
        }
    }
}
