// Stand-in for the Unity engine (it can't be had here): Transform (hierarchy and local/world placement) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (Attach(parent, worldPositionStays)) GameObject.Awaken(m_GameObject);
        }

        // Re-parents without sending messages; false when it would make a loop.
        internal bool Attach(Transform parent, bool worldPositionStays)
        {
            if (parent is not null && parent.IsChildOf(this)) { Debug.LogError("SetParent: a transform can't be parented under itself"); return false; }
            if (ReferenceEquals(parent, m_Parent)) return true;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = parent is null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            return true;
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        /// True for the transform itself and for anything below parent.
        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t is not null; t = t.m_Parent)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        public int childCount => m_Children.Count;
        /// <summary>
        /// The children are copied first, so re-parenting inside a foreach doesn't change what it
        /// visits; Unity's enumerator reads children by index as it goes, so there it can.
        /// </summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        /// Direct child by name ("a/b" walks down).
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
                if ((t = t.m_Children.Find(c => c.name == part)) is null) return null;
            return t;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return m_Parent is null ? v : m_Parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent is not null) p = m_Parent.InverseTransformPoint(p);
            var d = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(d.x, m_LocalScale.x), Div(d.y, m_LocalScale.y), Div(d.z, m_LocalScale.z));
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new(0.5f, 0.5f), m_AnchorMax = new(0.5f, 0.5f), m_Pivot = new(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new(100f, 100f), m_AnchoredPosition;

        internal RectTransform() { }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        /// <summary>
        /// anchoredPosition is stored apart from localPosition, and anchors and size never affect
        /// placement; in Unity, setting either position moves the other.
        /// </summary>
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
    }
}
