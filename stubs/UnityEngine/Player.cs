// Stand-in for the Unity player loop: the scene's objects, lifecycle messages, the frame step with
// simulated time, Destroy, Instantiate, the serialized-field defaults and scene loading. The host
// and the tests drive it; the game's code never names it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Player
    {
        /// <summary>
        /// Every frame advances time by exactly this step, unlike Unity, where deltaTime follows
        /// the real time each frame took. At 1/30 s, Run(1) runs 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 30;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        public static string ActiveScene { get; private set; }

        /// <summary>Raised when a fresh player starts, so that stand-ins drop what a run kept in memory.</summary>
        public static event Action Restarted;

        public static GameObject Prefab(string name) { return new GameObject(name, true); }

        /// <summary>Starts a fresh player with its data folder; the scene builders stay registered.</summary>
        public static void Start(string dataFolder)
        {
            foreach (GameObject g in roots.ToList()) DestroyNow(g);
            roots.Clear();
            doomed.Clear();
            pendingScene = ActiveScene = null;
            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = Path.GetFullPath(dataFolder);
            Application.quitting = false;
            Application.openedUrls.Clear();
            PlayerPrefs.Reload();
            Resources.Clear();
            UnityEngine.Random.InitState(Environment.TickCount);
            Time.time = Time.deltaTime = 0;
            Input.keysDown.Clear();
            Input.touch = null;
            AudioListener.volume = 1;
            Restarted?.Invoke();
        }

        /// <summary>A key held down for the next frame.</summary>
        public static void Key(KeyCode key) { Input.keysDown.Add(key); }

        /// <summary>The finger's state for the next frame.</summary>
        public static void Touch(Touch touch) { Input.touch = touch; }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void LoadScene(string name) { pendingScene = name; }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0 && !Application.quitting; i--) Step();
        }

        public static void Step()
        {
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.frameCount++;
            List<Component> components = SceneObjects().SelectMany(g => g.components).ToList();
            List<MonoBehaviour> all = components.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in all)
            {
                if (b.isActiveAndEnabled && !b.started) { b.started = true; Message(b, "Start"); }
            }
            foreach (MonoBehaviour b in all) if (b.isActiveAndEnabled) Message(b, "Update");
            foreach (Animator a in components.OfType<Animator>()) if (a.isActiveAndEnabled) a.Advance();
            foreach (MonoBehaviour b in all)
            {
                foreach (Invocation i in b.invocations.Where(i => i.due <= Time.time + 1e-4f).ToList())
                {
                    if (b.destroyed || !b.invocations.Contains(i)) continue;
                    if (i.repeat < 0) b.invocations.Remove(i); else i.due += Math.Max(i.repeat, FrameTime);
                    Call(b, i.method, null);
                }
                RunCoroutines(b, false);
            }
            foreach (MonoBehaviour b in all) if (b.isActiveAndEnabled) Message(b, "LateUpdate");
            foreach (MonoBehaviour b in all) RunCoroutines(b, true);
            Input.keysDown.Clear();
            if (Input.touch?.phase == TouchPhase.Ended) Input.touch = null;
            Flush();
        }

        static void RunCoroutines(MonoBehaviour b, bool endOfFrame)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            foreach (Coroutine c in b.coroutines.ToList()) if (!c.done && c.Ready(endOfFrame)) c.Step();
        }

        /// <summary>Carries out what waits for the end of a frame: destroys that are due and a scene load.</summary>
        public static void Flush()
        {
            foreach (var d in doomed.Where(d => d.Value <= Time.time + 1e-4f).ToList())
            {
                doomed.Remove(d);
                DestroyNow(d.Key);
            }
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            // A scene that has no registered builder throws here. Unity instead only logs an error
            // for a scene that is not in the build settings.
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not in the build");
            foreach (GameObject g in roots.Where(g => !g.keepOnLoad).ToList()) DestroyNow(g);
            string previous = ActiveScene;
            ActiveScene = name;
            build();
            UnityEngine.SceneManagement.SceneManager.Changed(previous, name);
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<GameObject>(Enumerable.Reverse(roots.ToList()));
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                yield return g;
                foreach (Transform t in Enumerable.Reverse(g.transform.children.ToList())) stack.Push(t.gameObject);
            }
        }

        /// <summary>Calls a method by name, private ones too, as Unity's messages and Invoke do.</summary>
        public static object Call(object target, string method, object[] args)
        {
            MethodInfo m = Find(target.GetType(), method, args?.Length ?? 0);
            // A method that is not found throws here, whereas Unity's Invoke only logs an error
            // and carries on.
            if (m == null) throw new MissingMethodException(target.GetType().Name, method);
            return Invoke(target, m, args);
        }

        internal static object CallIfFound(object target, string method, object[] args)
        {
            MethodInfo m = Find(target.GetType(), method, args.Length);
            return m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) ? Invoke(target, m, args) : null;
        }

        static MethodInfo Find(Type type, string method, int argc)
        {
            string key = type.FullName + "." + method + "/" + argc;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == argc);
                }
                methods[key] = m;
            }
            return m;
        }

        static void Message(MonoBehaviour b, string method)
        {
            if (Find(b.GetType(), method, 0) is MethodInfo m)
            {
                object r = Invoke(b, m, null);
                if (method == "Start" && r is IEnumerator routine) b.StartCoroutine(routine);
            }
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        /// <summary>Sends a message to every behaviour of the object, as SendMessage and the host's pause do.</summary>
        public static void Send(GameObject g, string method, object value)
        {
            // A behaviour without the method is skipped silently, and an object where nothing
            // receives the message passes without a word. Unity's SendMessage, by default, logs an
            // error when no component receives it.
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (Find(b.GetType(), method, 1) is MethodInfo one) Invoke(b, one, new[] { value });
                else if (Find(b.GetType(), method, 0) is MethodInfo none) Invoke(b, none, null);
            }
        }

        public static void SendAll(string method, object value)
        {
            foreach (GameObject g in SceneObjects().Where(g => g.activeInHierarchy).ToList()) Send(g, method, value);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b) || b.awoken) return;
            b.awoken = true;
            Message(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Message(b, "OnEnable");
        }

        internal static void SendEnable(GameObject g)
        {
            foreach (Component c in g.components.ToList())
            {
                if (!(c is MonoBehaviour b) || b.destroyed || !g.activeInHierarchy) continue;
                if (!b.awoken) Wake(b); else if (b.enabled) Message(b, "OnEnable");
            }
            foreach (Transform t in g.transform.children.ToList()) if (t.gameObject.activeInHierarchy) SendEnable(t.gameObject);
        }

        internal static void SendDisable(GameObject g)
        {
            foreach (Transform t in g.transform.children.ToList()) if (t.gameObject.activeSelf) SendDisable(t.gameObject);
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                b.StopAllCoroutines();
                if (b.awoken && b.enabled) Message(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour c, bool value)
        {
            if (!(c is MonoBehaviour b)) return;
            if (value && !b.awoken) Wake(b);
            else Message(b, value ? "OnEnable" : "OnDisable");
        }

        internal static void Destroy(Object o, float t) { doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) SendDisable(g);
                var all = g.GetComponentsInChildren<Component>(true);
                foreach (MonoBehaviour b in all.OfType<MonoBehaviour>()) if (b.awoken) Message(b, "OnDestroy");
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform); else roots.Remove(g);
                foreach (Component c in all) { c.destroyed = true; c.gameObject.destroyed = true; }
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b)
                {
                    if (b.isActiveAndEnabled && b.awoken) Message(b, "OnDisable");
                    if (b.awoken) Message(b, "OnDestroy");
                    b.coroutines.Clear();
                    b.invocations.Clear();
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component from) || from is Transform) continue;
                foreach (FieldInfo f in JsonUtility.Fields(from.GetType())) f.SetValue(pair.Value, Copy(f.GetValue(from), map));
                if (from is Behaviour b) ((Behaviour)pair.Value).enabled_ = b.enabled_;
            }
            foreach (GameObject g in map.Values.OfType<GameObject>()) g.prefab = false;
            if (parent != null)
            {
                copy.transform.parent_ = parent;
                parent.children.Add(copy.transform);
            }
            else roots.Add(copy);
            if (copy.activeInHierarchy) SendEnable(copy);
            return map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true);
            copy.activeSelf_ = source.activeSelf_;
            map[source] = copy;
            Transform from = source.transform, to = copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform r && to is RectTransform rt) { rt.sizeDelta = r.sizeDelta; rt.pivot = r.pivot; rt.anchorMin = r.anchorMin; rt.anchorMax = r.anchorMax; }
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = Clone(child.gameObject, map);
                childCopy.transform.parent_ = to;
                to.children.Add(childCopy.transform);
            }
            return copy;
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string s: return s;
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Copy(item, map));
                    return newList;
            }
            Type type = value.GetType();
            // A field holding a class that is not [Serializable] keeps the very same instance in
            // the clone. Unity does not serialize such a field, so its Instantiate does not carry
            // that value over.
            if (type.IsPrimitive || type.IsEnum || !type.IsSerializable || type.IsValueType && type.Namespace == "UnityEngine") return value;
            object clone = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in JsonUtility.Fields(type)) f.SetValue(clone, Copy(f.GetValue(value), map));
            return clone;
        }

        internal static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(type) && Concrete(type) != null;
        }

        internal static Type Concrete(Type type)
        {
            return !type.IsAbstract ? type : type.Assembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract);
        }

        internal static readonly Type[] Art = { typeof(AudioClip), typeof(Sprite), typeof(Texture), typeof(Shader) };

        /// <summary>What Unity's deserializer gives a serialized field that the scene or prefab left empty.</summary>
        internal static void FillDefaults(object target)
        {
            if (target.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (FieldInfo f in JsonUtility.Fields(target.GetType()))
            {
                if (f.GetValue(target) != null || f.FieldType.IsValueType) continue;
                Type t = f.FieldType;
                // Unity leaves an unassigned object reference null. This stub instead gives an
                // empty audio, sprite, texture or shader field a blank asset, and a Material field
                // a new one with a blank shader. A GameObject or engine-component field on a
                // component gets a new child object named after the field.
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (Art.Any(a => a.IsAssignableFrom(t)) && !t.IsAbstract) value = Activator.CreateInstance(t, true);
                else if (t == typeof(Material)) value = new Material(new Shader());
                else if ((t == typeof(GameObject) || IsEngineType(t)) && target is Component owner)
                {
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(owner.transform, false);
                    value = t == typeof(GameObject) ? child : (object)child.AddComponent(Concrete(t));
                }
                else if (!typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(t);
                    FillDefaults(value);
                }
                if (value != null) f.SetValue(target, value);
            }
        }
    }
}
