// Stand-in for Unity's UnityEngine.SceneManagement. Not Unity: the build list is registered by example/
// (Engine.AddScene) as names with builder functions; loading runs the builder instead of reading a scene file.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single, Additive
    }

    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }

        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }
    }

    public static class SceneManager
    {
        internal static Scene activeScene;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings => Engine.buildList.Count;

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            if (Engine.buildList.FindIndex(s => s.name == sceneName) < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Engine.pendingScene = sceneName;
        }

        internal static void RaiseSceneLoaded()
        {
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            activeScene = new Scene("", -1);
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < Engine.buildList.Count ? $"Assets/Scenes/{Engine.buildList[buildIndex].name}.unity" : "";
        }
    }
}
