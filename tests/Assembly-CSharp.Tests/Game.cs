// Starts a scene through SceneManager with the host's builders, each time with a fresh World.Default,
// saves and persistent data folder, and drives frames and input as the host does.
using System.IO;
using System.Linq;
using System.Reflection;
using Features.Saves;
using Play;
using Scellecs.Morpeh;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Game
    {
        /// <summary>
        /// Registers the host's scene builders, plus an "Empty" scene with nothing in it that Start
        /// loads to tear down the previous scene.
        /// </summary>
        static Game()
        {
            Scenes.Register();
            EngineLoop.SceneBuilders["Empty"] = () => { };
        }

        /// <summary>
        /// Console output is redirected here; Start replaces it for each scene.
        /// </summary>
        private static StringWriter _log = new();
        /// <summary>
        /// Temporary data folder from the previous Start, which the next Start deletes.
        /// </summary>
        private static string _data;

        public static string DataPath => Application.persistentDataPath;

        // What the game printed since the scene started.
        public static string Log => _log.ToString();

        public static void Start(string scene, int seed = 1, string saveJson = null)
        {
            SceneManager.LoadScene("Empty");
            // One frame is needed for the Empty load to take effect before the globals are reset.
            EngineLoop.Frame();
            // Nulls the private static default World and the saves system field through
            // reflection, so nothing carries over from the previous scene.
            typeof(World).GetField("_default", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Saves).GetField("_saveSystem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            UnityEngine.InputSystem.InputSystem.ResetDevices();
            EngineLoop.QuitRequested = false;
            Time.timeScale = 1f;
            if (_data != null) Directory.Delete(_data, true);
            Application.persistentDataPath = _data = Directory.CreateTempSubdirectory().FullName;
            // Written before the scene loads, so the scene can read a given save from the start.
            if (saveJson != null) File.WriteAllText(Path.Combine(DataPath, "saves.json"), saveJson);
            UnityEngine.Random.InitState(seed);
            // A fresh writer each time, so Log holds only this scene's output.
            System.Console.SetOut(_log = new StringWriter());
            SceneManager.LoadScene(scene);
            EngineLoop.Frame();
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++) EngineLoop.Frame();
        }

        public static void Hold(string button) => Program.Button(button).SetPressed(true);

        public static void Release(string button) => Program.Button(button).SetPressed(false);

        /// <summary>
        /// The button stays pressed for exactly one frame.
        /// </summary>
        public static void Click(string button)
        {
            Hold(button);
            Frames(1);
            Release(button);
        }

        // Moves the mouse during the next frame and runs it.
        public static void Mouse(float dx, float dy)
        {
            UnityEngine.InputSystem.Mouse.current.MoveBy(new Vector2(dx, dy));
            Frames(1);
        }

        public static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// GetComponentsInChildren without an argument skips inactive objects, so hidden components
        /// are not returned.
        /// </summary>
        public static T[] All<T>() => SceneManager.GetActiveScene().GetRootGameObjects()
            .SelectMany(go => go.GetComponentsInChildren<T>()).ToArray();

        /// <summary>
        /// First throws if no object has the name, and picks the earliest in root order when names
        /// repeat.
        /// </summary>
        public static GameObject Find(string name) => All<Transform>().First(t => t.name == name).gameObject;

        public static Entity[] With<T>() where T : struct, IComponent => World.Default.Filter.With<T>().Build().ToArray();

        /// <summary>
        /// Returns a reference into the stash, so callers can also write to the component.
        /// </summary>
        public static ref T Get<T>(Entity entity) where T : struct, IComponent => ref World.Default.GetStash<T>().Get(entity);
    }
}
