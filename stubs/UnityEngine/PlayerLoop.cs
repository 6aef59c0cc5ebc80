// Stand-in for Unity's player: the scenes and prefabs the host registers, the messages, frames, coroutines,
// Invoke, deferred Destroy, Instantiate's deep copy, and the typed commands that show and drive the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        class Invocation { public MonoBehaviour mb; public string name; public float time, rate; }
        class GuiButton { public GameObject owner; public Rect rect; public string label; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), toStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Action> inputs = new List<Action>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly HashSet<(object, string)> keepNull = new HashSet<(object, string)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<GameObject> building, listing = new List<GameObject>();
        // The immediate-mode GUI: the buttons drawn in the last OnGUI, those the last screen listed, and the one clicked.
        static List<GuiButton> guiButtons = new List<GuiButton>(), listedButtons = new List<GuiButton>(), drawing;
        static MonoBehaviour drawer;
        static GuiButton pressedButton;
        static bool buildingTemplate, inFrame, quitting;
        static int frame, pendingFrame;
        static string pendingScene;

        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static TextWriter Out { get; private set; } = Console.Out;

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneNames.Add(name);
            scenes[name] = build;
        }

        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build)
        {
            prefabs[resourcesPath] = build;
            templates.Remove(resourcesPath);
        }

        internal static string SceneName(int index) { return sceneNames[index]; }

        public static void LoadScene(string name)
        {
            if (inFrame) (pendingScene, pendingFrame) = (name, frame);
            else DoLoad(name);
        }

        // As in Unity, an async load finishes at the end of the next frame, not the one that asked.
        internal static AsyncOperation LoadSceneAsync(string name)
        {
            (pendingScene, pendingFrame) = (name, frame + 1);
            AsyncOperation op = new AsyncOperation();
            loads.Add(op);
            return op;
        }

        static void DoLoad(string name)
        {
            // An unregistered scene throws here; Unity logs an error and leaves the current scene
            // loaded.
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered");
            bool was = inFrame;
            inFrame = true;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keep) DestroyNow(go);
            Compact();
            Application.loadedLevelName = name;
            Application.loadedLevel = sceneNames.IndexOf(name);
            RefreshAll(Build(build, false));
            try { SceneManager.loaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single); }
            catch (Exception e) { Debug.LogException(e); }
            foreach (AsyncOperation op in loads) op.isDone = true;
            loads.Clear();
            inFrame = was;
        }

        static List<GameObject> Build(Action build, bool template)
        {
            List<GameObject> outer = building;
            bool outerTemplate = buildingTemplate;
            building = new List<GameObject>();
            buildingTemplate = template;
            try
            {
                build();
                foreach (GameObject go in building.ToArray())
                    foreach (Component c in go.components.ToArray())
                        if (!c.destroyed) Fill(c, go, new HashSet<Type> { c.GetType() });
                return building;
            }
            finally
            {
                building = outer;
                buildingTemplate = outerTemplate;
            }
        }

        // Unity's deserializer: a serialized field still null gets a plain object of its type.
        // A component added while the game runs gets only the plain defaults (strings, arrays, lists, [Serializable] classes).
        static void Fill(object target, GameObject owner, HashSet<Type> chain, bool plain = false)
        {
            for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(target) != null || keepNull.Contains((target, f.Name))) continue;
                    if (plain && typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    object v = Default(f.FieldType, f.Name, owner, chain, plain);
                    if (v != null) f.SetValue(target, v);
                }
        }

        static object Default(Type t, string name, GameObject owner, HashSet<Type> chain, bool plain)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsAbstract || chain.Contains(t)) return null;
            // Every null field of an Object type gets a new object here, and for GameObject and
            // component types that is a new child object named after the field; in Unity an
            // unassigned reference stays null.
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                GameObject child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                if (t == typeof(GameObject)) return child;
                Component c = t == typeof(Transform) ? child.transform : child.AddComponent(t);
                HashSet<Type> inner = new HashSet<Type>(chain) { t };
                foreach (Component cc in child.components.ToArray()) Fill(cc, child, inner);
                return c;
            }
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            if (typeof(Object).IsAssignableFrom(t)) return Activator.CreateInstance(t, true);
            if (!Serializable(t)) return null;
            object o = Activator.CreateInstance(t, true);
            Fill(o, owner, new HashSet<Type>(chain) { t }, plain);
            return o;
        }

        static bool Serializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static Object LoadResource(string path)
        {
            if (prefabs.TryGetValue(path, out Func<GameObject> build))
            {
                if (!templates.TryGetValue(path, out GameObject made))
                {
                    Build(() => made = build(), true);
                    templates[path] = made;
                }
                return made;
            }
            string dir = Path.Combine(ResourcesRoot, Path.GetDirectoryName(path)), file = Path.GetFileName(path);
            string found = Directory.Exists(dir)
                ? Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == file && !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault()
                : null;
            return found == null ? null : new TextAsset(File.ReadAllText(found)) { name = file };
        }

        internal static void Created(GameObject go)
        {
            if (building != null)
            {
                building.Add(go);
                go.template = buildingTemplate;
            }
            if (!go.template) objects.Add(go);
        }

        // A builder's way to fill a component's serialized defaults at once, to set references into them.
        public static T Deserialize<T>(T c) where T : Component
        {
            Fill(c, c.go, new HashSet<Type> { c.GetType() });
            return c;
        }

        // A builder's way to leave a serialized field empty, as a prefab field that the code sets at run time.
        public static void KeepNull(Component c, params string[] fields)
        {
            foreach (string f in fields) keepNull.Add((c, f));
        }

        internal static void Added(Component c)
        {
            if (building == null) Fill(c, c.go, new HashSet<Type> { c.GetType() }, true);
            if (!(c is MonoBehaviour mb) || c.go.template) return;
            behaviours.Add(mb);
            Refresh(mb);
        }

        internal static void Keep(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (go is null) return;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.keep = true;
        }

        // Sends Awake, OnEnable and OnDisable as the object's activity and the component's enabled state change.
        internal static void Refresh(GameObject go)
        {
            if (building != null || go.template || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) Refresh(mb);
            foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (building != null || mb.go.template || mb.destroyed) return;
            if (!mb.awoken && mb.go.activeInHierarchy)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            bool live = mb.enabled && mb.go.activeInHierarchy && !mb.destroyed;
            if (live == mb.live) return;
            mb.live = live;
            if (live && !mb.started) toStart.Add(mb);
            if (!mb.go.activeInHierarchy) StopCoroutines(mb);
            Send(mb, live ? "OnEnable" : "OnDisable");
        }

        static void RefreshAll(List<GameObject> made)
        {
            foreach (GameObject go in made)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb) Refresh(mb);
        }

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
            }
        }

        static void Broadcast(string name, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live) Send(mb, name, arg);
        }

        static void SendAll(GameObject go, string name)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Send(mb, name);
        }

        internal static void DestroyLater(Object obj)
        {
            if (!(obj is null)) toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
                go.destroyed = true;
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c)
            {
                // A Transform is removed like any other component here; Unity refuses to destroy a
                // Transform and logs an error.
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && !c.go.template && !c.destroyed)
            {
                if (mb.live)
                {
                    mb.live = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken) Send(mb, "OnDestroy");
                StopCoroutines(mb);
                CancelInvoke(mb);
            }
            c.destroyed = true;
        }

        static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // Instantiate: copies the object with its children and components; references into the copy point into it.
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).go;
            bool outside = building == null;
            if (outside) building = new List<GameObject>();
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = CopyTree(src, map, sources);
            root.name = src.name + "(Clone)";
            // Every writable field is copied here, private ones without SerializeField too, and
            // [Serializable] objects are made without their constructor and get all their fields,
            // NonSerialized and readonly ones included; Unity's Instantiate copies only serialized
            // fields and leaves the rest at the values the constructor gives.
            foreach (Component c in sources)
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(All))
                        if (!f.IsInitOnly && Copy(f.GetValue(c), map, out object v)) f.SetValue(map[c], v);
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation.Value;
            }
            if (outside)
            {
                List<GameObject> made = building;
                building = null;
                RefreshAll(made);
            }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject go = new GameObject(src.name) { active = src.active, tag = src.tag };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
                sources.Add(c);
                Added(copy);
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, map, sources).transform.SetParent(go.transform, false);
            return go;
        }

        static bool Copy(object v, Dictionary<object, object> map, out object r)
        {
            r = v;
            if (v == null || v is string || v.GetType().IsValueType || map.TryGetValue(v, out r)) return true;
            r = v;
            if (v is Object) return true;
            if (v is Delegate) return false;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array c = (Array)a.Clone();
                map[v] = r = c;
                if (t.GetArrayRank() == 1)
                    for (int i = 0; i < a.Length; i++)
                        if (Copy(a.GetValue(i), map, out object e)) c.SetValue(e, i);
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                map[v] = r = l;
                foreach (object e in (IList)v) l.Add(Copy(e, map, out object x) ? x : e);
                return true;
            }
            if (!Serializable(t)) return false;
            object o = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = r = o;
            for (Type b = t; b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(All))
                {
                    object fv = f.GetValue(v);
                    f.SetValue(o, Copy(fv, map, out object x) ? x : fv);
                }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    co.stack.Push(inner);
                    continue;
                }
                co.wait = top.Current;
                co.frame = frame;
                if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            object y = co.wait;
            if (co.frame == frame) return false;
            if (y is WaitForSeconds) return Time.time >= co.until;
            if (y is Coroutine c) return c.done;
            if (y is AsyncOperation op) return op.isDone;
            // A download (WWW) is awaited here, up to 10 s of real time, so that a run gives the same frames each time.
            PropertyInfo p = y?.GetType().GetProperty("isDone");
            return p == null || p.PropertyType != typeof(bool) || SpinWait.SpinUntil(() => (bool)p.GetValue(y), 10000);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.wait is WaitForEndOfFrame == endOfFrame && (endOfFrame || Ready(co))) Advance(co);
            coroutines.RemoveAll(c => c.done);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, mb)) co.done = true;
        }

        internal static void Invoke(MonoBehaviour mb, string name, float time, float rate)
        {
            invokes.Add(new Invocation { mb = mb, name = name, time = Time.time + time, rate = rate });
        }

        static void CancelInvoke(MonoBehaviour mb)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.mb, mb));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (Time.time < i.time || !invokes.Contains(i)) continue;
                if (i.rate > 0) i.time += i.rate;
                else invokes.Remove(i);
                // A name with no matching method is skipped silently here; Unity logs an error
                // that the method couldn't be called.
                Send(i.mb, i.name);
            }
        }

        static void RunStarts()
        {
            while (toStart.Count > 0)
            {
                MonoBehaviour[] list = toStart.ToArray();
                toStart.Clear();
                foreach (MonoBehaviour mb in list)
                    if (mb.live && !mb.started && !mb.destroyed)
                    {
                        mb.started = true;
                        Send(mb, "Start");
                    }
            }
        }

        static void Call(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed) Send(mb, name);
        }

        // One frame: Start, typed input, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, Destroy, scene load.
        public static void Step(float seconds = 1f / 30f)
        {
            // No FixedUpdate, physics step or collision message runs in a frame here, unlike
            // Unity; deltaTime is the fixed argument, and realtimeSinceStartup advances by it
            // instead of by the wall clock.
            inFrame = true;
            frame++;
            Time.deltaTime = seconds;
            Time.time += seconds;
            Time.realtimeSinceStartup += seconds;
            RunStarts();
            Action[] actions = inputs.ToArray();
            inputs.Clear();
            foreach (Action a in actions)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            RunStarts();
            Call("Update");
            RunInvokes();
            RunCoroutines(false);
            Call("LateUpdate");
            DrawGui();
            RunCoroutines(true);
            Input.keyDown = Input.keyUp = KeyCode.None;
            // Deferred Destroy calls take effect only here, so objects destroyed in this frame
            // still get OnGUI and their end-of-frame coroutine steps; Unity finishes them before
            // rendering, so before OnGUI.
            while (toDestroy.Count > 0)
            {
                Object[] list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            Compact();
            inFrame = false;
            if (pendingScene != null && frame >= pendingFrame)
            {
                string name = pendingScene;
                pendingScene = null;
                DoLoad(name);
            }
        }

        // A clicked button answers true once, to its own call in the OnGUI of the next frame.
        static void DrawGui()
        {
            // Each live, started behaviour gets one OnGUI call a frame here; Unity calls OnGUI at
            // least twice a frame, for layout and repaint, and once more for each input event.
            drawing = new List<GuiButton>();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed) Send(drawer = mb, "OnGUI");
            (guiButtons, drawing, drawer, pressedButton) = (drawing, null, null, null);
        }

        internal static bool DrawButton(Rect rect, string label)
        {
            if (drawing == null) return false;
            drawing.Add(new GuiButton { owner = drawer.gameObject, rect = rect, label = label });
            if (pressedButton == null || pressedButton.owner != drawer.gameObject || pressedButton.label != label) return false;
            pressedButton = null;
            return true;
        }

        static GuiButton GuiTarget(string s)
        {
            if (int.TryParse(s, out int n)) return n > listing.Count && n <= listing.Count + listedButtons.Count ? listedButtons[n - listing.Count - 1] : null;
            return guiButtons.FirstOrDefault(b => b.label == s);
        }

        internal static void Quit()
        {
            // Quit only sends OnApplicationQuit and stops Run and the waiting loops from stepping;
            // Unity then disables and destroys the loaded objects, sending OnDisable and
            // OnDestroy, and a built player exits.
            quitting = true;
            Broadcast("OnApplicationQuit", null);
        }

        public static void Run(TextReader input, TextWriter output)
        {
            Out = output;
            quitting = false;
            Step();
            string line;
            while (!quitting && (line = input.ReadLine()) != null) Command(line.Trim());
        }

        static void Frame(Action action)
        {
            inputs.Add(action);
            Step();
        }

        static void Command(string line)
        {
            string[] w = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return;
            string rest = w.Length > 1 ? w[1].Trim() : "";
            string[] args = rest.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            GameObject a, b;
            switch (w[0])
            {
                case "screen":
                    PrintScreen();
                    break;
                case "click":
                    GuiButton button = GuiTarget(rest);
                    if (button != null) { Frame(() => pressedButton = button); break; }
                    if ((a = Target(rest)) == null) break;
                    if (a.components.Any(c => c is Collider k && !k.enabled)) { Out.WriteLine("not clickable: " + rest); break; }
                    IClickable[] clicks = a.components.OfType<IClickable>().ToArray();
                    Frame(() => { Press(a); if (clicks.Length == 0) SendAll(a, "OnMouseDown"); });
                    Frame(() =>
                    {
                        Input.mouseHeld = false;
                        foreach (IClickable c in clicks) c.Click();
                        if (clicks.Length > 0) return;
                        SendAll(a, "OnMouseUp");
                        SendAll(a, "OnMouseUpAsButton");
                    });
                    break;
                case "drag":
                    // A last word that is a number is the seconds the button is held on the second object.
                    string[] to = args.Length < 2 ? args : args[1].Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                    float held = 0;
                    if (to.Length > 1 && float.TryParse(to[1], NumberStyles.Float, CultureInfo.InvariantCulture, out held)) args[1] = to[0];
                    if (args.Length < 2 || (a = Target(args[0])) == null || (b = Target(args[1])) == null) break;
                    Frame(() => { Press(a); SendAll(a, "OnMouseDown"); });
                    Frame(() => { Press(b); SendAll(b, "OnMouseEnter"); });
                    for (int i = 0; i < Math.Round(held * 30) && !quitting; i++) Step();
                    Frame(() => { Input.mouseHeld = false; SendAll(a, "OnMouseUp"); });
                    break;
                case "key":
                    if (!Enum.TryParse(rest, true, out KeyCode key)) { Out.WriteLine("unknown key: " + rest); break; }
                    Frame(() => Input.keyDown = key);
                    Frame(() => Input.keyUp = key);
                    break;
                case "type":
                    if (args.Length < 1 || (a = Target(args[0])) == null) break;
                    string text = args.Length > 1 ? args[1] : "";
                    Frame(() => { foreach (ITypeable t in a.components.OfType<ITypeable>().ToArray()) t.Type(text); });
                    break;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) { Out.WriteLine("wait <seconds>"); break; }
                    for (int i = 0; i < Math.Round(seconds * 30) && !quitting; i++) Step();
                    break;
                case "pause":
                case "resume":
                    bool paused = w[0] == "pause";
                    Frame(() => Broadcast("OnApplicationPause", paused));
                    break;
                case "load":
                    if (!scenes.ContainsKey(rest)) { Out.WriteLine("no scene: " + rest); break; }
                    Frame(() => LoadScene(rest));
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    Out.WriteLine("unknown command: " + w[0]);
                    break;
            }
        }

        static void Press(GameObject go)
        {
            Input.mouseHeld = true;
            Input.mousePosition = go.transform.position;
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            if (go.destroyed || !go.active) yield break;
            yield return go;
            foreach (Transform t in go.transform.children.ToArray())
                foreach (GameObject g in Tree(t.gameObject)) yield return g;
        }

        static IEnumerable<GameObject> Ordered()
        {
            return objects.ToArray().Where(g => g.transform.parent == null).SelectMany(Tree);
        }

        static string PathOf(GameObject go)
        {
            Transform p = go.transform.parent;
            return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
        }

        internal static bool Matches(GameObject go, string name)
        {
            return go.name == name || name.Contains('/') && ("/" + PathOf(go)).EndsWith("/" + name.TrimStart('/'));
        }

        static string Describe(GameObject go)
        {
            // A hidden renderer hides what the object shows; a disabled collider takes no clicks.
            if (go.components.Any(c => c is Renderer r && !r.enabled)) return null;
            string[] texts = go.components.OfType<IScreenDescribed>().Select(c => c.ScreenDescription).Where(s => !string.IsNullOrEmpty(s)).ToArray();
            bool click = !go.components.Any(c => c is Collider k && !k.enabled) && go.components.Any(c => c is IClickable || c is MonoBehaviour && (Method(c.GetType(), "OnMouseDown") != null || Method(c.GetType(), "OnMouseUpAsButton") != null));
            if (texts.Length == 0 && !click) return null;
            return string.Join(" | ", texts) + (click ? " [click]" : "");
        }

        static void PrintScreen()
        {
            listing = new List<GameObject>();
            foreach (GameObject go in Ordered())
            {
                string d = Describe(go);
                if (d == null) continue;
                listing.Add(go);
                Vector3 p = go.transform.position;
                Out.WriteLine("{0} {1} ({2}, {3}) {4}", listing.Count, PathOf(go), (int)Math.Round(p.x), (int)Math.Round(p.y), d.Replace("\n", "\\n"));
            }
            listedButtons = guiButtons.Where(b => !b.owner.destroyed && b.owner.activeInHierarchy).ToList();
            for (int i = 0; i < listedButtons.Count; i++)
                Out.WriteLine("{0} {1} ({2}, {3}) {4} [click]", listing.Count + i + 1, PathOf(listedButtons[i].owner), (int)listedButtons[i].rect.x, (int)listedButtons[i].rect.y, listedButtons[i].label);
        }

        static GameObject Target(string s)
        {
            GameObject go = int.TryParse(s, out int n) && n >= 1 && n <= listing.Count
                ? listing[n - 1]
                : Ordered().Where(g => Describe(g) != null).Concat(Ordered()).FirstOrDefault(g => Matches(g, s));
            if (go == null || go.destroyed || !go.activeInHierarchy)
            {
                Out.WriteLine("no object: " + s);
                return null;
            }
            return go;
        }

        public static void Reset()
        {
            inFrame = true;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            toStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            inputs.Clear();
            loads.Clear();
            scenes.Clear();
            sceneNames.Clear();
            SceneManager.loaded = null;
            prefabs.Clear();
            templates.Clear();
            keepNull.Clear();
            listing.Clear();
            guiButtons.Clear();
            listedButtons.Clear();
            pressedButton = null;
            building = null;
            pendingScene = null;
            inFrame = quitting = false;
            frame = 0;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
            Random.InitState(0);
            Input.mouseHeld = false;
            Input.keyDown = Input.keyUp = KeyCode.None;
            Input.mousePosition = Vector3.zero;
            Application.loadedLevelName = null;
            Application.loadedLevel = 0;
            Out = Console.Out;
        }
    }
}
