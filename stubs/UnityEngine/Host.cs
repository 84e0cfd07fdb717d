// Stand-in for the Unity player loop. The host program (the example, or a test) registers scene
// builders, runs frames one at a time with a fixed step and hands in the player's input; the loop
// delivers the script messages the way Unity 3/4 does. Left out: FixedUpdate, coroutines, the
// editor, threading, real rendering (the last repaint's draws are kept as the "screen").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each Frame advances a fixed clock, starts pending behaviours, steps physics, sends Update,
    /// advances animations, sends LateUpdate, runs OnGUI once per queued mouse event and then once
    /// for a repaint, advances audio, and finally carries out due destroys and finishes scene
    /// loads. Messages are found by reflection and cached per type and name; an exception thrown
    /// inside one is logged and, with ThrowErrors set, rethrown.
    /// </summary>
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        static List<GameObject> sObjects = new List<GameObject>();
        static Dictionary<Object, float> sDestroyQueue = new Dictionary<Object, float>();
        static Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        static List<AsyncOperation> sLoads = new List<AsyncOperation>();
        static List<Event> sEvents = new List<Event>();
        static bool sMouseHeld;
        static Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The draws of the last repaint pass: what a player would see.</summary>
        public static List<Drawing> Drawn = new List<Drawing>();

        /// <summary>Application.Quit and OpenURL are told here; the example prints them.</summary>
        public static Action<string> Told = _s => Print(_s);

        /// <summary>Every line logged or told since the last Reset.</summary>
        public static List<string> Log = new List<string>();

        /// <summary>Where log lines go besides Log; the example prints them.</summary>
        public static Action<string> Output = _s => { };

        internal static void Print(string _line)
        {
            Log.Add(_line);
            Output(_line);
        }

        public static bool QuitRequested;

        /// <summary>Builds the scene of that name; "*" builds any name without its own builder.</summary>
        public static void RegisterScene(string _name, Action _builder)
        {
            sScenes[_name] = _builder;
        }

        /// <summary>Forgets every object and all input and restarts the clock (tests start here).</summary>
        public static void Reset()
        {
            foreach (GameObject go in sObjects.ToArray())
                go.mDestroyed = true;
            foreach (MonoBehaviour b in sObjects.SelectMany(_g => _g.mComponents).OfType<MonoBehaviour>())
                b.mDestroyed = true;
            sObjects.Clear();
            sDestroyQueue.Clear();
            sLoads.Clear();
            sEvents.Clear();
            sMouseHeld = false;
            Input.Clear();
            Drawn.Clear();
            Log.Clear();
            PlayerPrefs.sValues = null;
            QuitRequested = false;
            Time.time = 0f;
            Time.timeScale = 1f;
            Application.loadedLevelName = "";
            NotificationServices.CancelAllLocalNotifications();
        }

        /// <summary>Starts the first scene, as the player opens its startup scene.</summary>
        public static void LoadScene(string _name)
        {
            Application.loadedLevelName = _name;
            Build(_name);
        }

        static void Build(string _name)
        {
            Action builder;
            if (sScenes.TryGetValue(_name, out builder) || sScenes.TryGetValue("*", out builder))
                builder();
            else
                Debug.LogError("Level '" + _name + "' (-1) couldn't be loaded");
        }

        public static IEnumerable<GameObject> LiveObjects()
        {
            return sObjects.Where(_g => !_g.mDestroyed).ToArray();
        }

        internal static void Register(GameObject _go)
        {
            sObjects.Add(_go);
        }

        // --- input -------------------------------------------------------------------------

        public static void MouseDown(Vector2 _guiPos)
        {
            sMouseHeld = true;
            Queue(EventType.MouseDown, _guiPos);
        }

        public static void MouseMove(Vector2 _guiPos)
        {
            Queue(sMouseHeld ? EventType.MouseDrag : EventType.MouseMove, _guiPos);
        }

        public static void MouseUp(Vector2 _guiPos)
        {
            sMouseHeld = false;
            Queue(EventType.MouseUp, _guiPos);
        }

        /// <summary>A touch that begins on the next frame, at a GUI point.</summary>
        public static void Touch(Vector2 _guiPos)
        {
            Input.AddTouch(new Vector2(_guiPos.x, Screen.height - _guiPos.y));
        }

        public static void Key(KeyCode _key)
        {
            Input.AddKey(_key);
        }

        static void Queue(EventType _type, Vector2 _guiPos)
        {
            sEvents.Add(new Event { type = _type, mousePosition = _guiPos });
        }

        /// <summary>OnApplicationPause to every behaviour, as when the app goes to the background.</summary>
        public static void Pause(bool _pause)
        {
            foreach (MonoBehaviour b in Behaviours(true))
                Call(b, "OnApplicationPause", _pause);
        }

        // --- frames ------------------------------------------------------------------------

        public static void Run(float _seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(_seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        public static void Frame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            // Unlike Unity, realtimeSinceStartup and deltaTime come from the fixed step, not from
            // wall-clock time.
            Time.realtimeSinceStartup += FrameTime;
            Input.BeginFrame();

            StartPending();
            Physics.Step(Time.deltaTime);
            foreach (MonoBehaviour b in Behaviours(false))
                Call(b, "Update", null);
            foreach (Animation a in Components<Animation>())
                a.Advance(Time.deltaTime);
            foreach (MonoBehaviour b in Behaviours(false))
                Call(b, "LateUpdate", null);
            Gui();
            foreach (AudioSource s in Components<AudioSource>())
                s.Advance(FrameTime);

            Input.EndFrame();
            EndOfFrame();
        }

        static void StartPending()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                MonoBehaviour[] pending = Behaviours(true).Where(_b => !_b.mStarted && _b.enabled).ToArray();
                if (pending.Length == 0)
                    return;
                foreach (MonoBehaviour b in pending)
                {
                    if (b.mStarted || b.mDestroyed)
                        continue;
                    b.mStarted = true;
                    Call(b, "Start", null);
                }
            }
        }

        static void Gui()
        {
            List<Event> events = sEvents;
            sEvents = new List<Event>();
            foreach (Event e in events)
            {
                // Input.mousePosition changes only when a mouse event is processed, flipped to a
                // bottom-left origin; in Unity it follows the pointer every frame.
                Input.mousePosition = new Vector3(e.mousePosition.x, Screen.height - e.mousePosition.y, 0);
                Event.current = e;
                foreach (MonoBehaviour b in GuiBehaviours().OrderBy(_b => _b.mGuiDepth).ToArray())
                    CallGui(b);
            }

            Drawn.Clear();
            Event.current = new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
            foreach (MonoBehaviour b in GuiBehaviours().OrderByDescending(_b => _b.mGuiDepth).ToArray())
                CallGui(b);
            Event.current = null;
        }

        static IEnumerable<MonoBehaviour> GuiBehaviours()
        {
            return Behaviours(false).Where(_b => Method(_b.GetType(), "OnGUI") != null);
        }

        static void CallGui(MonoBehaviour _b)
        {
            if (_b.mDestroyed || !_b.enabled || !_b.gameObject.activeInHierarchy)
                return;
            GUI.depth = _b.mGuiDepth;
            GUI.color = Color.white;
            GUI.sCaller = _b.name;
            Call(_b, "OnGUI", null);
            _b.mGuiDepth = GUI.depth;
        }

        static void EndOfFrame()
        {
            foreach (KeyValuePair<Object, float> pair in sDestroyQueue.ToArray())
            {
                if (pair.Value <= Time.time)
                {
                    sDestroyQueue.Remove(pair.Key);
                    DestroyNow(pair.Key);
                }
            }

            foreach (AsyncOperation op in sLoads.ToArray())
            {
                op.mFrames++;
                // A load takes three frames here: progress goes 0.3, 0.6, then 0.9 and jumps to 1
                // once the scene is built, while Unity's timing depends on the real load.
                op.progress = Mathf.Min(0.9f, op.mFrames * 0.3f);
                if (op.mFrames < 3)
                    continue;
                sLoads.Remove(op);
                LoadNow(op.mScene);
                op.progress = 1f;
                op.isDone = true;
            }
            sObjects.RemoveAll(_g => _g.mDestroyed);
        }

        internal static AsyncOperation BeginLoad(string _scene)
        {
            Debug.Log("Loading level " + _scene);
            AsyncOperation op = new AsyncOperation { mScene = _scene };
            sLoads.Add(op);
            return op;
        }

        static void LoadNow(string _scene)
        {
            foreach (GameObject go in LiveObjects().Where(_g => _g.transform.parent == null && !_g.mKeepOnLoad))
                DestroyNow(go);
            sObjects.RemoveAll(_g => _g.mDestroyed);
            Application.loadedLevelName = _scene;
            Build(_scene);
        }

        // --- messages ----------------------------------------------------------------------

        static IEnumerable<MonoBehaviour> Behaviours(bool _evenUnstarted)
        {
            return sObjects.ToArray()
                .Where(_g => _g.activeInHierarchy)
                .SelectMany(_g => _g.mComponents.ToArray())
                .OfType<MonoBehaviour>()
                .Where(_b => !_b.mDestroyed && _b.enabled && (_evenUnstarted || _b.mStarted));
        }

        static IEnumerable<T> Components<T>() where T : Component
        {
            return sObjects.ToArray().Where(_g => _g.activeInHierarchy)
                .SelectMany(_g => _g.mComponents.ToArray()).OfType<T>().Where(_c => !_c.mDestroyed);
        }

        /// <summary>The most derived declaration of a message, of any visibility.</summary>
        static MethodInfo Method(Type _type, string _name)
        {
            MethodInfo found;
            if (sMethods.TryGetValue((_type, _name), out found))
                return found;
            for (Type t = _type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(_m => _m.Name == _name && _m.GetParameters().Length <= 1);
                if (found != null)
                    break;
            }
            sMethods[(_type, _name)] = found;
            return found;
        }

        internal static bool Call(MonoBehaviour _b, string _name, object _arg)
        {
            if (_b.mDestroyed)
                return false;
            MethodInfo m = Method(_b.GetType(), _name);
            if (m == null)
                return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { _arg };
            try
            {
                m.Invoke(_b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + _b.GetType().Name + "." + _name + "\n" + e.InnerException.StackTrace);
                if (ThrowErrors)
                    throw e.InnerException;
            }
            return true;
        }

        /// <summary>Tests set this so that an exception in a script fails them.</summary>
        public static bool ThrowErrors;

        internal static void Added(Component _c)
        {
            MonoBehaviour b = _c as MonoBehaviour;
            if (b != null && _c.gameObject.activeInHierarchy && !Prefab.sBuilding)
                Wake(b);
        }

        static void Wake(MonoBehaviour _b)
        {
            if (!_b.mAwoken)
            {
                _b.mAwoken = true;
                Call(_b, "Awake", null);
            }
            if (_b.enabled && !_b.mDestroyed)
                Call(_b, "OnEnable", null);
        }

        /// <summary>Runs a change of active flags or parents, then Awake/OnEnable or OnDisable
        /// for the behaviours whose object became active or inactive in the scene.</summary>
        internal static void ChangeActivation(GameObject _go, Action _change)
        {
            Transform root = _go.transform;
            List<MonoBehaviour> all = Subtree(root).SelectMany(_g => _g.mComponents).OfType<MonoBehaviour>().ToList();
            Dictionary<MonoBehaviour, bool> before = all.ToDictionary(_b => _b, _b => _b.gameObject.activeInHierarchy);
            _change();
            if (Prefab.sBuilding)
                return;
            foreach (MonoBehaviour b in all)
            {
                bool now = b.gameObject.activeInHierarchy;
                if (now && !before[b])
                    Wake(b);
                else if (!now && before[b] && b.enabled && b.mAwoken)
                    Call(b, "OnDisable", null);
            }
        }

        internal static void ActivateBuilt(GameObject _root)
        {
            foreach (MonoBehaviour b in Subtree(_root.transform).Where(_g => _g.activeInHierarchy)
                .SelectMany(_g => _g.mComponents.ToArray()).OfType<MonoBehaviour>())
                Wake(b);
        }

        static IEnumerable<GameObject> Subtree(Transform _t)
        {
            yield return _t.gameObject;
            foreach (Transform c in _t.mChildren.ToArray())
                foreach (GameObject g in Subtree(c))
                    yield return g;
        }

        internal static void EnabledChanged(Behaviour _b)
        {
            MonoBehaviour mb = _b as MonoBehaviour;
            if (mb == null || !mb.mAwoken || !mb.gameObject.activeInHierarchy)
                return;
            Call(mb, _b.enabled ? "OnEnable" : "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object _o, float _time)
        {
            sDestroyQueue[_o] = _time;
        }

        internal static void DestroyNow(Object _o)
        {
            if (_o == null)
                return;
            GameObject go = _o as GameObject;
            if (go != null)
            {
                foreach (GameObject g in Subtree(go.transform).Reverse().ToArray())
                {
                    foreach (Component c in g.mComponents.ToArray())
                        DestroyComponent(c);
                    g.mDestroyed = true;
                }
                if (go.transform.parent != null)
                    go.transform.parent.mChildren.Remove(go.transform);
                return;
            }
            Component comp = _o as Component;
            if (comp != null)
            {
                DestroyComponent(comp);
                comp.gameObject.mComponents.Remove(comp);
                return;
            }
            _o.mDestroyed = true;
        }

        static void DestroyComponent(Component _c)
        {
            MonoBehaviour b = _c as MonoBehaviour;
            if (b != null && b.mAwoken && !b.mDestroyed)
            {
                if (b.enabled && b.gameObject.activeInHierarchy)
                    Call(b, "OnDisable", null);
                Call(b, "OnDestroy", null);
            }
            _c.mDestroyed = true;
        }
    }

    /// <summary>One draw of the last repaint: who drew it, what, and where (GUI coordinates).</summary>
    public class Drawing
    {
        public string Object;
        public string Kind;
        public Rect Rect;
        public string Content;
        public float Alpha;
        /// <summary>The part of the texture sampled, for a draw with texture coordinates.</summary>
        public Rect TexCoords;
    }
}
