// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent, children, sibling order,
// Find by path), positions without rotation or scale, and the rect values UI code sets.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get => parentField == null ? localPosition : parentField.position + localPosition;
            set => localPosition = parentField == null ? value : value - parentField.position;
        }

        public Transform parent => parentField;

        public int childCount => children.Count;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentField != null) parentField.children.Remove(this);
            else SceneManagement.SceneManager.RemoveRoot(gameObject);
            parentField = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                SceneManagement.SceneManager.SetScene(gameObject, newParent.gameObject.scene);
            }
            else
            {
                SceneManagement.SceneManager.AddRoot(gameObject, gameObject.scene ?? SceneManagement.SceneManager.ActiveOrLoading());
            }
            if (worldPositionStays) position = world;
            if (Engine.building || !gameObject.InScene) return;
            bool isActive = gameObject.activeInHierarchy;
            if (isActive && !wasActive) gameObject.Wake();
            else if (!isActive && wasActive) Lifecycle.Deactivate(gameObject);
        }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list, unlike Unity,
        /// which throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, unlike Unity, which reorders root objects within
            // their scene.
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Insert(System.Math.Min(index, parentField.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual void CopyPlacement(Transform source)
        {
            localPosition = source.localPosition;
            rotation = source.rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            // This is the same value as localPosition, unlike Unity, where anchoredPosition is the
            // pivot's offset from the anchors' reference point.
            get => localPosition;
            set => localPosition = value;
        }

        internal override void CopyPlacement(Transform source)
        {
            base.CopyPlacement(source);
            if (source is RectTransform rect)
            {
                pivot = rect.pivot;
                sizeDelta = rect.sizeDelta;
            }
        }
    }
}
