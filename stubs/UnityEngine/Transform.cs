// Stands in for UnityEngine.Transform and RectTransform: the hierarchy and positions. World
// position is the parent's world position plus the parent's world scale times the local position;
// rotation is kept but not applied.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            get { return parentT is null ? localPosition : parentT.position + Mul(parentT.WorldScale, localPosition); }
            set { localPosition = parentT is null ? value : Div(value - parentT.position, parentT.WorldScale); }
        }

        Vector3 WorldScale
        {
            get { return parentT is null ? localScale : Mul(parentT.WorldScale, localScale); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = WorldScale;
            if (parentT is null)
                Engine.roots.Remove(gameObject);
            else
                parentT.children.Remove(this);
            parentT = parent;
            if (parent is null)
                Engine.roots.Add(gameObject);
            else
                parent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                localScale = parent is null ? scale : Div(scale, parent.WorldScale);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // A path of child names separated by '/', inactive children included.
        public Transform FindChild(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null)
                    return null;
            }
            return t;
        }

        static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D
        {
            // In this stub anchoredPosition3D is simply localPosition. In Unity it is measured
            // from the anchor reference point, so it differs from localPosition unless the anchors
            // and the pivot coincide.
            get { return localPosition; }
            set { localPosition = value; }
        }
    }
}
