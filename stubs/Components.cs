// Stand-in for the Unity engine's input, rendering and animation components and Inspector
// attributes: only the members that the game's scripts, the example host and the tests call.
// Nothing is drawn; each component keeps the state that a screen would show.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Reads the values that the host holds for the frame (Engine.Hold).
    /// </summary>
    public static class Input
    {
        internal static Dictionary<string, float> _held = new Dictionary<string, float>();
        internal static Dictionary<string, float> _before = new Dictionary<string, float>();

        public static float GetAxisRaw(string axisName) => _held.TryGetValue(axisName, out var value) ? value : 0;

        /// <summary>
        /// True on the frame the value goes from 0 to non-zero.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => GetAxisRaw(buttonName) != 0 && !(_before.TryGetValue(buttonName, out var before) && before != 0);
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        /// <summary>
        /// Bools by name; a trigger stays true once set.
        /// </summary>
        public Dictionary<string, bool> Parameters { get; } = new Dictionary<string, bool>();

        public static int StringToHash(string name)
        {
            int hash = name.GetHashCode();
            _names[hash] = name;
            return hash;
        }

        public void SetBool(string name, bool value) => Parameters[name] = value;

        public void SetBool(int id, bool value) => Parameters[_names[id]] = value;

        public void SetTrigger(int id) => Parameters[_names[id]] = true;
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        private void Awake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }
    }

    public class LineRenderer : Component
    {
        public float widthMultiplier = 1;

        [SerializeField] private Vector3[] _positions = new Vector3[0];

        public int GetPositions(Vector3[] positions)
        {
            int count = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, count);
            return count;
        }

        public void SetPositions(Vector3[] positions) => _positions = (Vector3[])positions.Clone();
    }

    public class Material : Object
    {
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material material;
    }

    /// <summary>
    /// Editor drawing; nothing is drawn.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName) => menuItem = itemName;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color color;
    }

    public class Image : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Loads at the end of the frame, from what the host registered in Engine.Scenes.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine._pendingScene = sceneName;
    }
}
