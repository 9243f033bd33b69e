using System;
using System.IO;
using System.Reflection;
using System.Threading;
using LanneBex.Common;
using LanneBex.Manager;
using UnityEngine;

namespace Lorvovan.Tests
{
    /// <summary>
    /// What the tests build scenes with: child objects, prefabs with their inspector references
    /// filled, the bundle files the screens load.
    /// </summary>
    internal static class TestScene
    {
        // Frames until done (at most 3000), sleeping in each so that the stand-in servers' threads
        // get their turn. The waits on a game server round trip sleep 2 ms: NetworkManager's 50 s
        // timeout runs on frame time, so that keeps more real time before it.
        internal static bool RunUntil(Func<bool> done, int sleepMs = 1)
        {
            return EngineHost.RunUntil(() =>
            {
                Thread.Sleep(sleepMs);
                return done();
            }, 3000);
        }

        // A scene's common part: the load manager with its inspector values (bg null: none set), and
        // the UI root with its camera and the fade screen, whose loading view is a child.
        internal static FadeScreen Scene(string scene, string bg, int maxInitScript, out GameObject uiRoot)
        {
            uiRoot = new GameObject("UI Root");
            Child(uiRoot, "Camera").AddComponent<UICamera>();
            return Scene(scene, bg, maxInitScript, uiRoot);
        }

        // The same on a UI root that is already there.
        internal static FadeScreen Scene(string scene, string bg, int maxInitScript, GameObject uiRoot)
        {
            LoadSceneManager loadManager = new GameObject("Load Manager").AddComponent<LoadSceneManager>();
            if (bg != null)
                loadManager.m_sBG = new[] { bg };
            loadManager.m_sScene = new[] { scene };
            loadManager.m_MaxInitScript = maxInitScript;
            GameObject fadeObject = Child(uiRoot, "FadeScreen");
            fadeObject.AddComponent<Animation>();
            FadeScreen fade = fadeObject.AddComponent<FadeScreen>();
            fade.m_LoadingScene = Child(fadeObject, "Loading");
            return fade;
        }

        internal static GameObject Child(GameObject parent, string name, bool active = true)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            child.SetActive(active);
            return child;
        }

        // A prefab's inspector references: one child per GameObject or component field left empty.
        internal static T Prefab<T>(string name) where T : MonoBehaviour
        {
            T script = new GameObject(name).AddComponent<T>();
            Fill(script);
            return script;
        }

        internal static void Fill(MonoBehaviour script)
        {
            foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(script) != null)
                    continue;
                if (f.FieldType == typeof(GameObject))
                    f.SetValue(script, Child(script.gameObject, f.Name));
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                    f.SetValue(script, Child(script.gameObject, f.Name).AddComponent(f.FieldType));
            }
        }

        // The quick menu and status bar prefabs that the screens load from their bundles.
        internal static void MenuBundles(string folder)
        {
            Lorvovan.Menu.QuickMenu quickMenu = Prefab<Lorvovan.Menu.QuickMenu>("QuickMenu");
            quickMenu.gameObject.AddComponent<Animation>();
            Bundle(folder, quickMenu.gameObject);
            Lorvovan.Menu.StatusBar statusBar = Prefab<Lorvovan.Menu.StatusBar>("StatusBar");
            statusBar.buttonBack.AddComponent<UISprite>();
            statusBar.batteryPoint.AddComponent<Animation>();
            Bundle(folder, statusBar.gameObject);
        }

        // A bundle file whose main asset is the prefab.
        internal static void Bundle(string folder, GameObject prefab)
        {
            string path = Path.Combine(folder, prefab.name + ".unity3d");
            File.WriteAllBytes(path, new byte[0]);
            EngineHost.RegisterPrefab(path, prefab);
        }

        // The tables in a bundle folder: a copy of StreamingAssets/Data.
        internal static void DataBundles(string folder)
        {
            Directory.CreateDirectory(Path.Combine(folder, "Data"));
            foreach (string file in Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "Data")))
                File.Copy(file, Path.Combine(folder, "Data", Path.GetFileName(file)), true);
        }
    }
}
