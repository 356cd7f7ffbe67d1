// Stand-in for Unity's assets: ScriptableObject (made with serialized defaults), Sprite (a blank named
// placeholder: there is no art) and Material (its float properties only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// A type that cannot be made or is not a ScriptableObject throws here, where Unity logs an
        /// error and returns null.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            SceneData.ApplyDefaults(instance);
            return instance;
        }
    }

    public sealed class Sprite : Object
    {
        /// <summary>A blank placeholder sprite with a name.</summary>
        public static Sprite Create(string name) => new Sprite { name = name };
    }

    public sealed class Material : Object
    {
        internal readonly SortedDictionary<string, float> floats = new SortedDictionary<string, float>(StringComparer.Ordinal);

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
        }

        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get => m_Alpha; set => m_Alpha = value; }

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }

        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
    }
}
