// Stand-in for the Unity engine (written here, not Unity's code): the world, the frame loop,
// scenes, time and touches. Engine holds the few host-only calls (stand-in only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        static readonly List<(Object target, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<int, System.Action> scenes = new Dictionary<int, System.Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool holdAwake;
        internal static int activeScene = -1, pendingScene = -1;
        internal static Touch[] touches = new Touch[0];

        /// <summary>What GUI.TextArea drew last.</summary>
        public static string screenText { get; internal set; }

        /// <summary>Host: the builder of the scene at this build index.</summary>
        public static void RegisterScene(int buildIndex, System.Action build) => scenes[buildIndex] = build;

        internal static int sceneCount => scenes.Count;

        /// <summary>Host: the touches of the next frames, until set again.</summary>
        public static void SetTouches(params Touch[] current) => touches = current;

        /// <summary>Host: the folder of Application.persistentDataPath and PlayerPrefs.</summary>
        public static void SetDataPath(string folder)
        {
            Application.persistentDataPath = folder;
            PlayerPrefs.Reload();
        }

        /// <summary>Host: destroys everything and forgets scenes, time and touches.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects.ToArray()) DestroyNow(o);
            invokes.Clear(); coroutines.Clear(); destroys.Clear(); scenes.Clear();
            activeScene = pendingScene = -1;
            touches = new Touch[0];
            screenText = null;
            Time.time = Time.deltaTime = 0f;
        }

        /// <summary>Host: runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            if (pendingScene >= 0) LoadScene();
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b && !b._started && Live(b))
                {
                    b._started = true;
                    Call(b, "Start");
                }
            // FixedUpdate runs exactly once per Step whatever deltaTime is, whereas Unity runs it
            // on its own fixed timestep, zero or more times a frame.
            CallAll("FixedUpdate");
            CallAll("Update");
            foreach (var due in invokes.ToArray())
                if (due.at <= Time.time && invokes.Remove(due) && due.owner != null) Call(due.owner, due.method);
            // Each routine advances one MoveNext per frame whatever it yields, so a yielded
            // WaitForSeconds waits no time here, unlike Unity, which honours it.
            foreach (var running in coroutines.ToArray())
                if (running.owner == null || !running.routine.MoveNext()) coroutines.Remove(running);
            CallAll("OnGUI");
            foreach (var due in destroys.ToArray())
                if (due.at <= Time.time && destroys.Remove(due)) DestroyNow(due.target);
        }

        static bool Live(MonoBehaviour b) => !b._destroyed && b._awoken && b.enabled && b.gameObject.activeInHierarchy;

        static void CallAll(string method)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b && b._started && Live(b)) Call(b, method);
        }

        static void Call(Component target, string name)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = method;
            }
            // A Start that returns IEnumerator is invoked but its routine is dropped, unlike
            // Unity, which runs such a Start as a coroutine.
            try { method?.Invoke(target, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        /// <summary>Awake, in creation order, for every component now active that has not had it.</summary>
        internal static void AwakePending()
        {
            if (holdAwake) return;
            foreach (Component c in components.ToArray())
                if (!c._awoken && !c._destroyed && c.gameObject.activeInHierarchy)
                {
                    c._awoken = true;
                    if (c is MonoBehaviour) Call(c, "Awake");
                }
        }

        static void LoadScene()
        {
            foreach (GameObject o in objects.ToArray())
                if (o.transform.parent == null && !o._kept) DestroyNow(o);
            activeScene = pendingScene;
            pendingScene = -1;
            holdAwake = true;
            try { scenes[activeScene](); }
            finally { holdAwake = false; }
            AwakePending();
        }

        internal static void Destroy(Object target, float delay) => destroys.Add((target, Time.time + delay));

        static void DestroyNow(Object target)
        {
            if (target._destroyed) return;
            if (target is GameObject o)
            {
                foreach (Transform child in o.transform._children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in o._components) { c._destroyed = true; components.Remove(c); }
                o.transform._parent?._children.Remove(o.transform);
                objects.Remove(o);
            }
            else if (target is Component c)
            {
                c.gameObject._components.Remove(c);
                components.Remove(c);
            }
            target._destroyed = true;
        }

        /// <summary>Clones the object, its children and components; references inside the clone are re-pointed at it.</summary>
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            bool held = holdAwake;
            holdAwake = true;
            GameObject clone = Clone(original, parent, map);
            clone.name = original.name + "(Clone)";
            foreach (Object copy in map.Values)
                if (copy is Component c && !(c is Transform)) Repoint(c, map);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            holdAwake = held;
            AwakePending();
            return clone;
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.tag = source.tag;
            clone._activeSelf = source._activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            Transform from = source.transform, to = clone.transform;
            to._parent = parent;
            parent?._children.Add(to);
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform rect) ((RectTransform)to).sizeDelta = rect.sizeDelta;
            foreach (Component c in source._components)
            {
                if (c is Transform) continue;
                Component copy = c.Copy();
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform._children) Clone(child.gameObject, to, map);
            return clone;
        }

        static void Repoint(Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copy);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) field.SetValue(copy, mapped);
                    else if (value is Array array) field.SetValue(copy, array.Clone());
                    else if (value is IList list && field.FieldType.IsGenericType) field.SetValue(copy, Activator.CreateInstance(field.FieldType, list));
                }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount => Engine.touches.Length;

        public static Touch GetTouch(int index) => Engine.touches[index];
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }

        public GameObject[] GetRootGameObjects()
            => Engine.objects.FindAll(o => o.transform.parent == null && !o._kept).ToArray();
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.sceneCount;

        /// <summary>Loads at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
    }
}
