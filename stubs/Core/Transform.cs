// Stand-in for the engine's Transform and RectTransform (UnityEngine): local pose, world pose
// through the parent chain, hierarchy (sibling order), Find, Translate/Rotate.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] internal Vector3 lp;
        [SerializeField] internal Quaternion lr = Quaternion.identity;
        [SerializeField] internal Vector3 ls = new Vector3(1, 1, 1);
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 lossyScale => p == null ? ls : Mul(p.lossyScale, ls);

        public Vector3 position
        {
            get => p == null ? lp : p.Point(lp);
            set => lp = p == null ? value : p.InvPoint(value);
        }

        public Quaternion rotation
        {
            get => p == null ? lr : QMul(p.rotation, lr);
            set => lr = p == null ? value : QMul(Inv(p.rotation), value);
        }

        Vector3 Point(Vector3 v)
        {
            v = lp + Rot(lr, Mul(ls, v));
            return p == null ? v : p.Point(v);
        }

        Vector3 InvPoint(Vector3 v)
        {
            if (p != null) v = p.InvPoint(v);
            v = Rot(Inv(lr), v - lp);
            return new Vector3(D(v.x, ls.x), D(v.y, ls.y), D(v.z, ls.z));
        }

        public Transform parent { get => p; set => SetParent(value, true); }
        public int childCount => kids.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where the
        /// engine throws its own exception for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => kids[index];

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == p) return;
            Vector3 wp = position, sc = lossyScale;
            Quaternion wr = rotation;
            World.Change(go, () =>
            {
                p?.kids.Remove(this);
                p = parent;
                parent?.kids.Add(this);
                if (worldPositionStays)
                {
                    position = wp;
                    rotation = wr;
                    var ps = parent?.lossyScale ?? new Vector3(1, 1, 1);
                    ls = new Vector3(D(sc.x, ps.x), D(sc.y, ps.y), D(sc.z, ps.z));
                }
                if (parent != null) World.SetAsset(go, parent.go.asset);
            });
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.kids.Find(k => k.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetAsLastSibling()
        {
            // A root transform keeps its place here, while the engine moves a root to the end of
            // its scene's root list.
            if (p == null) return;
            p.kids.Remove(this);
            p.kids.Add(this);
        }

        public void Translate(Vector3 translation) => position = position + Rot(rotation, translation);
        public void Rotate(float xAngle, float yAngle, float zAngle) => lr = QMul(lr, Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle)));

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        static float D(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Quaternion Inv(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        static Quaternion QMul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        // v + w*t + u x t, with t = 2 u x v
        static Vector3 Rot(Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Anchored position is just local x and y here, with no anchors or pivot. The engine
            // measures it from the anchor reference point.
            get => new Vector2(lp.x, lp.y);
            set => lp = new Vector3(value.x, value.y, lp.z);
        }
    }
}
