// Stand-in for the Unity engine: only the members that src/ and example/ call. Host, at the end, is
// the engine's own part: the scene, the frame and its coroutines. No physics or rendering is done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {
    public record struct Vector3(float x, float y, float z) {
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 right => new(1, 0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator /(Vector3 a, float f) => new(a.x / f, a.y / f, a.z / f);
        internal N.Vector3 n => new(x, y, z);
    }

    public struct Quaternion {
        N.Quaternion q;
        Quaternion(N.Quaternion q) { this.q = q; }
        public static Quaternion identity => new(N.Quaternion.Identity);
        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
        public static Vector3 operator *(Quaternion a, Vector3 v) {
            N.Vector3 r = N.Vector3.Transform(v.n, a.q);
            return new(r.X, r.Y, r.Z);
        }
        // Applied about z, then x, then y.
        public static Quaternion Euler(Vector3 e) => new(N.Quaternion.CreateFromYawPitchRoll(Rad(e.y), Rad(e.x), Rad(e.z)));
        public static Quaternion AngleAxis(float angle, Vector3 axis) => new(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.n), Rad(angle)));
        public static Quaternion Inverse(Quaternion a) => new(N.Quaternion.Inverse(a.q));
        // The angles of Euler, each in [0, 360).
        public Vector3 eulerAngles {
            get {
                float x = q.X, y = q.Y, z = q.Z, w = q.W;
                return new(Deg(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
                    Deg(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
                    Deg(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
            }
        }
        static float Rad(float degrees) => degrees * MathF.PI / 180;
        static float Deg(float radians) => (radians * 180 / MathF.PI + 360) % 360;
    }

    public record struct Color(float r, float g, float b, float a) {
        public static Color red => new(1, 0, 0, 1);
        public static Color white => new(1, 1, 1, 1);
    }

    public record struct Rect(float x, float y, float width, float height);

    public class Object {
        /// <summary>Puts a copy of original, its components and its children, into the scene.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            GameObject copy = original.Copy(null);
            copy.name += "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Host.roots.Add(copy);
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject;
        public bool enabled = true;
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component CopyTo(GameObject owner) {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class GameObject : Object {
        public string name;
        public Transform transform;
        List<Component> components = new();

        /// <summary>A new object at the scene's root.</summary>
        public GameObject(string name) {
            this.name = name;
            transform = new Transform { gameObject = this };
            Host.roots.Add(this);
        }

        public static GameObject Find(string name) => Host.Objects().FirstOrDefault(o => o.name == name);
        /// <summary>
        /// The Transform is kept apart from the components, so GetComponent&lt;Transform&gt;()
        /// gives null in this stub, unlike Unity, which returns the object's Transform.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() {
            // Unity runs Awake and OnEnable inside AddComponent. Here nothing runs until
            // Host.Frame sends OnEnable and Start to objects new to the scene, Awake is never
            // sent, and a behaviour added to an object that has already had its first frame never
            // gets either.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>Calls the named method, public or not, on each of this object's behaviours.</summary>
        public void SendMessage(string methodName, object value = null) {
            // A message with no matching method is skipped silently, whereas Unity's SendMessage
            // logs an error by default when there is no receiver.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>()) {
                MethodInfo method = behaviour.GetType().GetMethod(methodName,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        internal GameObject Copy(Transform parent) {
            GameObject copy = (GameObject)MemberwiseClone();
            copy.transform = (Transform)transform.CopyTo(copy);
            copy.transform.parent = parent;
            copy.transform.children = transform.children.Select(c => c.gameObject.Copy(copy.transform).transform).ToList();
            copy.components = components.Select(c => c.CopyTo(copy)).ToList();
            return copy;
        }
    }

    /// <summary>Position and rotation relative to the parent; scale is always one.</summary>
    public class Transform : Component {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal Transform parent;
        internal List<Transform> children = new();

        public Vector3 position {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
        public Quaternion rotation {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;

        public void SetParent(Transform parent) {
            this.parent = parent;
            parent.children.Add(this);
            // Keeps localPosition, so the world position shifts with the parent, unlike Unity's
            // SetParent, which keeps the world position by default. The old parent's children list
            // is left unchanged.
            Host.roots.Remove(gameObject);
        }
        public Transform Find(string name) => children.Find(c => c.name == name);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }

    public class MonoBehaviour : Component {
        /// <summary>Runs the routine to its first yield now, then on at the end of each frame.</summary>
        public void StartCoroutine(IEnumerator routine) {
            // The yielded value is never read, so every yield resumes at the end of the next
            // Host.Frame, unlike Unity, which waits as the yielded instruction says.
            if (routine.MoveNext()) {
                Host.coroutines.Add(routine);
            }
        }
    }

    public class Camera : Component {
        public Rect rect = new(0, 0, 1, 1);
    }

    public class Collider : Component { }

    public class Collision { }

    /// <summary>The ground is the plane y = 0.</summary>
    public class CharacterController : Collider {
        public bool isGrounded;
        public void Move(Vector3 motion) {
            if (!enabled) {
                return;
            }
            Vector3 to = transform.position + motion;
            isGrounded = to.y <= 0;
            transform.position = isGrounded ? to with { y = 0 } : to;
        }
    }

    public class Rigidbody : Component {
        public bool isKinematic;
    }

    public class WaitForEndOfFrame { }

    public class HideInInspector : Attribute { }

    public static class Time {
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;
        public static float time => frameCount * deltaTime;
    }

    public enum KeyCode { Return, Space, LeftShift }

    /// <summary>The host fills keysDown for one frame and sets the axes.</summary>
    public static class Input {
        public static HashSet<string> keysDown = new();
        public static Dictionary<string, float> axes = new();
        public static bool GetKeyDown(string name) => keysDown.Contains(name);
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString());
        /// <summary>
        /// An axis that was never set reads 0 here, whereas Unity throws for an axis missing from
        /// its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    }

    public static class Random {
        static System.Random random = new();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Mathf {
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    }

    public static class Debug {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Host {
        public static List<GameObject> roots = new();
        internal static List<IEnumerator> coroutines = new();
        static HashSet<GameObject> started = new();

        /// <summary>Every object in the scene, each before its children.</summary>
        public static IEnumerable<GameObject> Objects() => roots.ToList().SelectMany(Tree);
        static IEnumerable<GameObject> Tree(GameObject o) => o.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(o);

        public static void Clear() {
            roots.Clear();
            coroutines.Clear();
            started.Clear();
            Input.keysDown.Clear();
            Input.axes.Clear();
            Time.frameCount = 0;
        }

        /// <summary>
        /// Objects new to the scene get OnEnable, then Start; then all get FixedUpdate, then
        /// Update; then coroutines resume, and the clock moves on by deltaTime.
        /// </summary>
        public static void Frame() {
            List<GameObject> scene = Objects().ToList();
            List<GameObject> fresh = scene.Where(started.Add).ToList();
            foreach (string message in new[] { "OnEnable", "Start" }) {
                fresh.ForEach(o => o.SendMessage(message));
            }
            // FixedUpdate runs exactly once per frame here, whatever fixedDeltaTime is, whereas
            // Unity runs it zero or more times per frame to keep its fixed step.
            foreach (string message in new[] { "FixedUpdate", "Update" }) {
                scene.ForEach(o => o.SendMessage(message));
            }
            foreach (IEnumerator routine in coroutines.ToList()) {
                if (!routine.MoveNext()) {
                    coroutines.Remove(routine);
                }
            }
            Time.frameCount++;
            Input.keysDown.Clear();
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text = "";
        public Color color;
    }

    public class Image : Component {
        public Color color;
    }
}
