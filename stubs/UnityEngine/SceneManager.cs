// Stand-in for the Unity engine: scenes. A scene's objects come from the builder that the host
// registered for its name or build index (Host.RegisterScene); loads and unloads happen at the
// start of the next frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>A handle to a loaded scene.</summary>
    public struct Scene : IEquatable<Scene>
    {
        internal readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal static readonly Scene DontDestroyOnLoad = new Scene(-1);

        SceneManager.SceneInfo Info
        {
            get
            {
                int handle = m_Handle;
                return SceneManager.s_Loaded.FirstOrDefault(s => s.Handle == handle);
            }
        }
        public string name => m_Handle == -1 ? "DontDestroyOnLoad" : Info?.Name;
        public int buildIndex => Info?.BuildIndex ?? -1;
        public bool isLoaded => Info != null;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public int Handle, BuildIndex;
            public string Name;
        }

        internal static readonly List<SceneInfo> s_Loaded = new List<SceneInfo>();
        internal static readonly Queue<Action> s_Pending = new Queue<Action>();
        internal static Scene s_Active;
        static int s_NextHandle;

        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;


        public static Scene GetSceneByBuildIndex(int buildIndex)
            => new Scene(s_Loaded.FirstOrDefault(s => s.BuildIndex == buildIndex)?.Handle ?? 0);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
            => s_Pending.Enqueue(() => Load(Host.FindScene(sceneName, -1), mode));

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
            => s_Pending.Enqueue(() => Load(Host.FindScene(null, sceneBuildIndex), mode));

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        /// <summary>Destroys the scene's objects at the start of the next frame.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var operation = new AsyncOperation();
            s_Pending.Enqueue(() =>
            {
                Unload(scene);
                operation.m_IsDone = true;
            });
            return operation;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = s_Active;
            s_Active = scene;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        static void Load((string name, int index, Action build) entry, LoadSceneMode mode)
        {
            if (entry.build == null)
            {
                Debug.LogError("Scene couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var loaded in s_Loaded.ToArray())
                    Unload(new Scene(loaded.Handle));
            var info = new SceneInfo { Handle = ++s_NextHandle, Name = entry.name, BuildIndex = entry.index };
            s_Loaded.Add(info);
            var scene = new Scene(info.Handle);
            Host.BuildScene(scene, entry.build);
            if (mode == LoadSceneMode.Single || !s_Active.isLoaded)
                SetActiveScene(scene);
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(Scene scene)
        {
            // Raises no sceneUnloaded event, unlike Unity's SceneManager, which has one that fires
            // after a scene is unloaded.
            Host.DestroyScene(scene);
            s_Loaded.RemoveAll(s => s.Handle == scene.m_Handle);
            if (s_Active == scene && s_Loaded.Count > 0)
                SetActiveScene(new Scene(s_Loaded[0].Handle));
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = default;
        }
    }
}
