// Stand-in for what Unity's serializer does to a component or a ScriptableObject: the defaults it leaves in
// serialized fields, the copy that Instantiate makes, and With, the stand-in for what a scene or asset file holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneData
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);

        /// <summary>A new instance as Unity's deserializer makes it: by its parameterless constructor when it has one.</summary>
        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Fills null serialized fields as Unity's deserializer leaves them.</summary>
        internal static void ApplyDefaults(object target, int depth = 0)
        {
            if (depth > 10) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                    else if (IsSerializableClass(t) && !t.IsAbstract) value = New(t);
                    if (value == null) continue;
                    f.SetValue(target, value);
                }
                if (IsSerializableClass(t) && !(value is IList)) ApplyDefaults(value, depth + 1);
            }
        }

        internal static void CopySerializedFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, DeepCopy(f.GetValue(from), map));
            }
        }

        static object DeepCopy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _: return value;
                case Delegate d:
                    if (d.Target is Object owner)
                    {
                        return map.TryGetValue(owner, out object newOwner) ? Delegate.CreateDelegate(d.GetType(), newOwner, d.Method) : d;
                    }
                    return d.Target == null ? d : null;
            }
            Type t = value.GetType();
            // A struct is handed back as a shallow copy, so a list or array inside it stays shared
            // with the original, unlike Unity, which copies the serialized fields of a
            // serializable struct.
            if (t.IsPrimitive || t.IsEnum || t.IsValueType) return value;
            if (t.IsArray)
            {
                var source = (Array)value;
                var array = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) array.SetValue(DeepCopy(source.GetValue(i), map), i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    object copy = DeepCopy(item, map);
                    if (copy != null || item == null) list.Add(copy);
                }
                return list;
            }
            if (IsSerializableClass(t))
            {
                object copy = New(t);
                CopySerializedFields(value, copy, map);
                return copy;
            }
            // Other reference types, such as a Dictionary, end up shared with the original, unlike
            // Unity, which does not serialize them, so there the copy keeps the value its own
            // initializer gave.
            return value;
        }

        /// <summary>Sets serialized fields by name, private ones too, as a scene or asset file would hold them.
        /// Throws on a name that the object does not have.</summary>
        public static T With<T>(this T target, object values)
        {
            foreach (PropertyInfo p in values.GetType().GetProperties())
            {
                FieldInfo field = null;
                for (Type t = target.GetType(); t != null && field == null; t = t.BaseType)
                {
                    field = t.GetField(p.Name, Fields);
                }
                if (field == null) throw new MissingFieldException(target.GetType().Name, p.Name);
                object value = p.GetValue(values);
                Type ft = field.FieldType;
                if (value != null && !ft.IsInstanceOfType(value))
                {
                    if (ft.IsArray && value is IEnumerable items)
                    {
                        var list = new ArrayList();
                        foreach (object item in items) list.Add(item);
                        value = list.ToArray(ft.GetElementType());
                    }
                    else if (value is IEnumerable seq && typeof(IList).IsAssignableFrom(ft))
                    {
                        var list = (IList)Activator.CreateInstance(ft);
                        foreach (object item in seq) list.Add(item);
                        value = list;
                    }
                    else
                    {
                        value = Convert.ChangeType(value, ft);
                    }
                }
                field.SetValue(target, value);
            }
            return target;
        }
    }
}
