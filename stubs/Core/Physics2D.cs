// Stand-in for the engine's 2D physics (UnityEngine): the default gravity pulls non-kinematic bodies,
// bodies move by velocity, axis-aligned boxes and circles overlap (rotation ignored),
// trigger/collision messages, overlap and line queries. The one collision response is landing: a
// body falling onto the top of a solid collider without a body (floor, platform) rests on it; from
// below or the side it passes through, as through a one-way platform. Bodies never push each other;
// no drag is applied.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] float m_Mass = 1f, m_GravityScale = 1f, m_LinearDrag;
        [SerializeField] bool m_IsKinematic;

        public Vector2 velocity { get; set; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public float drag { get => m_LinearDrag; set => m_LinearDrag = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity = velocity + force * ((mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime) / m_Mass);
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        public Bounds bounds
        {
            get
            {
                int k = Shape(out var c, out var h);
                return new Bounds(c, k == 1 ? new Vector3(2 * h.x, 2 * h.y, 0) : k == 2 ? new Vector3(2 * h.x, 2 * h.x, 0) : new Vector3(0, 0, 0));
            }
        }

        internal Rigidbody2D Body
        {
            get
            {
                for (var t = transform; t != null; t = t.p)
                {
                    var r = t.go.GetComponent<Rigidbody2D>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        // 0 none, 1 box (c, half extents h), 2 circle (c, radius h.x); world space.
        internal virtual int Shape(out Vector2 c, out Vector2 h) { c = transform.position; h = default; return 0; }

        internal Vector2 Center(out Vector3 s)
        {
            s = transform.lossyScale;
            return (Vector2)transform.position + new Vector2(m_Offset.x * s.x, m_Offset.y * s.y);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1, 1);
        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override int Shape(out Vector2 c, out Vector2 h)
        {
            c = Center(out var s);
            h = new Vector2(System.Math.Abs(m_Size.x * s.x) / 2, System.Math.Abs(m_Size.y * s.y) / 2);
            return 1;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override int Shape(out Vector2 c, out Vector2 h)
        {
            c = Center(out var s);
            h = new Vector2(m_Radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y)), 0);
            return 2;
        }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider, m_OtherCollider;
        public GameObject gameObject => m_Collider.gameObject;
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal float m_Fraction;
        public Collider2D collider => m_Collider;
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.id < b.id ? (a, b) : (b, a);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => IgnoreCollision(collider1, collider2, true);
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -5) =>
            Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(2, point, new Vector2(radius, 0), c)).ToArray();

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = -5)
        {
            var hits = new List<RaycastHit2D>();
            var d = end - start;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                int k = c.Shape(out var o, out var h);
                float t = k == 1 ? SegBox(start, d, o, h) : k == 2 ? SegCircle(start, d, o, h.x) : -1;
                if (t >= 0) hits.Add(new RaycastHit2D { m_Collider = c, m_Fraction = t });
            }
            return hits.OrderBy(x => x.m_Fraction).ToArray();
        }

        static List<Collider2D> Live() =>
            World.objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        static bool Overlap(int ka, Vector2 ca, Vector2 ha, Collider2D b)
        {
            int kb = b.Shape(out var cb, out var hb);
            if (ka == 0 || kb == 0) return false;
            if (ka == 2 && kb == 1) (ka, ca, ha, kb, cb, hb) = (kb, cb, hb, ka, ca, ha);
            float dx = cb.x - ca.x, dy = cb.y - ca.y;
            if (ka == 1 && kb == 1) return System.Math.Abs(dx) <= ha.x + hb.x && System.Math.Abs(dy) <= ha.y + hb.y;
            if (ka == 1)
            {
                dx -= System.Math.Clamp(dx, -ha.x, ha.x);
                dy -= System.Math.Clamp(dy, -ha.y, ha.y);
                return dx * dx + dy * dy <= hb.x * hb.x;
            }
            return dx * dx + dy * dy <= (ha.x + hb.x) * (ha.x + hb.x);
        }

        static float SegBox(Vector2 a, Vector2 d, Vector2 c, Vector2 h)
        {
            float t0 = 0, t1 = 1;
            for (int i = 0; i < 2; i++)
            {
                float p = i == 0 ? a.x : a.y, dd = i == 0 ? d.x : d.y, lo = (i == 0 ? c.x - h.x : c.y - h.y), hi = (i == 0 ? c.x + h.x : c.y + h.y);
                if (System.Math.Abs(dd) < 1e-9f) { if (p < lo || p > hi) return -1; continue; }
                float u = (lo - p) / dd, v = (hi - p) / dd;
                t0 = System.Math.Max(t0, System.Math.Min(u, v));
                t1 = System.Math.Min(t1, System.Math.Max(u, v));
                if (t0 > t1) return -1;
            }
            return t0;
        }

        static float SegCircle(Vector2 a, Vector2 d, Vector2 c, float r)
        {
            float fx = a.x - c.x, fy = a.y - c.y, A = d.x * d.x + d.y * d.y, B = 2 * (fx * d.x + fy * d.y), C = fx * fx + fy * fy - r * r;
            if (C <= 0) return 0;
            float disc = B * B - 4 * A * C;
            if (A == 0 || disc < 0) return -1;
            float t = (-B - (float)System.Math.Sqrt(disc)) / (2 * A);
            return t >= 0 && t <= 1 ? t : -1;
        }

        static readonly Vector2 gravity = new Vector2(0, -9.81f);

        // One physics step: gravity, move and land bodies, then send trigger/collision messages for changed contacts.
        internal static void Simulate()
        {
            // Moving and landing change where shapes are, not which colliders take part.
            var cols = Live();
            var solid = cols.Where(c => !c.isTrigger).ToList();
            var solids = solid.Where(c => (object)c.Body == null).ToList();
            foreach (var g in World.objects.ToArray())
                if (g.activeInHierarchy)
                    foreach (var rb in g.comps.OfType<Rigidbody2D>())
                    {
                        if (!rb.isKinematic) rb.velocity = rb.velocity + gravity * (rb.gravityScale * Time.fixedDeltaTime);
                        var step = (Vector3)(rb.velocity * Time.fixedDeltaTime);
                        g.tr.position = g.tr.position + step;
                        if (!rb.isKinematic && step.y < 0) Land(rb, step.y, solid.Where(c => (object)c.Body == rb), solids);
                    }
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var order = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
            {
                var ra = cols[i].Body;
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var rb = cols[j].Body;
                    if ((object)ra == null && (object)rb == null || (object)ra == rb) continue;
                    var k = Key(cols[i], cols[j]);
                    if (ignored.Contains(k) || !Overlap(cols[i].Shape(out var c, out var h), c, h, cols[j])) continue;
                    now[k] = cols[i].isTrigger || cols[j].isTrigger;
                    order.Add(k);
                }
            }
            var old = contacts;
            contacts = now;
            foreach (var k in order)
            {
                // A collider switched off by an earlier message of this step gets no more of them.
                if (!On(k.Item1) || !On(k.Item2)) { contacts.Remove(k); continue; }
                bool trig = now[k], stay = old.TryGetValue(k, out var was) && was == trig;
                if (trig) Both(k, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                else if (!stay)
                {
                    Send(k.Item1, "OnCollisionEnter2D", new Collision2D { m_Collider = k.Item2, m_OtherCollider = k.Item1 });
                    Send(k.Item2, "OnCollisionEnter2D", new Collision2D { m_Collider = k.Item1, m_OtherCollider = k.Item2 });
                }
            }
            foreach (var kv in old) if (kv.Value && !now.ContainsKey(kv.Key)) Both(kv.Key, "OnTriggerExit2D");
        }

        // A body whose solid collider crossed the top of a solid without a body this step rests on that top.
        static void Land(Rigidbody2D rb, float dy, IEnumerable<Collider2D> own, List<Collider2D> solids)
        {
            var at = rb.transform.position;
            float y = at.y;
            foreach (var c in own)
            {
                if (!Extent(c, out var lo, out var hi, out var cy, out var half)) continue;
                float bottom = cy - half;
                // How far the object's origin stands above the shape's bottom, exact for its own shapes.
                float above = c.gameObject == rb.gameObject ? half - c.offset.y * c.transform.lossyScale.y : at.y - bottom;
                foreach (var s in solids)
                    if (!ignored.Contains(Key(c, s)) && Extent(s, out var slo, out var shi, out var sy, out var shalf)
                        && hi >= slo && lo <= shi && bottom < sy + shalf && bottom - dy >= sy + shalf - 1e-4f)
                        y = System.Math.Max(y, sy + shalf + above);
            }
            if (y <= at.y) return;
            rb.transform.position = new Vector3(at.x, y, at.z);
            rb.velocity = new Vector2(rb.velocity.x, 0);
        }

        // A shape's horizontal extent, its centre height and half height in world space; false for no shape.
        static bool Extent(Collider2D c, out float lo, out float hi, out float cy, out float half)
        {
            int k = c.Shape(out var o, out var h);
            half = k == 2 ? h.x : h.y;
            lo = o.x - h.x; hi = o.x + h.x; cy = o.y;
            return k != 0;
        }

        static bool On(Collider2D c) => c.enabled && c.gameObject.activeInHierarchy;

        static void Both((Collider2D a, Collider2D b) k, string msg)
        {
            Send(k.a, msg, k.b);
            Send(k.b, msg, k.a);
        }

        static void Send(Collider2D self, string msg, object arg)
        {
            if (self.gameObject.destroyed) return;
            foreach (var m in self.gameObject.comps.OfType<MonoBehaviour>().ToArray())
                if (m.awake && !m.destroyed) World.Call(m, msg, arg);
        }

        // A destroyed object's trigger contacts end as it goes, while it still counts as alive.
        internal static void Leave(List<GameObject> nodes)
        {
            foreach (var k in contacts.Keys.ToArray())
            {
                bool a = nodes.Contains(k.Item1.gameObject), b = nodes.Contains(k.Item2.gameObject);
                if (!a && !b) continue;
                if (contacts[k] && !a) Send(k.Item1, "OnTriggerExit2D", k.Item2);
                if (contacts[k] && !b) Send(k.Item2, "OnTriggerExit2D", k.Item1);
                contacts.Remove(k);
            }
        }

        internal static void Reset()
        {
            ignored.Clear();
            contacts.Clear();
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public sealed class TilemapCollider2D : Collider2D { }
}
