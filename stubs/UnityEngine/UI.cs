// Stand-in for the Unity engine (UnityEngine.UI: graphics, selectables, scroll, grid layout, canvas scaler, raycaster): headless, no renderer. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Any pointer button clicks here and only interactable is checked, whereas Unity's Button
        /// reacts to the left button only and also needs to be active.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on;

        public bool isOn
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// As with Button, any pointer button toggles and the active state is not checked, unlike
        /// Unity.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                isOn = !isOn;
            }
        }
    }

    public class Scrollbar : Selectable
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public bool inertia { get; set; } = true;
        public float scrollSensitivity { get; set; } = 1f;
        public float decelerationRate { get; set; } = 0.135f;
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Vector2 velocity { get; set; }
        public float verticalNormalizedPosition { get; set; }

        /// <summary>
        /// Does nothing, so content is never moved and verticalNormalizedPosition is only stored,
        /// unlike Unity's ScrollRect.
        /// </summary>
        public void Rebuild(CanvasUpdate executing)
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;
    }

    // Places active children from the upper left, row by row (start corner and axis are kept as values).
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }

        public enum Axis { Horizontal, Vertical }

        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        /// <summary>
        /// childAlignment is not applied here and the grid always starts at the padded top-left
        /// corner, whereas Unity places the block by childAlignment.
        /// </summary>
        internal void Arrange()
        {
            var rt = transform as RectTransform;
            if (rt == null)
            {
                return;
            }
            List<RectTransform> cells = rt.children.OfType<RectTransform>().Where(c => c.go.activeFlag && !c.go.dying).ToList();
            RectOffset pad = padding ?? new RectOffset();
            int columns;
            if (constraint == Constraint.FixedColumnCount)
            {
                columns = Math.Max(1, constraintCount);
            }
            else if (constraint == Constraint.FixedRowCount)
            {
                columns = Math.Max(1, (cells.Count + Math.Max(1, constraintCount) - 1) / Math.Max(1, constraintCount));
            }
            else
            {
                float free = rt.rect.width - pad.left - pad.right + spacing.x;
                columns = Math.Max(1, (int)Math.Floor((free + 0.001f) / (cellSize.x + spacing.x)));
            }
            for (int i = 0; i < cells.Count; i++)
            {
                RectTransform cell = cells[i];
                int col = i % columns;
                int row = i / columns;
                cell.anchorMin = new Vector2(0, 1);
                cell.anchorMax = new Vector2(0, 1);
                cell.sizeDelta = cellSize;
                float left = pad.left + col * (cellSize.x + spacing.x);
                float top = pad.top + row * (cellSize.y + spacing.y);
                cell.anchoredPosition = new Vector2(left + cell.pivot.x * cellSize.x, -top - (1 - cell.pivot.y) * cellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            // Only the given root's own grid is arranged, whereas Unity also rebuilds the layouts
            // of its descendants.
            GridLayoutGroup grid = layoutRoot != null ? layoutRoot.GetComponent<GridLayoutGroup>() : null;
            if (grid != null && grid.enabled)
            {
                grid.Arrange();
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    [RequireComponent(typeof(RectTransform))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
