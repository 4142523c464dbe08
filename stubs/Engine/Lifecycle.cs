/*
 * Stand-in for the engine's object bookkeeping: the live objects, Awake/OnEnable/OnDisable/
 * OnDestroy as objects are created, activated, enabled and destroyed, execution order, lookups by
 * type and end-of-frame destruction.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        private sealed class Hooks
        {
            public MethodInfo awake, onEnable, start, update, lateUpdate, onDisable, onDestroy;
            public int order;
        }

        private static readonly Dictionary<Type, Hooks> hooks = new Dictionary<Type, Hooks>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<GameObject> prefabs = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static bool behavioursDirty;
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly List<Component> pendingAwake = new List<Component>();
        private static bool building;

        private static Hooks HooksOf(Type type)
        {
            if (!hooks.TryGetValue(type, out Hooks h))
            {
                h = new Hooks
                {
                    awake = Method(type, "Awake"),
                    onEnable = Method(type, "OnEnable"),
                    start = Method(type, "Start"),
                    update = Method(type, "Update"),
                    lateUpdate = Method(type, "LateUpdate"),
                    onDisable = Method(type, "OnDisable"),
                    onDestroy = Method(type, "OnDestroy"),
                    order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0
                };
                hooks[type] = h;
            }
            return h;
        }

        private static MethodInfo Method(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo m = type.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        private static int OrderOf(Component c) => c is MonoBehaviour ? HooksOf(c.GetType()).order : 0;

        private static int CompareOrder(Component a, Component b)
        {
            int byOrder = OrderOf(a).CompareTo(OrderOf(b));
            // Equal execution orders fall back to creation id, so the call order is always
            // repeatable. Unity promises no order between scripts with the same execution order.
            return byOrder != 0 ? byOrder : a.id.CompareTo(b.id);
        }

        // Runs one lifecycle method; an exception is logged and the frame goes on.
        private static object Call(Component c, MethodInfo method)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static void Register(GameObject go) => (go.prefabRoot ? prefabs : objects).Add(go);

        internal static void Attached(Component c)
        {
            if (c is MonoBehaviour m && !c.go.IsPrefab)
            {
                behaviours.Add(m);
                behavioursDirty = true;
            }
        }

        // A component just added: awake now, or after the scene builder when building a scene.
        internal static void Created(Component c)
        {
            if (building)
            {
                c.pending = true;
                pendingAwake.Add(c);
            }
            else
            {
                Sync(c, true);
            }
        }

        // Brings a component's lifecycle in line with its enabled flag and its object's activity.
        internal static void Sync(Component c, bool mayAwake)
        {
            if (!Object.Alive(c) || c.pending || c.go.IsPrefab) return;
            GameObject go = c.go;
            if (!c.awoken)
            {
                if (!mayAwake || !go.activeInHierarchy) return;
                c.awoken = true;
                if (c is MonoBehaviour)
                {
                    Call(c, HooksOf(c.GetType()).awake);
                }
            }
            if (c is Behaviour b)
            {
                bool want = b.enabledFlag && go.activeInHierarchy && Object.Alive(b);
                if (want != b.live)
                {
                    b.live = want;
                    b.OnLive(want);
                    if (b is MonoBehaviour)
                    {
                        Hooks h = HooksOf(b.GetType());
                        Call(b, want ? h.onEnable : h.onDisable);
                    }
                }
            }
            if (c is MonoBehaviour mb && !go.activeInHierarchy)
            {
                StopRoutines(mb);
            }
        }

        // After an object's activity changed: every component below it catches up.
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Sync(c, true);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        private static MonoBehaviour[] SortedBehaviours()
        {
            if (behavioursDirty)
            {
                behaviours.RemoveAll(m => !Object.Alive(m));
                behaviours.Sort(CompareOrder);
                behavioursDirty = false;
            }
            return behaviours.ToArray();
        }

        internal static IEnumerable<T> Find<T>() where T : Object
        {
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (!Object.Alive(go) || !go.activeInHierarchy || go.IsPrefab) continue;
                if (go is T asT)
                {
                    yield return asT;
                }
                for (int j = 0; j < go.components.Count; j++)
                {
                    if (go.components[j] is T found && Object.Alive(found))
                    {
                        yield return found;
                    }
                }
            }
        }

        internal static void Doom(Object o)
        {
            if (Object.Alive(o) && !doomed.Contains(o))
            {
                doomed.Add(o);
            }
        }

        private static void DestroyDoomed()
        {
            while (doomed.Count > 0)
            {
                Object[] batch = doomed.ToArray();
                doomed.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            objects.RemoveAll(go => !Object.Alive(go));
        }

        // OnDisable for all, then OnDestroy for all, then the objects count as null.
        internal static void DestroyNow(Object o)
        {
            // Destroying a Transform is silently ignored here, while Unity logs an error telling
            // the caller to destroy the GameObject instead.
            if (!Object.Alive(o) || o is Transform) return;   // a Transform goes only with its GameObject
            var parts = new List<Component>();
            if (o is GameObject go)
            {
                Gather(go, parts);
            }
            else if (o is Component c)
            {
                parts.Add(c);
            }
            else
            {
                o.destroyed = true;
                return;
            }
            foreach (Component c in parts)
            {
                if (c is Behaviour b && b.live)
                {
                    b.live = false;
                    b.OnLive(false);
                    if (b is MonoBehaviour)
                    {
                        Call(b, HooksOf(b.GetType()).onDisable);
                    }
                }
            }
            foreach (Component c in parts)
            {
                if (c is MonoBehaviour m)
                {
                    StopRoutines(m);
                    if (m.awoken)
                    {
                        Call(m, HooksOf(m.GetType()).onDestroy);
                    }
                }
            }
            if (o is GameObject root)
            {
                MarkDestroyed(root);
                root.transform.parentT?.children.Remove(root.transform);
            }
            else
            {
                var part = (Component)o;
                part.destroyed = true;
                part.go.components.Remove(part);
            }
            behavioursDirty = true;
        }

        private static void Gather(GameObject go, List<Component> into)
        {
            into.AddRange(go.components);
            foreach (Transform child in go.transform.children)
            {
                Gather(child.gameObject, into);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }
    }
}
