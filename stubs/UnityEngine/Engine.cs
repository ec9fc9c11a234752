// Stand-in for Unity's physics, animation, camera, material, input, time, logging and coroutine types.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
        public Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    // Moves its transform and keeps it on the ground at y = 0.
    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }
        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0;
            if (isGrounded) p.y = 0;
            transform.position = p;
        }
    }

    // Animation stands in as text: a trigger, or a bool that changes, prints one line.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetTrigger(string name) { Console.WriteLine(gameObject.name + ": " + name); }
        public void SetBool(string name, bool value)
        {
            if (bools.TryGetValue(name, out bool old) && old == value) return;
            bools[name] = value;
            Console.WriteLine(gameObject.name + ": " + name + " " + value);
        }
    }

    public class Camera : Behaviour { }

    public class Material
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float value) ? value : 0; }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum KeyCode { C, Z, Return, Space }

    // Keys pressed and axes held for the next frame, set by EngineHost.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return pressed.Contains(key); }
        public static bool GetButtonDown(string buttonName) { return buttonName == "Jump" && pressed.Contains(KeyCode.Space); }
        public static float GetAxisRaw(string axisName) { return axes.TryGetValue(axisName, out float value) ? value : 0; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        internal Task task;
        public bool isDone { get { return task.IsCompleted; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
