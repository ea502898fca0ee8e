// Stand-in for the engine's RectTransform: anchors, pivot, sizeDelta, offsets, rect and world corners.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal }

        Vector2 anchorMinField = new Vector2(0.5f, 0.5f), anchorMaxField = new Vector2(0.5f, 0.5f);
        Vector2 pivotField = new Vector2(0.5f, 0.5f), sizeDeltaField = new Vector2(100f, 100f);

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
                (anchorMinField, anchorMaxField, pivotField, sizeDeltaField) = (r.anchorMinField, r.anchorMaxField, r.pivotField, r.sizeDeltaField);
        }

        public Vector2 anchorMin { get => anchorMinField; set { if (!value.Equals(anchorMinField)) Resize(() => anchorMinField = value); } }
        public Vector2 anchorMax { get => anchorMaxField; set { if (!value.Equals(anchorMaxField)) Resize(() => anchorMaxField = value); } }
        public Vector2 pivot { get => pivotField; set { if (!value.Equals(pivotField)) Resize(() => pivotField = value); } }
        public Vector2 sizeDelta { get => sizeDeltaField; set { if (!value.Equals(sizeDeltaField)) Resize(() => sizeDeltaField = value); } }

        Rect ParentRect => parent is RectTransform p ? p.rect : Rect.zero;

        /// <summary>The point of the parent's rect the anchored position is measured from.</summary>
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return pr.min + Vector2.Scale(pr.size, anchorMinField + Vector2.Scale(anchorMaxField - anchorMinField, pivotField));
            }
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference;
            set { Vector2 p = AnchorReference + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, anchorMaxField - anchorMinField) + sizeDeltaField;
                return new Rect(-Vector2.Scale(pivotField, size), size);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDeltaField, pivotField);
            set
            {
                Vector2 change = value - offsetMin;
                Vector2 position = anchoredPosition;
                sizeDelta = sizeDeltaField - change;
                anchoredPosition = position + Vector2.Scale(change, Vector2.one - pivotField);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDeltaField, Vector2.one - pivotField);
            set
            {
                Vector2 change = value - offsetMax;
                Vector2 position = anchoredPosition;
                sizeDelta = sizeDeltaField + change;
                anchoredPosition = position + Vector2.Scale(change, pivotField);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = sizeDeltaField;
            delta[i] = size - ParentRect.size[i] * (anchorMaxField[i] - anchorMinField[i]);
            sizeDelta = delta;
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        /// <summary>Changes this rect keeping its own and its descendants' anchored positions, as the layout does.</summary>
        void Resize(System.Action change)
        {
            List<(RectTransform t, Vector2 position)> kept = SelfAndDescendants().OfType<RectTransform>().Select(t => (t, t.anchoredPosition)).ToList();
            change();
            foreach (var (t, position) in kept) t.anchoredPosition = position;
        }
    }
}
