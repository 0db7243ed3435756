/*
 * Holds the ship's floor geometry as serialized data and answers spatial queries about it. InRoom
 * decides membership in one room, and RoomAt builds on it to map a point to a room index. Route
 * uses RoomAt and each room's toHub chain to build a waypoint list that always passes through the
 * hub. OnShipFloor combines the room shapes, the glass tube ring from TubeAt and the route
 * corridors, and ShipFoam samples it to scatter foam. InsidePolygon tests points against the
 * command-section outline.
 */
using UnityEngine;

namespace CosmicIntern
{
    /// <summary>
    /// Ship geometry for gameplay: room centres, walkable routes, the detachable command section,
    /// the escape pod bay and the glass tube ring.
    /// </summary>
    public sealed class ShipLayout : MonoBehaviour
    {
        /// <summary>
        /// Describes one room. Its toHub points run in order from the room side towards the hub,
        /// and Route and OnShipFloor both depend on that order.
        /// </summary>
        [System.Serializable]
        public class Room
        {
            public string name;
            public Vector2 center;
            public bool round;
            /// <summary>Route from the room centre towards the hub, excluding both ends.</summary>
            [Tooltip("Route from the room centre towards the hub, excluding both ends.")]
            public Vector2[] toHub = new Vector2[0];
            /// <summary>
            /// Half extents that InRoom uses: the ellipse radii for a round room, otherwise the box
            /// that its clipped-diamond test is scaled from.
            /// </summary>
            public Vector2 halfSize = new Vector2(8.5f, 8.5f);
        }

        public Transform cargo;
        public Transform shipArt;

        [Header("Command section (detaches with the captain)")]
        public Vector2[] mainSection =
        {
            new Vector2(-44f, 9.2f), new Vector2(-43f, 9.8f), new Vector2(-38.6f, 13.9f),
            new Vector2(-37.4f, 15.1f), new Vector2(-31.6f, 15.1f), new Vector2(-23.2f, 6.2f),
            new Vector2(-31.6f, -1.5f), new Vector2(-37.4f, -1.5f), new Vector2(-38.6f, -0.3f),
            new Vector2(-43f, 3.2f), new Vector2(-44f, 4f)
        };
        public Vector2 detachDirection = new Vector2(1f, 0.08f);

        [Header("Rooms and crew routes")]
        public Vector2 hub = new Vector2(-55f, 6.2f);
        /// <summary>
        /// Route treats index 0 as the hub room and adds no centre or toHub leg for it. RoomAt
        /// returns 0 when nothing else matches and the array is empty.
        /// </summary>
        public Room[] rooms =
        {
            new Room { name = "Hub", center = new Vector2(-55f, 6.2f), round = true, halfSize = new Vector2(6.3f, 6.3f) },
            new Room { name = "North", center = new Vector2(-55f, 25f), toHub = new[] { new Vector2(-55f, 17f), new Vector2(-55f, 12.9f) } },
            new Room { name = "South", center = new Vector2(-55f, -12.5f), toHub = new[] { new Vector2(-55f, -4.5f), new Vector2(-55f, -0.6f) } },
            new Room { name = "Port", center = new Vector2(-74f, 6.3f), toHub = new[] { new Vector2(-66f, 6.3f), new Vector2(-62f, 6.3f) } },
            new Room { name = "Command", center = new Vector2(-36f, 6.4f), halfSize = new Vector2(8f, 8f), toHub = new[] { new Vector2(-43f, 6.4f), new Vector2(-48.3f, 6.3f) } }
        };
        [Tooltip("Index of the room with the escape pod hatch.")]
        public int podRoom = 1;
        public Vector2 podBoardingPoint = new Vector2(-52.4f, 28.4f);

        [Header("Exterior props")]
        public Transform[] pods = new Transform[0];
        public Vector2 podLaunchDirection = new Vector2(0.45f, 1f);

        [Header("Glass tube ring (Chimney Sweep)")]
        public Vector2 ringCenter = new Vector2(-55f, 6.2f);
        public float ringRadius = 21.45f;
        public float ringHalfWidth = 1.6f;
        [Range(5f, 45f)]
        public float tubeHalfAngle = 22f;
        [Tooltip("Centre angles in degrees of the ring segments between rooms.")]
        public float[] tubeAngles = { 45f, 135f, 225f, 315f };

        public bool InMainSection(Vector2 p) => InsidePolygon(mainSection, p);

        /// <summary>
        /// Returns the middle of the axis-aligned bounding box, not the polygon's centroid. With
        /// the defaults, x spans −44…−23.2 and y spans −1.5…15.1, which gives (−33.6, 6.8). An
        /// empty mainSection throws at index 0.
        /// </summary>
        public Vector2 SectionCenter
        {
            get
            {
                var min = mainSection[0];
                var max = mainSection[0];
                foreach (var p in mainSection) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
                return (min + max) * 0.5f;
            }
        }

        /// <summary>
        /// The first pass grows every room by 1.2, so points just outside a room edge still count,
        /// and the lowest index wins where rooms overlap. The second pass falls back to the nearest
        /// room centre, so the result is never −1.
        /// </summary>
        public int RoomAt(Vector2 p)
        {
            for (var i = 0; i < rooms.Length; i++)
                if (InRoom(rooms[i], p, 1.2f)) return i;
            var best = 0;
            var bestDist = float.MaxValue;
            for (var i = 0; i < rooms.Length; i++)
            {
                var d = (rooms[i].center - p).sqrMagnitude;
                if (d < bestDist) { bestDist = d; best = i; }
            }
            return best;
        }

        /// <summary>
        /// A round room is an ellipse test. Other rooms need a diamond test (sum ≤ 1.08) and a box
        /// at 85% of the half size to pass together, which cuts the corners. With halfSize 8.5, (7,
        /// 0) is inside: 0.82 ≤ 1.08 and 7 ≤ 7.225. (5, 5) is outside, since 10/8.5 = 1.18.
        /// </summary>
        public static bool InRoom(Room room, Vector2 p, float grow = 0f)
        {
            var rel = p - room.center;
            var half = room.halfSize + Vector2.one * grow;
            if (room.round) return rel.x * rel.x / (half.x * half.x) + rel.y * rel.y / (half.y * half.y) <= 1f;
            return Mathf.Abs(rel.x) / half.x + Mathf.Abs(rel.y) / half.y <= 1.08f
                && Mathf.Abs(rel.x) <= half.x * 0.85f && Mathf.Abs(rel.y) <= half.y * 0.85f;
        }

        /// <summary>
        /// When the start and target rooms are the same, only the destination is returned. From
        /// North to Port the path is (−55, 25), (−55, 17), (−55, 12.9), hub, (−62, 6.3), (−66,
        /// 6.3), (−74, 6.3), destination. A targetRoom outside rooms throws.
        /// </summary>
        public System.Collections.Generic.List<Vector2> Route(Vector2 from, int targetRoom, Vector2 destination)
        {
            var path = new System.Collections.Generic.List<Vector2>();
            var fromRoom = RoomAt(from);
            if (fromRoom != targetRoom)
            {
                if (fromRoom != 0)
                {
                    path.Add(rooms[fromRoom].center);
                    path.AddRange(rooms[fromRoom].toHub);
                }
                path.Add(hub);
                var route = rooms[targetRoom].toHub;
                // The target's toHub is walked backwards, because it is stored room-to-hub and
                // this leg runs hub-to-room.
                for (var i = route.Length - 1; i >= 0; i--) path.Add(route[i]);
                if (targetRoom != 0) path.Add(rooms[targetRoom].center);
            }
            path.Add(destination);
            return path;
        }

        /// <summary>Index of the tube segment around this point, or -1.</summary>
        public int TubeAt(Vector2 p)
        {
            var rel = p - ringCenter;
            if (Mathf.Abs(rel.magnitude - ringRadius) > ringHalfWidth) return -1;
            var angle = Mathf.Atan2(rel.y, rel.x) * Mathf.Rad2Deg;
            for (var i = 0; i < tubeAngles.Length; i++)
                if (Mathf.Abs(Mathf.DeltaAngle(angle, tubeAngles[i])) <= tubeHalfAngle) return i;
            return -1;
        }

        public bool OnShipFloor(Vector2 p)
        {
            foreach (var r in rooms) if (InRoom(r, p)) return true;
            // Inside tube segments the full ringHalfWidth band counts. Anywhere else on the ring
            // only 80% of that width counts.
            if (TubeAt(p) >= 0 || Mathf.Abs((p - ringCenter).magnitude - ringRadius) <= ringHalfWidth * 0.8f) return true;
            foreach (var r in rooms)
            {
                // Each corridor is a 1.1-wide band around consecutive toHub points, and the last
                // point joins the hub.
                for (var i = 0; i < r.toHub.Length; i++)
                {
                    var a = r.toHub[i];
                    var b = i + 1 < r.toHub.Length ? r.toHub[i + 1] : hub;
                    if (DistanceToSegment(p, a, b) < 1.1f) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Projects p onto ab and clamps to the segment. The Max guard keeps a == b from dividing
        /// by zero, and t then comes out 0, so the result is the distance to a.
        /// </summary>
        private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            var t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / Mathf.Max(0.0001f, ab.sqrMagnitude));
            return Vector2.Distance(p, a + ab * t);
        }

        /// <summary>
        /// Even-odd ray cast towards +x. A null outline or one with fewer than three vertices
        /// returns false. The straddle test guarantees that the two y values differ before the
        /// division.
        /// </summary>
        public static bool InsidePolygon(Vector2[] poly, Vector2 p)
        {
            if (poly == null || poly.Length < 3) return false;
            var inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y)
                    && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        /// <summary>
        /// Draws, in editor only, the section outline, each room's route to the hub, the pod
        /// boarding point and the radial edges of every tube segment.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(1f, 0.6f, 0.1f);
            for (var i = 0; i < mainSection.Length; i++)
                Gizmos.DrawLine(mainSection[i], mainSection[(i + 1) % mainSection.Length]);
            Gizmos.color = new Color(0.3f, 0.9f, 1f);
            foreach (var room in rooms)
            {
                Gizmos.DrawWireSphere(room.center, 0.4f);
                var prev = (Vector3)room.center;
                foreach (var p in room.toHub) { Gizmos.DrawLine(prev, p); prev = p; }
                Gizmos.DrawLine(prev, hub);
            }
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(podBoardingPoint, 0.5f);
            Gizmos.color = new Color(0.8f, 0.5f, 1f);
            foreach (var a in tubeAngles)
                for (int s = -1; s <= 1; s += 2)
                {
                    var dir = new Vector2(Mathf.Cos((a + s * tubeHalfAngle) * Mathf.Deg2Rad), Mathf.Sin((a + s * tubeHalfAngle) * Mathf.Deg2Rad));
                    Gizmos.DrawLine(ringCenter + dir * (ringRadius - ringHalfWidth), ringCenter + dir * (ringRadius + ringHalfWidth));
                }
        }
    }
}
