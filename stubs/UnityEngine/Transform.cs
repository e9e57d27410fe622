// Stand-in for the game engine (UnityEngine): Transform and RectTransform, a real hierarchy with local/world placement.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public bool hasChanged { get; set; }

        public virtual Vector3 localPosition
        {
            get { return this.m_LocalPosition; }
            set { this.m_LocalPosition = value; this.hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return this.m_LocalRotation; }
            set { this.m_LocalRotation = value; this.hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return this.m_LocalScale; }
            set { this.m_LocalScale = value; this.hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return this.m_LocalRotation.eulerAngles; }
            set { this.localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return this.m_Parent == null ? this.localPosition : this.m_Parent.TransformPoint(this.localPosition); }
            set { this.localPosition = this.m_Parent == null ? value : this.m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return this.m_Parent == null ? this.m_LocalRotation : this.m_Parent.rotation * this.m_LocalRotation; }
            set { this.localRotation = this.m_Parent == null ? value : Quaternion.Inverse(this.m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return this.rotation.eulerAngles; } }

        public Vector3 lossyScale
        {
            get { return this.m_Parent == null ? this.m_LocalScale : Vector3.Scale(this.m_Parent.lossyScale, this.m_LocalScale); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(this.localPosition, this.m_LocalRotation, this.m_LocalScale);
                return this.m_Parent == null ? local : this.m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return this.localToWorldMatrix.inverse; } }

        public Vector3 TransformPoint(Vector3 position) { return this.localToWorldMatrix.MultiplyPoint3x4(position); }

        public Vector3 InverseTransformPoint(Vector3 position) { return this.worldToLocalMatrix.MultiplyPoint3x4(position); }

        public Transform parent { get { return this.m_Parent; } }

        public int childCount { get { return this.m_Children.Count; } }

        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws its own exception about the child being out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return this.m_Children[index]; }

        // True for the transform itself and for any transform below it.
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (t == parent) return true;
            return false;
        }

        public void SetParent(Transform p) { this.SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this.m_Parent) return;
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this) return;
            }
            Vector3 pos = this.position;
            Quaternion rot = this.rotation;
            Vector3 scale = this.lossyScale;
            if (this.m_Parent != null) this.m_Parent.m_Children.Remove(this);
            this.m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                this.position = pos;
                this.rotation = rot;
                if (p != null)
                {
                    Vector3 ps = p.lossyScale;
                    scale = new Vector3(ps.x == 0f ? scale.x : scale.x / ps.x, ps.y == 0f ? scale.y : scale.y / ps.y, ps.z == 0f ? scale.z : scale.z / ps.z);
                }
                this.m_LocalScale = scale;
            }
            this.hasChanged = true;
            if (!this.m_GameObject.m_IsAsset) PlayerLoop.RefreshHierarchy(this.m_GameObject);
        }

        public void SetSiblingIndex(int index)
        {
            // A transform without a parent keeps its place here; Unity reorders it among the
            // scene's root objects.
            if (this.m_Parent == null) return;
            List<Transform> list = this.m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition;
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return this.m_AnchorMin; } set { this.m_AnchorMin = value; this.hasChanged = true; } }
        public Vector2 anchorMax { get { return this.m_AnchorMax; } set { this.m_AnchorMax = value; this.hasChanged = true; } }
        public Vector2 sizeDelta { get { return this.m_SizeDelta; } set { this.m_SizeDelta = value; this.hasChanged = true; } }
        public Vector2 pivot { get { return this.m_Pivot; } set { this.m_Pivot = value; this.hasChanged = true; } }
        public Vector2 anchoredPosition { get { return this.m_AnchoredPosition; } set { this.m_AnchoredPosition = value; this.hasChanged = true; } }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(this.m_AnchoredPosition.x, this.m_AnchoredPosition.y, this.m_LocalPosition.z); }
            set { this.anchoredPosition = value; this.m_LocalPosition.z = value.z; }
        }

        // Size from sizeDelta and the anchors' share of the parent's size; the pivot at the origin.
        public Rect rect
        {
            get
            {
                Vector2 size = this.m_SizeDelta;
                if (this.m_Parent is RectTransform p)
                {
                    Vector2 ps = p.rect.size;
                    size += Vector2.Scale(ps, this.m_AnchorMax - this.m_AnchorMin);
                }
                return new Rect(-this.m_Pivot.x * size.x, -this.m_Pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 AnchorReference()
        {
            if (!(this.m_Parent is RectTransform p)) return Vector2.zero;
            Rect r = p.rect;
            Vector2 a = new Vector2(Mathf.Lerp(this.m_AnchorMin.x, this.m_AnchorMax.x, this.m_Pivot.x), Mathf.Lerp(this.m_AnchorMin.y, this.m_AnchorMax.y, this.m_Pivot.y));
            return r.min + Vector2.Scale(r.size, a);
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = this.AnchorReference() + this.m_AnchoredPosition;
                return new Vector3(p.x, p.y, this.m_LocalPosition.z);
            }
            set
            {
                this.m_AnchoredPosition = (Vector2)value - this.AnchorReference();
                this.m_LocalPosition.z = value.z;
                this.hasChanged = true;
            }
        }
    }
}
