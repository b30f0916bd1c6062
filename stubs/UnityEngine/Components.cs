// Stand-in for UnityEngine's Camera, audio, Animator, renderers, materials and sprites, written from their
// callers. There is no renderer or sound device: a camera gives rays, an AudioSource logs what it plays and
// is busy for the clip's length, an Animator keeps its parameters, renderers keep their materials.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// This is a fixed setting here, while Unity's camera derives its aspect from the screen
        /// size until a script sets it.
        /// </summary>
        public float aspect { get; set; } = 16f / 9f;

        /// <summary>
        /// The ray starts at the camera's position, whereas Unity's starts on the near clip plane;
        /// the direction follows the field of view and aspect as a perspective camera's would.
        /// </summary>
        public Ray ViewportPointToRay(Vector3 pos)
        {
            var tan = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((pos.x * 2f - 1f) * tan * aspect, (pos.y * 2f - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        private float _endTime;
        private bool _playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        public bool isPlaying => _playing && clip && (loop || Time.unscaledTime < _endTime);

        public void Play()
        {
            if (!clip) return;
            _playing = true;
            _endTime = Time.unscaledTime + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
            Debug.Log($"[Audio] {name} plays {clip.name}{(loop ? " (loop)" : "")}{(spatialBlend > 0f ? $" at {transform.position}" : "")}");
        }

        public void Stop() => _playing = false;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> _floats = new();
        private readonly HashSet<string> _triggers = new();

        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out var value) ? value : 0f;
        /// <summary>
        /// Triggers stay set for good and GetBool reads them; in Unity a trigger clears when a
        /// transition consumes it and GetBool reads only bool parameters.
        /// </summary>
        public void SetTrigger(string name) => _triggers.Add(name);
        public bool GetBool(string name) => _triggers.Contains(name);
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always returns a new shader with the given name and never null, whereas Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new() { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[0];

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer { }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];

        public int GetCornersNonAlloc(Vector3[] results)
        {
            var count = Mathf.Min(results.Length, corners.Length);
            System.Array.Copy(corners, results, count);
            return count;
        }
    }

    // The navigation mesh is the ground plane y = 0: positions project onto it and paths are straight.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z) };
            return Mathf.Abs(sourcePosition.y) <= maxDistance;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { new Vector3(sourcePosition.x, 0f, sourcePosition.z), new Vector3(targetPosition.x, 0f, targetPosition.z) };
            return true;
        }
    }
}
