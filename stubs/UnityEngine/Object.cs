// Stand-in for UnityEngine.Object: names, Unity's null semantics for destroyed objects, Instantiate,
// Destroy at the end of the frame, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal bool pendingDestroy;

        public string name { get; set; } = "";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().Name + ")";

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays);
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            obj.pendingDestroy = true;
            Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            SceneManagement.SceneManager.MoveToDontDestroy(root.gameObject);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in SceneManagement.SceneManager.AllLoadedObjects())
            {
                if (!go.activeInHierarchy) continue;
                // Only components are searched, so asking for a ScriptableObject type gives null,
                // unlike Unity, whose FindObjectOfType also finds loaded ScriptableObjects.
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !IsNull(c)) return c;
                }
            }
            return null;
        }
    }

    /// <summary>Copies objects as Instantiate does: a GameObject tree with its components and their
    /// serialized fields, references into the copied tree pointed at the copies.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                bool wasBuilding = Engine.building;
                Engine.building = true;
                GameObject copy;
                try
                {
                    copy = CopyTree(source, map, parent == null ? null : parent.gameObject);
                    copy.name = source.name + "(Clone)";
                    foreach (var pair in map.ToList())
                    {
                        if (pair.Key is Component from) SceneData.CopySerializedFields(from, (Component)pair.Value, map);
                    }
                    if (parent != null)
                    {
                        copy.transform.SetParent(parent, false);
                        if (worldPositionStays) copy.transform.localPosition = source.transform.position - parent.position;
                    }
                    else
                    {
                        SceneManagement.SceneManager.AddRoot(copy, SceneManagement.SceneManager.ActiveOrLoading());
                    }
                }
                finally
                {
                    Engine.building = wasBuilding;
                }
                if (!Engine.building) copy.Wake();
                return original is GameObject ? copy : (Object)map[original];
            }
            if (original is Material material) return new Material(material);
            var clone = (Object)Activator.CreateInstance(original.GetType(), true);
            SceneData.CopySerializedFields(original, clone, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map, GameObject parent)
        {
            var copy = new GameObject(source.name, detached: true);
            copy.activeSelfField = source.activeSelfField;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyPlacement(source.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                cc.name = copy.name;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map, copy);
                childCopy.transform.parentField = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }
    }
}
