// A stand-in for the Unity engine: only the members that the scripts and the example call. It runs frames,
// coroutines, Destroy, Instantiate and audio timing for real; it draws nothing, plays no sound and has no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object counts as false.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static void Destroy(Object obj) => Engine.pending.Add((GameObject)obj);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            Transform copy = Copy((original as GameObject).transform, parent);
            copy.position = position;
            return (T)(Object)copy.gameObject;
        }

        static Transform Copy(Transform original, Transform parent) {
            Transform copy = new GameObject(original.gameObject.name).transform;
            copy.SetParent(parent, false);
            copy.localPosition = original.localPosition;
            copy.localScale = original.localScale;
            foreach (Transform child in original)
                Copy(child, copy);
            return copy;
        }
    }

    public class GameObject : Object {
        readonly List<Component> components = new();
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = null) {
            this.name = name;
            transform = Add(new Transform());
            Engine.roots.Add(transform);
        }

        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() => Add(new T());
        internal IEnumerable<MonoBehaviour> behaviours => components.OfType<MonoBehaviour>();

        T Add<T>(T component) where T : Component {
            component.gameObject = this;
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

        public Vector3 position {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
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
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new() { routine = routine, owner = this };
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Coroutine {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        Coroutine waitFor;
        float wakeTime;

        internal bool ready => waitFor?.done ?? Time.time >= wakeTime - 1e-4f;

        internal void Step() {
            if (!routine.MoveNext()) {
                done = true;
                return;
            }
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
        public float length => (float)data.Length / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, data = new float[lengthSamples], frequency = frequency };

        public void SetData(float[] data, int offsetSamples) => data.CopyTo(this.data, offsetSamples);
    }

    public class AudioSource : Component {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        bool playing;
        float startTime;
        float playedTime => Time.time - startTime;

        public bool isPlaying => playing && clip != null && playedTime < clip.length;

        public void Play() => (playing, startTime) = (true, Time.time);

        public void Stop() => playing = false;

        public void GetOutputData(float[] samples, int channel) {
            for (int i = 0, at = isPlaying ? (int)(playedTime * clip.frequency) : 0; i < samples.Length; i++)
                samples[i] = isPlaying && at + i < clip.data.Length ? clip.data[at + i] : 0;
        }
    }

    public class Light : Component { public float intensity; }

    public class Animation : Component {
        public bool isPlaying { get; private set; }
        public void Play(string animation = null) => isPlaying = true;
        public void Stop(string animation) => isPlaying = false;
    }

    public class MeshCollider : Component { public bool convex; }

    public class Rigidbody : Component {
        public RigidbodyConstraints constraints;
        public float mass = 1;
    }

    public enum RigidbodyConstraints { FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32 }

    // The player's part: the scene's root objects and its frames.
    public static class Engine {
        internal static readonly List<Transform> roots = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<GameObject> pending = new();

        public static void Clear() {
            roots.Clear();
            coroutines.Clear();
            pending.Clear();
            Time.frames = 0;
        }

        // Runs seconds of frames; Run(0) only carries out the pending Destroy calls.
        public static void Run(float seconds) {
            Flush();
            for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--) {
                Time.frames++;
                List<MonoBehaviour> live = new();
                roots.ForEach(root => Collect(root, live));
                foreach (MonoBehaviour behaviour in live.Where(b => !b.started)) {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                live.ForEach(behaviour => behaviour.Call("FixedUpdate"));
                foreach (Coroutine coroutine in coroutines.ToList())
                    if (!coroutine.done && !coroutine.owner.gameObject.destroyed && coroutine.ready)
                        coroutine.Step();
                coroutines.RemoveAll(coroutine => coroutine.done || coroutine.owner.gameObject.destroyed);
                Flush();
            }
        }

        static void Collect(Transform transform, List<MonoBehaviour> live) {
            if (!transform.gameObject.activeSelf)
                return;
            live.AddRange(transform.gameObject.behaviours);
            transform.children.ForEach(child => Collect(child, live));
        }

        static void Flush() {
            foreach (GameObject gameObject in pending) {
                gameObject.transform.siblings.Remove(gameObject.transform);
                MarkDestroyed(gameObject.transform);
            }
            pending.Clear();
        }

        static void MarkDestroyed(Transform transform) {
            transform.gameObject.destroyed = true;
            transform.children.ForEach(MarkDestroyed);
        }
    }
}

namespace UnityEngine.UI {
    public class Slider : MonoBehaviour { public float value; }
}
