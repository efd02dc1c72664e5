// Stand-in for UnityEngine (Unity engine core): Transform and RectTransform hierarchy with local/world math, and RectTransformUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public virtual Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPosition, localRot, localScl);
                return parentRef != null ? parentRef.localToWorldMatrix * m : m;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => parentRef != null ? parentRef.localToWorldMatrix.MultiplyPoint3x4(localPosition) : localPosition;
            set => localPosition = parentRef != null ? parentRef.worldToLocalMatrix.MultiplyPoint3x4(value) : value;
        }

        public Quaternion rotation
        {
            get => parentRef != null ? parentRef.rotation * localRot : localRot;
            set => localRot = parentRef != null ? Quaternion.Inverse(parentRef.rotation) * value : value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        // Scale of the world matrix along this object's own axes.
        public Vector3 lossyScale
        {
            get
            {
                if (parentRef == null)
                    return localScl;
                var m = localToWorldMatrix;
                var inv = Quaternion.Inverse(rotation);
                return new Vector3((inv * m.MultiplyVector(Vector3.right)).x,
                    (inv * m.MultiplyVector(Vector3.up)).y,
                    (inv * m.MultiplyVector(Vector3.forward)).z);
            }
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        /// <summary>
        /// Unity logs a warning when a RectTransform's parent is set through this property. This
        /// stub goes straight to SetParent(value, true) without one.
        /// </summary>
        public Transform parent { get => parentRef; set => SetParent(value, true); }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentRef != null)
                    t = t.parentRef;
                return t;
            }
        }

        public int childCount => children.Count;
        /// <summary>
        /// A bad index throws the list's ArgumentOutOfRangeException here, whereas Unity throws a
        /// UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>
        /// The body sends OnTransformChildrenChanged to the old and new parents. It sends no
        /// OnTransformParentChanged, which Unity sends to the moved object and its descendants
        /// after a reparent.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentRef))
                return;
            // As Unity: a new parent that is this transform or one of its children is ignored.
            for (var a = p; a != null; a = a.parentRef)
            {
                if (ReferenceEquals(a, this))
                    return;
            }
            var wp = position;
            var wr = rotation;
            var ws = lossyScale;
            bool wasActive = gameObjectRef.activeInHierarchy;
            var oldScene = root.gameObjectRef.sceneData;
            var oldParent = parentRef;
            SiblingList.Remove(this);
            gameObjectRef.sceneData = null;
            parentRef = p;
            if (p != null)
                p.children.Add(this);
            else
                SceneManager.AddRoot(this, oldScene);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (p != null)
                {
                    var ps = p.lossyScale;
                    ws = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
                }
                localScl = ws;
            }
            if (gameObjectRef.activeInHierarchy != wasActive)
                Host.RefreshTree(gameObjectRef);
            if (this is RectTransform rt)
                rt.NotifyDimensions();
            // As Unity: the old and the new parent hear that their children changed.
            if (oldParent != null)
                Host.SendToBehaviours(oldParent.gameObjectRef, "OnTransformChildrenChanged");
            if (p != null)
                Host.SendToBehaviours(p.gameObjectRef, "OnTransformChildrenChanged");
        }

        internal List<Transform> SiblingList => parentRef != null ? parentRef.children : gameObjectRef.sceneData.roots;
        public int GetSiblingIndex() => SiblingList.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            var list = SiblingList;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                t = t.children.Find(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 TransformVector(Vector3 vector) => localToWorldMatrix.MultiplyVector(vector);

        // True until set false, and again once the world matrix (or a RectTransform's rect) differs from what it was then.
        public bool hasChanged
        {
            // Unity sets the flag on each change to the transform, so after hasChanged = false,
            // moving away and back still reads true. Here the world matrix is compared, so a move
            // that ends where it began reads false.
            get => changed || !localToWorldMatrix.Equals(changeMatrix) || (this is RectTransform rt && !rt.rect.Equals(changeRect));
            set
            {
                changed = value;
                changeMatrix = localToWorldMatrix;
                changeRect = this is RectTransform rt ? rt.rect : default(Rect);
            }
        }

        bool changed = true;
        Matrix4x4 changeMatrix;
        Rect changeRect;

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
                localRot = localRot * q;
            else
                rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        // By angle degrees about axis, given in this object's space (Self) or the world's.
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
                localRot = localRot * q;
            else
                rotation = q * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        internal virtual void CopyLocalTo(Transform other)
        {
            other.localPos = localPos;
            other.localRot = localRot;
            other.localScl = localScl;
        }

        // AddComponent<RectTransform>() on a plain Transform: the RectTransform takes its place.
        internal void ReplaceWith(RectTransform rt)
        {
            rt.gameObjectRef = gameObjectRef;
            rt.localRot = localRot;
            rt.localScl = localScl;
            rt.parentRef = parentRef;
            var siblings = SiblingList;
            siblings[siblings.IndexOf(this)] = rt;
            foreach (var child in children)
            {
                child.parentRef = rt;
                rt.children.Add(child);
            }
            children.Clear();
            rt.localPosition = localPos;
            gameObjectRef.components[0] = rt;
            isDestroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition;
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        // The parent's rect in the parent's local space; a parent without a RectTransform counts as an empty rect at its origin.
        Rect ParentRect => parentRef is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        // Point between the anchors, weighted by the pivot, that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                var r = ParentRect;
                float minX = r.x + m_AnchorMin.x * r.width, maxX = r.x + m_AnchorMax.x * r.width;
                float minY = r.y + m_AnchorMin.y * r.height, maxY = r.y + m_AnchorMax.y * r.height;
                return new Vector2(minX + (maxX - minX) * m_Pivot.x, minY + (maxY - minY) * m_Pivot.y);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                var a = AnchorReference;
                return new Vector3(a.x + m_AnchoredPosition.x, a.y + m_AnchoredPosition.y, localPos.z);
            }
            set
            {
                var a = AnchorReference;
                m_AnchoredPosition = new Vector2(value.x - a.x, value.y - a.y);
                localPos = new Vector3(0f, 0f, value.z);
            }
        }

        public Rect rect
        {
            get
            {
                var r = ParentRect;
                float w = r.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = r.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => SetRectValue(ref m_AnchorMin, value); }
        public Vector2 anchorMax { get => m_AnchorMax; set => SetRectValue(ref m_AnchorMax, value); }
        public Vector2 sizeDelta { get => m_SizeDelta; set => SetRectValue(ref m_SizeDelta, value); }
        public Vector2 pivot { get => m_Pivot; set => SetRectValue(ref m_Pivot, value); }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - m_SizeDelta * m_Pivot;
            set
            {
                var offset = value - offsetMin;
                sizeDelta = m_SizeDelta - offset;
                m_AnchoredPosition += offset * (Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + m_SizeDelta * (Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                sizeDelta = m_SizeDelta + offset;
                m_AnchoredPosition += offset * m_Pivot;
            }
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, localPos.z);
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y);
                localPos = new Vector3(0f, 0f, value.z);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null array or one shorter than four throws here, whereas Unity logs an error and
            // leaves the array as it was.
            var r = rect;
            var m = localToWorldMatrix;
            fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
        }

        void SetRectValue(ref Vector2 field, Vector2 value)
        {
            if (field.x == value.x && field.y == value.y)
                return;
            field = value;
            NotifyDimensions();
        }

        internal override void CopyLocalTo(Transform other)
        {
            base.CopyLocalTo(other);
            var rt = (RectTransform)other;
            rt.m_AnchorMin = m_AnchorMin;
            rt.m_AnchorMax = m_AnchorMax;
            rt.m_AnchoredPosition = m_AnchoredPosition;
            rt.m_SizeDelta = m_SizeDelta;
            rt.m_Pivot = m_Pivot;
        }

        // Sends OnRectTransformDimensionsChange here and to stretched children, whose size follows this rect.
        internal void NotifyDimensions()
        {
            if (Host.suspend > 0 || gameObjectRef == null)
                return;
            Host.SendToBehaviours(gameObjectRef, "OnRectTransformDimensionsChange");
            foreach (var child in children.ToArray())
            {
                if (child is RectTransform c && (c.m_AnchorMin.x != c.m_AnchorMax.x || c.m_AnchorMin.y != c.m_AnchorMax.y))
                    c.NotifyDimensions();
            }
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
                return new Vector2(worldPoint.x, worldPoint.y);
            var p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }

        // Casts the screen point at the rect's plane (a ray along +z from the screen when cam is null, as for an overlay canvas).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            var ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            var normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(normal, ray.direction);
            if (Mathf.Abs(denom) < 1e-6f)
                return false;
            // The sign of distance is not checked, so a rect behind the ray's origin still gives a
            // point and true. Unity returns false there, since its plane test fails for a plane
            // behind the ray.
            float distance = Vector3.Dot(normal, rect.position - ray.origin) / denom;
            var local = rect.InverseTransformPoint(ray.origin + ray.direction * distance);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
        }

        // No pixel snapping: the rect as it is.
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;

        // Bounds of child's and its descendants' rects, in root's local space.
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0)
                return new Bounds(Vector3.zero, Vector3.zero);
            var m = root.worldToLocalMatrix;
            var corners = new Vector3[4];
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (var rt in rects)
            {
                rt.GetWorldCorners(corners);
                foreach (var c in corners)
                {
                    var p = m.MultiplyPoint3x4(c);
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
            }
            var bounds = new Bounds(min, Vector3.zero);
            bounds.Encapsulate(max);
            return bounds;
        }
    }
}
