/*
 * Stand-in for the engine's Instantiate: copies a GameObject hierarchy (or an asset), copying the
 * serialized fields and pointing references inside the copied hierarchy at their copies.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        private static readonly Dictionary<Type, FieldInfo[]> copied = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool withParent)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, asset, null);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            var created = new List<Component>();
            GameObject root = CloneTree(source, map, created);
            root.name = source.name + "(Clone)";
            Transform from = source.transform, to = root.transform;
            if (withParent && Object.Alive(parent))
            {
                to.parentT = parent;
                parent.children.Add(to);
            }
            else if (!withParent)
            {
                to.localPosition = from.position;
                to.localRotation = from.rotation;
                to.localScale = from.lossyScale;
            }
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c)
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            foreach (Component c in created)
            {
                if (building)
                {
                    pendingAwake.Add(c);
                }
                else
                {
                    c.pending = false;
                    Sync(c, true);
                }
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> created)
        {
            Transform from = source.transform;
            var copy = new GameObject(source.name, from is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.activeFlag = source.activeFlag;
            copy.tag = source.tag;
            Transform to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component clone = copy.Create(c.GetType());
                clone.pending = true;
                if (c is Behaviour b)
                {
                    ((Behaviour)clone).enabledFlag = b.enabledFlag;
                }
                map[c] = clone;
                created.Add(clone);
            }
            foreach (Transform child in from.children)
            {
                Transform childCopy = CloneTree(child.gameObject, map, created).transform;
                childCopy.parentT = to;
                to.children.Add(childCopy);
            }
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in CopiedFields(from.GetType()))
            {
                object value = field.GetValue(from);
                if (map != null)
                {
                    value = Remap(value, map);
                }
                // The value is stored as is, so a list, a plain serializable object or an array
                // that was not remapped ends up shared by the original and the copy; Unity's
                // Instantiate gives the copy its own instances.
                field.SetValue(to, value);
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            // Only a direct Object reference or an Object[] is redirected to its copy; references
            // held in a List or in a nested serializable class keep pointing at the originals,
            // which Unity would redirect.
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : value;
            if (value is Object[] array)
            {
                Array remapped = null;
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i] is Object item && map.TryGetValue(item, out Object copy))
                    {
                        remapped ??= (Array)array.Clone();
                        remapped.SetValue(copy, i);
                    }
                }
                return remapped ?? value;
            }
            return value;
        }

        // The engine's own types copy all their state; game types copy their serialized fields.
        private static FieldInfo[] CopiedFields(Type type)
        {
            if (copied.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            Assembly self = typeof(Engine).Assembly;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly == self ? !f.IsInitOnly : UnityContract.IsSerialized(f))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            copied[type] = fields;
            return fields;
        }
    }
}
