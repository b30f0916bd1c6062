// Stand-in for UnityEngine's Time, SceneManager, Application, Cursor, Debug, JsonUtility, LayerMask and the
// serialisation attributes, written from their callers.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        private static float _deltaTime;
        private static double _time, _unscaledTime;
        internal static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : _deltaTime;
        public static float time => (float)_time;
        public static float unscaledTime => (float)_unscaledTime;
        /// <summary>
        /// Summed from the unscaled steps passed to Advance, so it always equals unscaledTime
        /// instead of reading a real clock as Unity does.
        /// </summary>
        public static float realtimeSinceStartup => (float)_unscaledTime;
        public static int frameCount { get; private set; }

        /// <summary>
        /// The step is not capped here; Unity limits deltaTime by maximumDeltaTime.
        /// </summary>
        internal static void Advance(float unscaled)
        {
            unscaledDeltaTime = unscaled;
            _deltaTime = unscaled * timeScale;
            _time += _deltaTime;
            _unscaledTime += unscaled;
            frameCount++;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Settable and set to the working directory in this stub; Unity's is read-only and chosen
        /// per platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory();

        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
        public static void LogException(Exception exception) => Console.WriteLine($"Exception: {exception}");

        // Lines drawn in the editor's scene view: there is no view to draw them in.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// These options also write public properties and skip private [SerializeField] fields,
        /// while Unity's JsonUtility writes fields only, including those private ones.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new() { IncludeFields = true };
        private static readonly JsonSerializerOptions Pretty = new() { IncludeFields = true, WriteIndented = true };

        public static string ToJson(object obj, bool prettyPrint = false) =>
            JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var read = JsonSerializer.Deserialize(json, objectToOverwrite.GetType(), Options);
            using var doc = JsonDocument.Parse(json);
            foreach (var field in objectToOverwrite.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (doc.RootElement.TryGetProperty(field.Name, out _)) field.SetValue(objectToOverwrite, field.GetValue(read));
            }
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only Unity's built-in layer names are known, so NameToLayer gives -1 for a project's own
        /// layers and GetMask leaves them out.
        /// </summary>
        private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() =>
            EngineLoop.objects.Where(go => go && go.transform.parent == null && !go.dontDestroyOnLoad).ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new() { name = EngineLoop.activeScene };

        public static void LoadScene(string sceneName)
        {
            if (EngineLoop.SceneBuilders.ContainsKey(sceneName))
                EngineLoop.pendingScene = sceneName;
            else
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
        }
    }
}
