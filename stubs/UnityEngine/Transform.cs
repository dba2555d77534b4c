// Stand-in for the Unity engine (UnityEngine: Transform, RectTransform, RectTransformUtility): headless, no renderer. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 eulerAngles => rotation.eulerAngles;

        // Rotation and scale are kept as values only; a plain Transform sits at its parent's position.
        public virtual Vector3 position => parentT is null ? new Vector3(0, 0, 0) : parentT.position;

        public Transform parent => parentT;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// worldPositionStays is ignored and only the hierarchy changes, whereas Unity, when it is
        /// true, adjusts local values to keep the world pose.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform a = p; !(a is null); a = a.parentT)
            {
                if (ReferenceEquals(a, this))
                {
                    Debug.LogError($"Cannot make '{name}' a child of itself or of its own descendant.");
                    return;
                }
            }
            bool wasActive = go.activeInHierarchy;
            Attach(p);
            Engine.HierarchyChanged(go, wasActive);
        }

        internal void Attach(Transform p)
        {
            string scene = go.Root.sceneName;
            parentT?.children.Remove(this);
            parentT = p;
            if (p is null)
            {
                go.sceneName = scene;
            }
            else
            {
                p.children.Add(this);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// On a root transform this does nothing, while Unity reorders root objects within the
        /// scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentT is null)
            {
                return;
            }
            List<Transform> list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        internal virtual void CopyValues(Transform src)
        {
            localScale = src.localScale;
            rotation = src.rotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        internal RectTransform()
        {
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta = new Vector2(sizeDelta.x - d.x, sizeDelta.y - d.y);
                anchoredPosition = new Vector2(anchoredPosition.x + d.x * (1 - pivot.x), anchoredPosition.y + d.y * (1 - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => new Vector2(anchoredPosition.x + sizeDelta.x * (1 - pivot.x), anchoredPosition.y + sizeDelta.y * (1 - pivot.y));
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = new Vector2(sizeDelta.x + d.x, sizeDelta.y + d.y);
                anchoredPosition = new Vector2(anchoredPosition.x + d.x * pivot.x, anchoredPosition.y + d.y * pivot.y);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 s = LocalSize();
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }

        public override Vector3 position
        {
            get
            {
                Vector2 p = WorldPivot(out _);
                return new Vector3(p.x, p.y, 0);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize();
            Vector2 sd = sizeDelta;
            if (axis == Axis.Horizontal)
            {
                sd.x = size - ps.x * (anchorMax.x - anchorMin.x);
            }
            else
            {
                sd.y = size - ps.y * (anchorMax.y - anchorMin.y);
            }
            sizeDelta = sd;
        }

        // Corners in screen pixels: bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Vector2 p = WorldPivot(out float s);
            Rect r = rect;
            fourCornersArray[0] = new Vector3(p.x + r.xMin * s, p.y + r.yMin * s, 0);
            fourCornersArray[1] = new Vector3(p.x + r.xMin * s, p.y + r.yMax * s, 0);
            fourCornersArray[2] = new Vector3(p.x + r.xMax * s, p.y + r.yMax * s, 0);
            fourCornersArray[3] = new Vector3(p.x + r.xMax * s, p.y + r.yMin * s, 0);
        }

        // A root canvas: has a Canvas and no Canvas above it.
        internal bool IsRootCanvas
        {
            get
            {
                if (go.GetComponent<Canvas>() == null)
                {
                    return false;
                }
                for (Transform t = parentT; !(t is null); t = t.parentT)
                {
                    if (t.go.GetComponent<Canvas>() != null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Only ScaleWithScreenSize changes the factor, using the width ratio alone, as Unity does
        /// when its match setting is 0; every other mode gives 1 here.
        /// </summary>
        internal float CanvasFactor()
        {
            CanvasScaler scaler = go.GetComponent<CanvasScaler>();
            if (scaler != null && scaler.enabled && scaler.uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize && scaler.referenceResolution.x > 0)
            {
                return Screen.width / scaler.referenceResolution.x;
            }
            return 1f;
        }

        private Vector2 ParentSize() => parentT is RectTransform prt ? prt.LocalSize() : new Vector2(0, 0);

        internal Vector2 LocalSize()
        {
            if (IsRootCanvas)
            {
                float f = CanvasFactor();
                return new Vector2(Screen.width / f, Screen.height / f);
            }
            Vector2 ps = ParentSize();
            return new Vector2(ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y);
        }

        // World (screen-pixel) position of the pivot, and the scale from local units to pixels.
        internal Vector2 WorldPivot(out float scale)
        {
            if (IsRootCanvas)
            {
                scale = CanvasFactor();
                return new Vector2(Screen.width * pivot.x, Screen.height * pivot.y);
            }
            if (parentT is RectTransform prt)
            {
                Vector2 pp = prt.WorldPivot(out scale);
                Rect pr = prt.rect;
                float lx = pr.x + pr.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x) + anchoredPosition.x;
                float ly = pr.y + pr.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y) + anchoredPosition.y;
                return new Vector2(pp.x + lx * scale, pp.y + ly * scale);
            }
            scale = 1f;
            Vector3 origin = parentT is null ? new Vector3(0, 0, 0) : parentT.position;
            return new Vector2(origin.x + anchoredPosition.x, origin.y + anchoredPosition.y);
        }

        internal bool ContainsScreenPoint(Vector2 point)
        {
            Vector2 p = WorldPivot(out float s);
            Rect r = rect;
            return point.x >= p.x + r.xMin * s && point.x <= p.x + r.xMax * s && point.y >= p.y + r.yMin * s && point.y <= p.y + r.yMax * s;
        }

        internal override void CopyValues(Transform src)
        {
            base.CopyValues(src);
            if (src is RectTransform r)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
                anchoredPosition = r.anchoredPosition;
                sizeDelta = r.sizeDelta;
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored here and in the next method, so every canvas counts as
        /// screen-space overlay, whereas Unity projects through cam when one is given.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            rect != null && rect.ContainsScreenPoint(screenPoint);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2(0, 0);
            if (rect == null)
            {
                return false;
            }
            Vector2 p = rect.WorldPivot(out float s);
            localPoint = new Vector2((screenPoint.x - p.x) / s, (screenPoint.y - p.y) / s);
            return true;
        }
    }
}
