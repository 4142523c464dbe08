/*
 * Stand-in for the engine's player loop, driven by the start program and the tests: Reset, Boot
 * (runtime initialisation hooks and the first scene), Step (one frame in the engine's order) and
 * Run (frames for a span of unscaled time).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Cinemachine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static float FrameSeconds = 1f / 60f;
        public static bool QuitRequested;
        public static List<string> Errors { get; } = new List<string>();

        internal static string pendingScene;
        private static bool afterSceneLoadRan;

        public static void Reset()
        {
            pendingScene = null;
            building = false;
            pendingAwake.Clear();
            for (int pass = 0; pass < 3 && objects.Exists(Object.Alive); pass++)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (Object.Alive(go) && go.transform.parentT == null)
                    {
                        DestroyNow(go);
                    }
                }
                objects.RemoveAll(go => !Object.Alive(go));
            }
            // Prefabs are assets: they stay loaded for whoever still holds them.
            foreach (GameObject go in objects)
            {
                MarkDestroyed(go);
            }
            objects.Clear();
            prefabs.Clear();
            behaviours.Clear();
            routines.Clear();
            doomed.Clear();
            Resources.cache.Clear();
            SceneManager.LoadedScene = null;
            Time.Reset();
            Random.InitState(Random.DefaultSeed);
            Keyboard.current.Clear();
            Mouse.current.Clear();
            Cursor.Reset();
            ScreenCapture.pending.Clear();
            RenderTexture.active = null;
            Camera.all.Clear();
            AudioSource.all.Clear();
            CinemachineCamera.Reset();
            Errors.Clear();
            QuitRequested = false;
            afterSceneLoadRan = false;
        }

        public static void Boot(string firstScene)
        {
            // Only three load types run here, so a hook marked BeforeSplashScreen or
            // BeforeSceneLoad never runs, whereas Unity also runs those before the first scene
            // loads.
            RunHooks(RuntimeInitializeLoadType.SubsystemRegistration);
            RunHooks(RuntimeInitializeLoadType.AfterAssembliesLoaded);
            LoadScene(firstScene, false);
            if (!afterSceneLoadRan)
            {
                afterSceneLoadRan = true;
                RunHooks(RuntimeInitializeLoadType.AfterSceneLoad);
            }
        }

        /// <summary>
        /// One frame has no fixed-timestep pass: unlike Unity's player loop, nothing calls
        /// FixedUpdate or steps physics between advancing time and Start/Update.
        /// </summary>
        public static void Step()
        {
            // Time always moves by a fixed step (1/60 s by default) instead of the real elapsed
            // time that Unity measures. A capture framerate of 30 gives 1/30 s, as in Unity.
            Time.Advance(Time.captureFramerate > 0 ? 1f / Time.captureFramerate : FrameSeconds);
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene, true);
            }
            MonoBehaviour[] list = SortedBehaviours();
            foreach (MonoBehaviour m in list)
            {
                if (m.live && !m.started && Object.Alive(m))
                {
                    m.started = true;
                    if (Call(m, HooksOf(m.GetType()).start) is IEnumerator routine)
                    {
                        StartRoutine(m, routine);
                    }
                }
            }
            foreach (MonoBehaviour m in list)
            {
                if (m.live && m.started && Object.Alive(m))
                {
                    Call(m, HooksOf(m.GetType()).update);
                }
            }
            ResumeRoutines(false);
            foreach (MonoBehaviour m in list)
            {
                if (m.live && m.started && Object.Alive(m))
                {
                    Call(m, HooksOf(m.GetType()).lateUpdate);
                }
            }
            ResumeRoutines(true);
            ScreenCapture.WritePending();
            DestroyDoomed();
            AudioSource.AdvanceAll(Time.unscaledDeltaTime);
            Mouse.current.EndFrame();
        }

        public static void Run(float seconds)
        {
            double passed = 0.0;
            do
            {
                Step();
                passed += Time.unscaledDeltaTime;
            }
            while (!QuitRequested && passed < seconds - 1e-6);
        }

        // A GameObject outside every scene: no lifecycle calls, never found, kept across loads.
        public static GameObject CreatePrefab(string name) => new GameObject(name, true, null);

        private static void LoadScene(string name, bool unloadCurrent)
        {
            if (!SceneManager.builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            if (unloadCurrent)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (Object.Alive(go) && go.transform.parentT == null && !go.dontDestroy)
                    {
                        DestroyNow(go);
                    }
                }
                objects.RemoveAll(go => !Object.Alive(go));
            }
            SceneManager.LoadedScene = name;
            building = true;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = false;
            }
            Component[] created = pendingAwake.ToArray();
            pendingAwake.Clear();
            Array.Sort(created, CompareOrder);
            foreach (Component c in created)
            {
                c.pending = false;
                Sync(c, true);
            }
        }

        private static readonly Dictionary<Assembly, List<(MethodInfo method, RuntimeInitializeLoadType when)>> hookCache =
            new Dictionary<Assembly, List<(MethodInfo, RuntimeInitializeLoadType)>>();

        private static void RunHooks(RuntimeInitializeLoadType when)
        {
            foreach (Assembly assembly in GameAssemblies())
            {
                foreach ((MethodInfo method, RuntimeInitializeLoadType at) in HooksIn(assembly))
                {
                    if (at != when) continue;
                    try
                    {
                        method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        private static IEnumerable<Assembly> GameAssemblies()
        {
            Assembly self = typeof(Engine).Assembly;
            string selfName = self.GetName().Name;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != self && !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == selfName));
        }

        private static List<(MethodInfo, RuntimeInitializeLoadType)> HooksIn(Assembly assembly)
        {
            if (hookCache.TryGetValue(assembly, out var found)) return found;
            found = new List<(MethodInfo, RuntimeInitializeLoadType)>();
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types)
            {
                if (type.ContainsGenericParameters) continue;
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var mark = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (mark != null && method.GetParameters().Length == 0)
                    {
                        found.Add((method, mark.loadType));
                    }
                }
            }
            hookCache[assembly] = found;
            return found;
        }
    }
}
