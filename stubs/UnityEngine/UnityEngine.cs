// A stand-in for the Unity engine: only the members that the scripts and example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;

        // As in Unity, a destroyed object counts as false.
        public static implicit operator bool(Object o) => o is GameObject gameObject ? gameObject.inScene : o is not null;

        /// <summary>
        /// Only game objects can be destroyed here, as the cast throws otherwise, while Unity also
        /// destroys components.
        /// </summary>
        public static void Destroy(Object obj) => Engine.pending.Add((GameObject)obj);

        /// <summary>
        /// Copies only position, scale and child transforms, with no components, name or rotation,
        /// unlike Unity, which clones the whole object.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            Transform from = (original as GameObject).transform, copy = new GameObject().transform;
            copy.SetParent(parent, false);
            copy.position = position;
            copy.localScale = from.localScale;
            foreach (Transform child in from)
                Instantiate(child.gameObject, copy.position + child.localPosition, rotation, copy);
            return (T)(Object)copy.gameObject;
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        internal bool inScene => transform.siblings.Contains(transform) && (transform.parent?.gameObject.inScene ?? true);

        public GameObject() {
            transform = AddComponent<Transform>();
            Engine.roots.Add(transform);
        }

        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable {
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;
        public Transform parent { get; private set; }
        internal List<Transform> siblings => parent == null ? Engine.roots : parent.children;

        /// <summary>
        /// World position here adds the parents' local positions only, ignoring their rotation and
        /// scale, unlike Unity.
        /// </summary>
        public Vector3 position {
            get => localPosition + (parent?.position ?? default);
            set => localPosition = value - (parent?.position ?? default);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.GetEnumerator();

        public void SetParent(Transform newParent, bool worldPositionStays) {
            Vector3 world = position;
            siblings.Remove(this);
            parent = newParent;
            siblings.Add(this);
            if (worldPositionStays)
                position = world;
        }
    }

    public class MonoBehaviour : Component {
        public bool enabled = true;
        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new(routine, this);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;

        internal void Call(string method) {
            if (enabled)
                GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class Coroutine(IEnumerator routine, MonoBehaviour owner) {
        internal MonoBehaviour owner = owner;
        internal bool done;
        Coroutine waitFor;
        float wakeTime;

        internal bool ready => waitFor?.done ?? Time.time >= wakeTime - 1e-4f;

        internal void Step() {
            done |= !routine.MoveNext();
            waitFor = routine.Current as Coroutine;
            wakeTime = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
        }
    }

    public class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    }

    public struct Quaternion { }

    public static class Mathf { public static float Sqrt(float f) => (float)Math.Sqrt(f); }

    public static class Time {
        internal static int frames;
        /// <summary>
        /// Fixed at 0.02 s, so time is frames times 0.02; in Unity both vary with real frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => frames * deltaTime;
        public static float timeScale = 1;
    }

    public static class Application {
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public class AudioClip : Object {
        internal float[] data;
        internal int frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, data = new float[lengthSamples], frequency = frequency };

        public void SetData(float[] data, int offsetSamples) => data.CopyTo(this.data, offsetSamples);
    }

    public class AudioSource : Component {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        float? startTime;
        int at => (int)((Time.time - startTime ?? 0) * clip.frequency);

        public bool isPlaying => startTime != null && clip != null && at < clip.data.Length;
        public void Play() => startTime = Time.time;
        public void Stop() => startTime = null;

        public void GetOutputData(float[] samples, int channel) {
            for (int i = 0; i < samples.Length; i++)
                samples[i] = isPlaying && at + i < clip.data.Length ? clip.data[at + i] : 0;
        }
    }

    public class Light : Component { public float intensity; }

    public class Animation : Component {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets a flag that stays true until Stop, unlike Unity, where a clip that ends stops
        /// playing.
        /// </summary>
        public void Play(string animation = null) => isPlaying = true;
        public void Stop(string animation) => isPlaying = false;
    }

    public class MeshCollider : Component { public bool convex; }

    public class Rigidbody : Component {
        public RigidbodyConstraints constraints;
        public float mass;
    }

    public enum RigidbodyConstraints { FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32 }

    // The player's part: the scene's root objects and its frames.
    public static class Engine {
        internal static readonly List<Transform> roots = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<GameObject> pending = new();
        static readonly HashSet<MonoBehaviour> started = new();

        public static void Clear() => roots.Clear();

        // Runs seconds of frames of physicsSteps each; Run(0) only does pending Destroys.
        public static void Run(float seconds, int physicsSteps = 1) {
            Flush();
            for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--) {
                Time.frames++;
                // Unlike Unity, which also calls Update each frame and runs FixedUpdate on its own
                // timestep, this loop calls only Start and FixedUpdate.
                List<MonoBehaviour> live = roots.SelectMany(Active).SelectMany(transform => transform.gameObject.components.OfType<MonoBehaviour>()).ToList();
                foreach (MonoBehaviour behaviour in live.Where(started.Add))
                    behaviour.Call("Start");
                for (int step = 0; step < physicsSteps; step++)
                    live.ForEach(behaviour => behaviour.Call("FixedUpdate"));
                coroutines.RemoveAll(coroutine => coroutine.done || !live.Contains(coroutine.owner));
                foreach (Coroutine coroutine in coroutines.ToList())
                    if (!coroutine.done && coroutine.ready)
                        coroutine.Step();
                Flush();
            }
        }

        static IEnumerable<Transform> Active(Transform transform) =>
            transform.gameObject.activeSelf ? transform.children.SelectMany(Active).Prepend(transform) : Enumerable.Empty<Transform>();

        static void Flush() {
            pending.ForEach(gameObject => gameObject.transform.siblings.Remove(gameObject.transform));
            pending.Clear();
        }
    }
}

namespace UnityEngine.UI {
    /// <summary>
    /// value is a plain field with no clamping or change event, unlike Unity's Slider, which clamps
    /// to its range and notifies listeners.
    /// </summary>
    public class Slider : MonoBehaviour { public float value; }
}
