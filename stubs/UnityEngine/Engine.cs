// Stand-in for the Unity engine (UnityEngine: the headless frame loop, lifecycle messages, coroutines, pointer events): headless, no renderer. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static string activeScene = "";
        internal static int frame;
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        internal static void RequestLoad(string name) => pendingScene = name;

        public static void Frame(float deltaTime)
        {
            frame++;
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            bool any;
            do
            {
                any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.awoken && !mb.started && Runs(mb))
                    {
                        mb.started = true;
                        any = true;
                        if (Send(mb, "Start") is IEnumerator routine)
                        {
                            StartCoroutine(mb, routine);
                        }
                    }
                }
            }
            while (any);
            PointerPass();
            Broadcast("Update", false);
            RunCoroutines(false);
            LayoutPass();
            GUI.Clear();
            Broadcast("OnPreCull", true);
            // OnGUI is sent once per frame here, after OnPreCull, whereas Unity may call it
            // several times in a frame, once for each GUI event such as layout and repaint.
            Broadcast("OnGUI", false);
            RunCoroutines(true);
            ProcessDestroys();
            Keyboard.current?.EndFrame();
            Mouse.current?.EndFrame();
            Touchscreen.current?.EndFrame();
        }

        public static void Reset()
        {
            foreach (GameObject root in GetRootObjects())
            {
                DestroyNow(root);
            }
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            activeScene = "";
            pendingScene = null;
            frame = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Screen.SetResolution(1920, 1080, true);
            Cursor.visible = true;
            PlayerPrefs.Clear();
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
            Touchscreen.current = null;
            GUI.Clear();
            GUI.color = Color.white;
            Application.ResetState();
        }

        public static List<GameObject> GetRootObjects() => objects.Where(o => !o.destroyed && o.tr.parentT is null).ToList();

        public static void SetApplicationFocus(bool focus)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.awoken && Runs(mb))
                {
                    Send(mb, "OnApplicationFocus", focus);
                }
            }
        }

        private static void LoadNow(string name)
        {
            foreach (GameObject root in GetRootObjects())
            {
                if (root.sceneName != DontDestroyScene)
                {
                    DestroyNow(root);
                }
            }
            activeScene = name;
            // A name with no registered builder still destroys the old scene's objects and becomes
            // the active scene, left empty. Unity instead logs an error for a scene it cannot load
            // and keeps the current scene.
            if (builders.TryGetValue(name, out Action builder))
            {
                builder();
            }
        }

        // ---- lifecycle ----

        private static List<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        private static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.go.activeInHierarchy;

        private static void Broadcast(string message, bool cameraOnly)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started && Runs(mb) && (!cameraOnly || mb.go.GetComponent<Camera>() != null))
                {
                    Send(mb, message);
                }
            }
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            MethodInfo m = null;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1);
            }
            messages[(type, name)] = m;
            return m;
        }

        internal static object Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != args.Length)
            {
                return null;
            }
            try
            {
                return m.Invoke(mb, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return null;
        }

        internal static void LogException(Exception e) =>
            Debug.Emit(LogType.Error, $"{e.GetType().Name}: {e.Message}", e.StackTrace ?? "");

        internal static void Awake(MonoBehaviour mb)
        {
            if (!mb.awoken && !mb.destroyed)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
        }

        internal static void WakeTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && go.activeInHierarchy)
                {
                    Awake(mb);
                }
            }
            foreach (Transform child in go.tr.children.ToArray())
            {
                WakeTree(child.go);
            }
        }

        /// <summary>
        /// Activation only runs Awake on the subtree, and deactivation only stops its coroutines.
        /// No OnEnable or OnDisable is sent here, whereas Unity sends them to each enabled
        /// behaviour whose object changes activity.
        /// </summary>
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                WakeTree(go);
            }
            else if (wasActive && !now)
            {
                foreach (GameObject o in Subtree(go))
                {
                    foreach (Component c in o.components)
                    {
                        if (c is MonoBehaviour mb)
                        {
                            StopCoroutines(mb);
                        }
                    }
                }
            }
        }

        private static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
            {
                list.AddRange(list[i].tr.children.Select(t => t.go));
            }
            return list;
        }

        internal static IEnumerable<T> FindAll<T>() where T : Object
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    yield return g;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T t && !c.destroyed)
                    {
                        yield return t;
                    }
                }
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj)
        {
            if (!(obj is null) && !obj.destroyed && !obj.dying)
            {
                obj.dying = true;
                pendingDestroy.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> tree = Subtree(go);
                    foreach (GameObject o in tree)
                    {
                        foreach (Component c in o.components.ToArray())
                        {
                            if (c is MonoBehaviour mb)
                            {
                                Retire(mb);
                            }
                        }
                    }
                    go.tr.parentT?.children.Remove(go.tr);
                    foreach (GameObject o in tree)
                    {
                        o.components.ForEach(c => c.destroyed = true);
                        o.destroyed = true;
                        objects.Remove(o);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour behaviour)
                    {
                        Retire(behaviour);
                    }
                    comp.go.components.Remove(comp);
                    comp.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void Retire(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            if (mb.awoken && !mb.destroyed)
            {
                Send(mb, "OnDestroy");
            }
            StopCoroutines(mb);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    c.done = true;
                }
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.yieldFrame = frame;
                if (y is WaitForSeconds w)
                {
                    c.resumeAt = Time.time + w.seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.done || c.yieldFrame >= frame || (c.wait is WaitForEndOfFrame) != endOfFrame)
            {
                return false;
            }
            switch (c.wait)
            {
                case WaitForSeconds _:
                    return Time.time >= c.resumeAt;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine other:
                    return other.done;
                default:
                    return true;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            bool progress;
            do
            {
                progress = false;
                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (Ready(c, endOfFrame))
                    {
                        progress = true;
                        Step(c);
                    }
                }
            }
            while (progress);
            coroutines.RemoveAll(c => c.done);
        }

        // ---- pointer events ----

        private static void PointerPass()
        {
            Mouse mouse = Mouse.current;
            EventSystem es = FindAll<EventSystem>().FirstOrDefault(e => e.enabled && e.go.components.Any(c => c is BaseInputModule m && m.enabled));
            if (mouse == null || es == null)
            {
                return;
            }
            Vector2 pos = mouse.position.ReadValue();
            var data = new PointerEventData();
            GameObject hit = Raycast(pos);
            GameObject hover = HandlerObject(hit, c => c is IPointerEnterHandler || c is IPointerExitHandler);
            if (hover != es.hovered)
            {
                GameObject old = es.hovered;
                es.hovered = hover;
                Execute<IPointerExitHandler>(old, h => h.OnPointerExit(data));
                Execute<IPointerEnterHandler>(hover, h => h.OnPointerEnter(data));
            }
            // The click fires in the same frame as the press, on whatever is under the pointer
            // then. Unity raises OnPointerClick on release, and only when the pointer is released
            // over the object that got the press.
            if (mouse.leftButton.wasPressedThisFrame)
            {
                Execute<IPointerClickHandler>(HandlerObject(hit, c => c is IPointerClickHandler), h => h.OnPointerClick(data));
            }
        }

        private static GameObject HandlerObject(GameObject hit, Func<Component, bool> handles)
        {
            for (Transform t = hit?.tr; !(t is null); t = t.parentT)
            {
                if (t.go.components.Any(handles))
                {
                    return t.go;
                }
            }
            return null;
        }

        private static void Execute<T>(GameObject target, Action<T> call)
        {
            if (target == null)
            {
                return;
            }
            foreach (Component c in target.components.ToArray())
            {
                if (c is T handler && !c.destroyed && (!(c is Behaviour b) || b.enabled))
                {
                    try
                    {
                        call(handler);
                    }
                    catch (Exception e)
                    {
                        LogException(e);
                    }
                }
            }
        }

        // Topmost hit = last raycastable graphic in depth-first hierarchy order.
        private static GameObject Raycast(Vector2 pos)
        {
            // Canvas sortingOrder and render mode are not consulted, so across canvases the one
            // under the later root in object order wins. Unity ranks raycast hits by canvas
            // sorting layer and order first, so a canvas with sortingOrder 1000 would be topmost
            // there.
            GameObject best = null;
            foreach (GameObject root in GetRootObjects())
            {
                Visit(root.tr, pos, ref best);
            }
            return best;
        }

        private static void Visit(Transform t, Vector2 pos, ref GameObject best)
        {
            GameObject go = t.go;
            if (!go.activeFlag)
            {
                return;
            }
            if (go.components.Any(c => c is Graphic g && g.enabled && g.raycastTarget) && Raycastable(go) && t is RectTransform rt && rt.ContainsScreenPoint(pos))
            {
                best = go;
            }
            foreach (Transform child in t.children)
            {
                Visit(child, pos, ref best);
            }
        }

        private static bool Raycastable(GameObject go)
        {
            for (Transform t = go.tr; !(t is null); t = t.parentT)
            {
                CanvasGroup group = t.go.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                {
                    return false;
                }
                if (t.go.GetComponent<Canvas>() != null)
                {
                    GraphicRaycaster raycaster = t.go.GetComponent<GraphicRaycaster>();
                    return raycaster != null && raycaster.enabled;
                }
            }
            return false;
        }

        // ---- layout ----

        internal static void LayoutPass()
        {
            // Only grid layout groups are arranged, once per frame after Update. Unity's layout
            // rebuild also drives the other layout groups and content size fitters.
            foreach (GridLayoutGroup grid in FindAll<GridLayoutGroup>())
            {
                if (grid.enabled)
                {
                    grid.Arrange();
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
