// Stand-in for Unity's Transform and RectTransform: the hierarchy, sibling order and the rect
// geometry of uGUI (point or stretched anchors, pivot, anchoredPosition, sizeDelta, localScale),
// with the root canvas spanning the screen. Rotation is kept but not applied to geometry.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 localPos;

        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent { get { return parentT; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public virtual Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        /// <summary>
        /// Gives the local position with no parent applied, whereas Unity's Transform.position is
        /// in world space.
        /// </summary>
        public virtual Vector3 position { get { return localPos; } }

        // Local values are kept, as worldPositionStays = false does.
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool was = go.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(go);
            if (newParent != null) Attach(newParent);
            else { parentT = null; go.inScene = true; Engine.roots.Add(go); }
            bool now = go.activeInHierarchy;
            if (was && !now) go.Deactivate();
            else if (!was && now) go.Activate();
        }

        internal void Attach(Transform newParent)
        {
            parentT = newParent;
            newParent.children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.Find(c => c.go.name == part);
                if (current == null) break;
            }
            return current;
        }

        List<Transform> Siblings { get { return parentT != null ? parentT.children : null; } }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void SetSiblingIndex(int index)
        {
            var list = Siblings;
            // A root object is left where it is, whereas Unity also reorders root objects within
            // their scene.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Transform)base.CloneFor(owner);
            copy.parentT = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(.5f, .5f);
        public Vector2 anchorMax { get; set; } = new Vector2(.5f, .5f);
        public Vector2 pivot { get; set; } = new Vector2(.5f, .5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; }

        RectTransform ParentRect { get { return parentT as RectTransform; } }

        Vector2 Size
        {
            get
            {
                var p = ParentRect;
                if (p != null) return Vector2.Scale(p.Size, anchorMax - anchorMin) + sizeDelta;
                var canvas = GetComponent<Canvas>();
                return canvas != null ? new Vector2(Screen.width, Screen.height) / canvas.scaleFactor : sizeDelta;
            }
        }

        public Rect rect
        {
            get
            {
                var size = Size;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        // The pivot's place in the parent's rect, less anchoredPosition.
        Vector2 AnchorReference(Rect parentRect)
        {
            var anchor = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
            return parentRect.min + Vector2.Scale(parentRect.size, anchor);
        }

        public override Vector3 localPosition
        {
            get { var p = ParentRect; return p == null ? (Vector3)anchoredPosition : (Vector3)(AnchorReference(p.rect) + anchoredPosition); }
            set { var p = ParentRect; anchoredPosition = p == null ? (Vector2)value : (Vector2)value - AnchorReference(p.rect); }
        }

        public override Vector3 position { get { World(out var pos, out _); return pos; } }

        // The pivot in screen pixels and the scale from local units to pixels.
        internal void World(out Vector2 pos, out Vector2 scale)
        {
            var p = ParentRect;
            if (p == null)
            {
                var canvas = GetComponent<Canvas>();
                float s = canvas != null ? canvas.scaleFactor : 1f;
                pos = canvas != null ? Vector2.Scale(new Vector2(Screen.width, Screen.height), pivot) : (Vector2)localPosition;
                scale = new Vector2(s, s);
                return;
            }
            p.World(out var parentPos, out var parentScale);
            pos = parentPos + Vector2.Scale(parentScale, localPosition);
            scale = Vector2.Scale(parentScale, localScale);
        }

        internal Rect ScreenRect()
        {
            World(out var pos, out var scale);
            var r = rect;
            return new Rect(pos.x + scale.x * r.x, pos.y + scale.y * r.y, scale.x * r.width, scale.y * r.height);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera argument is ignored and the result is always true, whereas Unity projects
        /// through the camera when one is given and returns false when the point misses the
        /// rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            rect.World(out var pos, out var scale);
            localPoint = new Vector2((screenPoint.x - pos.x) / scale.x, (screenPoint.y - pos.y) / scale.y);
            return true;
        }
    }
}
