// Stand-in for the Unity engine's player loop, scene loading and editor context menu: the part of
// the engine that the scripts rely on and that the host program (example/) drives. It is not Unity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using FMODUnity;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Seconds of game time per frame; Time.deltaTime.
        /// </summary>
        public static float FrameLength = 0.02f;

        /// <summary>
        /// Paces frames to real time, so that the scripts' Task.Delay waits line up with game time.
        /// </summary>
        public static bool RealTime;

        /// <summary>
        /// What the host builds for each scene name that SceneManager.LoadScene takes.
        /// </summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>
        /// Told the name of each scene once it is built.
        /// </summary>
        public static Action<string> SceneLoaded;

        /// <summary>
        /// The objects at the top of the scene, in the order they came.
        /// </summary>
        public static readonly List<GameObject> Roots = new List<GameObject>();

        internal static string _pendingScene;

        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<GameObject> _toDestroy = new List<GameObject>();
        private static readonly List<(MonoBehaviour target, string method, double due)> _invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static TimeSpan _nextFrame;
        private static long _frames;
        private static bool _building;
        private static GameThread _gameThread = new GameThread();

        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            Roots.Remove(prefab);
            return prefab;
        }

        /// <summary>
        /// The input values held during the next frame; a name missing here reads 0.
        /// </summary>
        public static void Hold(Dictionary<string, float> held) => Input._held = new Dictionary<string, float>(held);

        /// <summary>
        /// One frame: trigger physics, Start, Update, LateUpdate, due Invokes, posted async
        /// continuations, then end-of-frame destroys and a pending scene load.
        /// </summary>
        public static void Frame()
        {
            if (RealTime)
            {
                var wait = _nextFrame - _clock.Elapsed;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
                _nextFrame = (_clock.Elapsed > _nextFrame ? _clock.Elapsed : _nextFrame) + TimeSpan.FromSeconds(FrameLength);
            }
            OnGameThread(() =>
            {
                LoadPendingScene();
                Physics.Step();
                foreach (var component in ActiveComponents().Where(c => !c._started))
                {
                    if (component.gameObject.activeInHierarchy)
                    {
                        component._started = true;
                        Send(component, "Start");
                    }
                }
                foreach (var message in new[] { "Update", "LateUpdate" })
                {
                    foreach (var component in ActiveComponents().Where(c => c._started))
                    {
                        if (component.gameObject.activeInHierarchy)
                        {
                            Send(component, message);
                        }
                    }
                }
                double now = _frames * (double)FrameLength + 1e-4;
                foreach (var invoke in _invokes.Where(i => i.due <= now).ToList())
                {
                    _invokes.Remove(invoke);
                    if (!invoke.target.Destroyed)
                    {
                        Send(invoke.target, invoke.method);
                    }
                }
                _gameThread.RunPosted();
                while (_toDestroy.Count > 0)
                {
                    var target = _toDestroy[0];
                    _toDestroy.RemoveAt(0);
                    DestroyNow(target);
                }
                LoadPendingScene();
            });
            Input._before = Input._held;
            _frames++;
        }

        /// <summary>
        /// Runs the [ContextMenu(label)] method of each active component that has it, as the
        /// editor's menu does, and returns how many ran.
        /// </summary>
        public static int RunContextMenu(string label)
        {
            var methods = ActiveComponents()
                .SelectMany(c => Hierarchy(c.GetType())
                    .SelectMany(t => t.GetMethods(AnyInstance))
                    .Where(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == label)
                    .Select(m => (c, m)))
                .ToList();
            OnGameThread(() => methods.ForEach(run => run.m.Invoke(run.c, BindingFlags.DoNotWrapExceptions, null, null, null)));
            return methods.Count;
        }

        /// <summary>
        /// Destroys every object, kept ones too, and forgets all that is pending, so that a new
        /// world starts clean.
        /// </summary>
        public static void Reset()
        {
            OnGameThread(() =>
            {
                while (Roots.Count > 0)
                {
                    DestroyNow(Roots[Roots.Count - 1]);
                }
            });
            _toDestroy.Clear();
            _invokes.Clear();
            _pendingScene = null;
            _frames = 0;
            _gameThread = new GameThread();
            Input._held = Input._before = new Dictionary<string, float>();
            Physics._touching.Clear();
            RuntimeManager.Log.Clear();
            Random._generator = new System.Random(1);
        }

        internal static IEnumerable<Component> ActiveComponents()
        {
            var found = new List<Component>();
            foreach (var root in Roots.ToList())
            {
                Collect(root, found);
            }
            return found;
        }

        internal static void Invoke(MonoBehaviour target, string method, float time)
        {
            _invokes.Add((target, method, _frames * (double)FrameLength + time));
        }

        internal static void Destroy(GameObject target)
        {
            if (!_toDestroy.Contains(target))
            {
                _toDestroy.Add(target);
            }
        }

        /// <summary>
        /// Awake, then OnEnable, for each component that becomes active in the scene; while the
        /// host builds a scene they wait until it is built.
        /// </summary>
        internal static void Wake(GameObject target)
        {
            var root = target.transform;
            while (root.parent is not null)
            {
                root = root.parent;
            }
            if (_building || !target.activeInHierarchy || !Roots.Contains(root.gameObject))
            {
                return;
            }
            foreach (var component in target._components.ToList())
            {
                if (!component._awoken)
                {
                    component._awoken = true;
                    Send(component, "Awake");
                }
                if (!component._enabledCalled)
                {
                    component._enabledCalled = true;
                    Send(component, "OnEnable");
                }
            }
            foreach (Transform child in target.transform)
            {
                Wake(child.gameObject);
            }
        }

        internal static void Sleep(GameObject target)
        {
            foreach (var component in Tree(target).SelectMany(g => g._components))
            {
                if (component._enabledCalled)
                {
                    component._enabledCalled = false;
                    Send(component, "OnDisable");
                }
            }
        }

        internal static void Send(Component target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                // Found by name, private ones and those of base classes too.
                method = Hierarchy(target.GetType()).Select(t => t.GetMethod(message, AnyInstance)).FirstOrDefault(m => m != null);
                _messages[key] = method;
            }
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private static void Collect(GameObject target, List<Component> found)
        {
            if (target.activeInHierarchy)
            {
                found.AddRange(target._components);
                foreach (Transform child in target.transform)
                {
                    Collect(child.gameObject, found);
                }
            }
        }

        private static IEnumerable<GameObject> Tree(GameObject target)
        {
            return new[] { target }.Concat(target.transform.Cast<Transform>().SelectMany(child => Tree(child.gameObject)));
        }

        private static IEnumerable<Type> Hierarchy(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                yield return type;
            }
        }

        /// <summary>
        /// OnDisable, then OnDestroy for what has woken, for the object and its children.
        /// </summary>
        private static void DestroyNow(GameObject target)
        {
            if (target._destroyed)
            {
                return;
            }
            Sleep(target);
            var tree = Tree(target).ToList();
            foreach (var component in tree.SelectMany(g => g._components).Where(c => c._awoken))
            {
                Send(component, "OnDestroy");
            }
            tree.ForEach(g => g._destroyed = true);
            target.transform.SetParent(null);
            Roots.Remove(target);
        }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, then builds the named scene.
        /// </summary>
        private static void LoadPendingScene()
        {
            if (_pendingScene == null)
            {
                return;
            }
            string name = _pendingScene;
            _pendingScene = null;
            foreach (var root in Roots.Where(r => !r._kept).ToList())
            {
                DestroyNow(root);
            }
            _building = true;
            try
            {
                Scenes[name]();
            }
            finally
            {
                _building = false;
            }
            foreach (var root in Roots.ToList())
            {
                Wake(root);
            }
            SceneLoaded?.Invoke(name);
        }

        /// <summary>
        /// Runs the action with the game thread's SynchronizationContext, so that the scripts'
        /// awaits continue in a later frame on this thread.
        /// </summary>
        private static void OnGameThread(Action action)
        {
            var outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_gameThread);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(outer);
            }
        }

        /// <summary>
        /// Posts wait for the frame; an exception thrown by one surfaces to the host.
        /// </summary>
        private sealed class GameThread : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));

            public void RunPosted()
            {
                for (int count = _posted.Count; count > 0 && _posted.TryDequeue(out var post); count--)
                {
                    post.callback(post.state);
                }
            }
        }
    }
}
