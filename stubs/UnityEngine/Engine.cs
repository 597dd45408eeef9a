// Stand-in for Unity's player loop, Time and Input. Engine is the host's handle on the stand-in:
// the scene's roots, one frame step, prefab assets kept out of the scene, and a reset between scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Pending { public MonoBehaviour target; public string method; public float time; public long order; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static long invokeOrder;
        static readonly Dictionary<RectTransform, Vector2> reportedSizes = new Dictionary<RectTransform, Vector2>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }

        /// <summary>Every object of the scene, parents before children, in hierarchy order.</summary>
        public static IEnumerable<GameObject> All()
        {
            foreach (var root in roots.ToArray())
                foreach (var go in Tree(root)) yield return go;
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Tree(child.gameObject)) yield return g;
        }

        /// <summary>Takes an object out of the scene, as a prefab asset: it never wakes.</summary>
        public static GameObject Asset(GameObject go)
        {
            go.Deactivate();
            roots.Remove(go);
            go.inScene = false;
            return go;
        }

        /// <summary>Unloads the scene and starts time, input and PlayerPrefs afresh.</summary>
        public static void Reset()
        {
            roots.Clear(); pendingDestroy.Clear(); invokes.Clear(); reportedSizes.Clear();
            Time.time = 0f; Time.deltaTime = 0f; Screen.full = false;
            Input.Set(null, null);
            PlayerPrefs.Unload();
        }

        /// <summary>
        /// One frame: Start, what the event system does (events), Update, due Invokes, the layout
        /// pass (OnRectTransformDimensionsChange), then pending Destroys.
        /// </summary>
        public static void Frame(float deltaTime, Touch[] touches = null, KeyCode[] keys = null, Action events = null)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.Set(touches, keys);

            foreach (var b in ActiveBehaviours())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; b.Call("Start"); }
            events?.Invoke();
            foreach (var b in ActiveBehaviours())
                if (b.started && b.isActiveAndEnabled) b.Call("Update");

            foreach (var p in invokes.Where(p => p.time <= Time.time).OrderBy(p => p.time).ThenBy(p => p.order).ToList())
                if (invokes.Remove(p) && !p.target.destroyed) p.target.Call(p.method);

            Layout();
            FlushDestroy();
            Input.Set(null, null);
        }

        static List<Behaviour> ActiveBehaviours()
        {
            return All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).ToList();
        }

        static void Layout()
        {
            foreach (var go in All().Where(g => g.activeInHierarchy).ToList())
            {
                if (!(go.transform is RectTransform rt)) continue;
                var size = rt.rect.size;
                if (reportedSizes.TryGetValue(rt, out var last) && last == size) continue;
                reportedSizes[rt] = size;
                foreach (var c in go.components.ToArray()) c.Call("OnRectTransformDimensionsChange");
            }
        }

        static void FlushDestroy()
        {
            foreach (var obj in pendingDestroy.ToList())
            {
                // Anything but a GameObject is only marked destroyed: a destroyed component stays
                // in its object's component list and gets no OnDisable or OnDestroy, unlike Unity,
                // which removes it and calls both.
                if (obj is GameObject go)
                {
                    if (go.activeInHierarchy) go.Deactivate();
                    foreach (var g in Tree(go).ToList())
                    {
                        foreach (var c in g.components) { c.Call("OnDestroy"); c.destroyed = true; }
                        g.destroyed = true;
                    }
                    var parent = go.transform.parentT;
                    if (parent != null) parent.children.Remove(go.transform); else roots.Remove(go);
                }
                else obj.destroyed = true;
            }
            pendingDestroy.Clear();
            invokes.RemoveAll(p => p.target.destroyed);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            return m;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only these four keys exist here, unlike Unity's KeyCode, which covers the full keyboard,
    /// mouse and joystick buttons.
    /// </summary>
    public enum KeyCode { Escape = 27, E = 101, Q = 113, W = 119 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static KeyCode[] keys = new KeyCode[0];

        internal static void Set(Touch[] frameTouches, KeyCode[] frameKeys)
        {
            touches = frameTouches ?? new Touch[0];
            keys = frameKeys ?? new KeyCode[0];
        }

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        /// <summary>
        /// True whenever the key is among those the host passed to the current Frame, and false
        /// between frames, unlike Unity, where only the frame in which the key goes down gives
        /// true.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
    }
}
