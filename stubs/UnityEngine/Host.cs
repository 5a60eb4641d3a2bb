// Plain stand-in of the Unity player loop, for the host program (example/) and tests: scenes by
// builder, frames of 1/60 s with Unity's message order, Instantiate, Destroy, coroutines, input and
// pointer events. Also Time, Input, Screen, Camera, Debug, Application and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static TextWriter Out = Console.Out;
        public static readonly Dictionary<string, Action> Scenes = new();
        public static bool Quit;
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Object> destroyQueue = new();
        internal static readonly List<Coroutine> coroutines = new();
        static readonly List<MonoBehaviour> pending = new();
        internal static bool building;
        static string loadPending;
        static bool pointerMoved, pressed, released;
        static MonoBehaviour dragged;

        /// <summary>Clears every object and all engine state, then loads the first scene.</summary>
        public static void Start(string scene)
        {
            foreach (var o in objects.SelectMany(g => g.components.Append<Object>(g))) o.destroyed = true;
            objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); pending.Clear();
            DG.Tweening.DOTween.KillAll();
            SceneManager.Reset();
            Physics2D.Reset();
            Time.Reset();
            Input.Reset();
            Quit = pointerMoved = pressed = released = false;
            dragged = null;
            Load(scene);
        }

        public static GameObject Prefab(string name, bool rect = false) => new(name, rect) { prefab = true };
        public static IEnumerable<GameObject> Objects => SceneObjects().ToList();
        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => g.InScene);
        internal static List<Transform> Active(Transform t) => t.Self().Where(x => x.gameObject.activeInHierarchy).ToList();
        static IEnumerable<MonoBehaviour> Behaviours() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

        public static void MoveMouse(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            pointerMoved = true;
        }
        public static void SetButton(bool down)
        {
            if (down != Input.button) { Input.button = down; if (down) pressed = true; else released = true; }
        }
        public static void PressKey(KeyCode key) => Input.keys.Add(key);

        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.FloorToInt(seconds * 60 + 0.5f) && !Quit; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance();
            Physics2D.Step(Time.deltaTime);
            Pointer();
            foreach (var b in Behaviours())
                if (b.awoken && !b.started && !b.destroyed) { b.started = true; b.Send("Start"); }
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) b.Send("Update");
            foreach (var c in coroutines.ToList())
                if (coroutines.Contains(c) && c.frame != Time.frameCount && Time.time >= c.wakeAt) Resume(c);
            DG.Tweening.DOTween.Step(Time.deltaTime);
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) b.Send("LateUpdate");
            DestroyQueued();
            if (loadPending != null) { Load(loadPending); }
            Input.keys.Clear();
        }

        static void Pointer()
        {
            var data = new PointerEventData { position = Input.mousePosition };
            if (pointerMoved)
            {
                foreach (var h in Behaviours().OfType<IPointerMoveHandler>()) h.OnPointerMove(data);
                if (dragged) (dragged as IDragHandler)?.OnDrag(data);
            }
            if (pressed)
            {
                foreach (var h in Behaviours().OfType<IPointerDownHandler>()) h.OnPointerDown(data);
                dragged = Behaviours().LastOrDefault(b => b is IBeginDragHandler && b.transform is RectTransform r
                    && r.rect.Contains(r.InverseTransformPoint(data.position)));
                (dragged as IBeginDragHandler)?.OnBeginDrag(data);
            }
            if (released && dragged) { (dragged as IEndDragHandler)?.OnEndDrag(data); dragged = null; }
            pointerMoved = pressed = released = false;
        }

        internal static void RequestLoad(string name) => loadPending = name;

        static void Load(string name)
        {
            loadPending = null;
            foreach (var g in SceneObjects().Where(g => g.transform.parent == null && !g.persistent).ToList()) Object.Destroy(g);
            DestroyQueued();
            SceneManager.active = name;
            Out.WriteLine("scene: " + name);
            building = true;
            Scenes[name]();
            building = false;
            Flush();
            SceneManager.Loaded();
            DestroyQueued();
        }

        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour b && c.gameObject.InScene) { pending.Add(b); if (!building) Flush(); }
        }

        static void Flush()
        {
            var list = pending.ToList();
            pending.Clear();
            foreach (var b in list)
                if (!b.awoken && b.gameObject.activeInHierarchy && !b.gameObject.destroyed) { b.awoken = true; b.Send("Awake"); if (b.enabled) b.Send("OnEnable"); }
        }

        internal static void Activate(List<Transform> affected, bool on)
        {
            foreach (var b in affected.SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList())
            {
                if (on && !b.awoken) { b.awoken = true; b.Send("Awake"); }
                if (!b.enabled) continue;
                if (on) b.Send("OnEnable");
                else { coroutines.RemoveAll(c => c.owner == b); if (b.awoken) b.Send("OnDisable"); }
            }
        }

        internal static void Resume(Coroutine c)
        {
            c.frame = Time.frameCount;
            if (!c.routine.MoveNext()) { coroutines.Remove(c); return; }
            c.wakeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (o.destroyed) continue;
                if (o is not GameObject g) { ((Component)o).gameObject.components.Remove((Component)o); o.destroyed = true; continue; }
                foreach (var t in g.transform.Self().ToList())
                {
                    foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken))
                    {
                        if (b.isActiveAndEnabled) b.Send("OnDisable");
                        b.Send("OnDestroy");
                        b.destroyed = true;
                    }
                    coroutines.RemoveAll(c => c.owner.gameObject == t.gameObject);
                    foreach (var c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                g.transform.SetParent(null, false);
            }
        }

        internal static T Clone<T>(T original, Transform parent, (Vector3 pos, Quaternion rot)? at = null) where T : Object
        {
            var map = new Dictionary<object, object>();
            bool was = building;
            building = true;
            var copy = Copy(original is Component c ? c.gameObject : original as GameObject, map);
            foreach (var pair in map.Where(p => p.Key is Component and not Transform))
                for (var t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                            && (t.Assembly == typeof(Host).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            copy.transform.SetParent(parent, false);
            if (at is { } a) { copy.transform.position = a.pos; copy.transform.rotation = a.rot; }
            building = was;
            if (!was) Flush();
            return (T)map[original];
        }

        static GameObject Copy(GameObject g, Dictionary<object, object> map)
        {
            var n = new GameObject(g.name + (map.Count == 0 ? "(Clone)" : ""), g.transform is RectTransform) { active = g.active };
            map[g] = n;
            map[g.transform] = n.transform;
            g.transform.CopyTo(n.transform);
            foreach (var c in g.components.Skip(1))
            {
                var k = (Component)Activator.CreateInstance(c.GetType());
                k.gameObject = n;
                n.components.Add(k);
                map[c] = k;
                Awaken(k);
            }
            foreach (var t in g.transform.children) Copy(t.gameObject, map).transform.SetParent(n.transform, false);
            return n;
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v is Object o && map.TryGetValue(o, out var m)) return m;
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(Remap(e, map));
                return copy;
            }
            return v;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale = 1;
        public static int frameCount { get; private set; }
        internal static void Reset() { time = deltaTime = 0; timeScale = 1; frameCount = 0; }
        internal static void Advance()
        {
            unscaledDeltaTime = 1 / 60f;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        internal static bool button;
        internal static readonly HashSet<KeyCode> keys = new();
        internal static void Reset() { button = false; keys.Clear(); }
        public static bool GetMouseButton(int b) => b == 0 && button;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main => Object.FindFirstObjectByType<Camera>();
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = orthographicSize * 2, w = h * Screen.width / Screen.height;
            var c = transform.position;
            return new(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Out.WriteLine("log: " + message);
        public static void LogError(object message) => Host.Out.WriteLine("error: " + message);
    }

    public static class Application
    {
        // Settable, unlike Unity's, so that tests can point the game at other play data.
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static void Quit() { Host.Quit = true; Host.Out.WriteLine("quit"); }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) where T : new()
        {
            var result = new T();
            using var doc = JsonDocument.Parse(json);
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && doc.RootElement.TryGetProperty(f.Name, out var v))
                    f.SetValue(result, v.Deserialize(f.FieldType));
            return result;
        }
    }
}
