// Stand-in for the Unity engine's runtime services: Time, Screen, Application (scene loading,
// Quit, OpenURL), Debug, Resources (files under Assets/Resources), PlayerPrefs (kept in a file)
// and the prefab loader. Left out: asset bundles, real images and fonts, the player settings,
// platform checks, log stack traces.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime = Host.FrameTime;
        public static float timeScale = 1f;
        public static float realtimeSinceStartup;
    }

    public static class Screen
    {
        /// <summary>
        /// These are public fields that any code can set; in Unity, Screen.width and height are
        /// read-only properties that report the display.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
    }

    public class AsyncOperation
    {
        internal string mScene;
        internal int mFrames;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        public static bool isPlaying
        {
            // Always true in this stub, unlike Unity, where it is false in the editor outside play
            // mode.
            get { return true; }
        }

        /// <summary>Loads over a few frames; the AsyncOperation tells when it is done.</summary>
        public static AsyncOperation LoadLevelAsync(string _name)
        {
            return Host.BeginLoad(_name);
        }

        public static void Quit()
        {
            Host.QuitRequested = true;
            Host.Told("Application.Quit");
        }

        public static void OpenURL(string _url)
        {
            // Only logged here; Unity opens the address in the browser.
            Host.Told("Application.OpenURL " + _url);
        }
    }

    public static class Debug
    {
        public static void Log(object _message)
        {
            Host.Print(Convert.ToString(_message, CultureInfo.InvariantCulture));
        }

        public static void LogWarning(object _message)
        {
            Host.Print("Warning: " + _message);
        }

        public static void LogError(object _message)
        {
            Host.Print("Error: " + _message);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        static Dictionary<string, Texture2D> sTextures = new Dictionary<string, Texture2D>();

        /// <summary>Assets/Resources under the current folder if it has one, else under the
        /// program's folder.</summary>
        public static string Root
        {
            get
            {
                string here = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
                return Directory.Exists(here) ? here : Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
            }
        }

        public static Object Load(string _path)
        {
            string basePath = Path.Combine(Root, _path);
            foreach (string ext in new[] { ".xml", ".txt", ".prefab", ".png", ".jpg" })
            {
                string file = basePath + ext;
                if (!File.Exists(file))
                    continue;
                string name = Path.GetFileName(_path);
                switch (ext)
                {
                    case ".prefab":
                        return new GameObject(XElement.Load(file));
                    case ".png":
                    case ".jpg":
                        return LoadTexture(_path, file);
                    default:
                        return new TextAsset { name = name, text = File.ReadAllText(file) };
                }
            }
            return null;
        }

        static Texture2D LoadTexture(string _path, string _file)
        {
            Texture2D tex;
            if (sTextures.TryGetValue(_path, out tex))
                return tex;
            // Only a PNG header's width and height are read and no pixels are loaded; a JPEG or
            // any other file gets a 64 by 64 texture, unlike Unity, which loads the image at its
            // real size.
            byte[] head = new byte[24];
            using (FileStream fs = File.OpenRead(_file))
                fs.Read(head, 0, head.Length);
            int w = 64, h = 64;
            if (head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
            {
                w = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
                h = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
            }
            tex = new Texture2D(w, h) { name = _path };
            sTextures[_path] = tex;
            return tex;
        }

        /// <summary>
        /// Does nothing in this stub, and the texture stays cached; in Unity this frees the asset's
        /// memory.
        /// </summary>
        public static void UnloadAsset(Object _asset)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Finished at once here; in Unity the unload runs over later frames.
            return new AsyncOperation { isDone = true, progress = 1f };
        }
    }

    /// <summary>Kept in $PLAYERPREFS_FILE, else in the user's config folder; every Set writes
    /// the file.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// All values are kept as text, so GetInt reads a string set by SetString if it parses, and
        /// GetString returns an int's digits; Unity keeps the types apart and gives the default for
        /// a key stored as another type.
        /// </summary>
        internal static Dictionary<string, string> sValues;

        static string FilePath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                if (!string.IsNullOrEmpty(env))
                    return env;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity-standin", "playerprefs.txt");
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                sValues[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
                return sValues;
            }
        }

        static string Escape(string _s)
        {
            return _s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        }

        static string Unescape(string _s)
        {
            return _s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
        }

        static void Set(string _key, string _value)
        {
            Values[_key] = _value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(_p => Escape(_p.Key) + "\t" + Escape(_p.Value)));
        }

        public static bool HasKey(string _key)
        {
            return Values.ContainsKey(_key);
        }

        public static void DeleteKey(string _key)
        {
            if (Values.Remove(_key))
                Save();
        }

        public static void SetInt(string _key, int _value) { Set(_key, _value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string _key, string _value) { Set(_key, _value ?? ""); }

        public static int GetInt(string _key, int _default = 0)
        {
            string v;
            int i;
            return Values.TryGetValue(_key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : _default;
        }

        public static string GetString(string _key, string _default = "")
        {
            string v;
            return Values.TryGetValue(_key, out v) ? v : _default;
        }
    }

    /// <summary>Builds a live hierarchy from a prefab's XML description: nested GameObject
    /// elements (name, position, scale, active, tag, layer), and components as elements named by
    /// type whose attributes set the public field or property of that name.</summary>
    internal static class Prefab
    {
        internal static bool sBuilding;
        static Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

        internal static GameObject Build(XElement _source)
        {
            List<Action> assignments = new List<Action>();
            GameObject root;
            sBuilding = true;
            try
            {
                root = BuildObject(_source, null, assignments);
                foreach (Action a in assignments)
                    a();
            }
            finally
            {
                sBuilding = false;
            }
            Host.ActivateBuilt(root);
            return root;
        }

        static GameObject BuildObject(XElement _e, Transform _parent, List<Action> _assignments)
        {
            GameObject go = new GameObject((string)_e.Attribute("name") ?? "GameObject");
            if (_parent != null)
                go.transform.parent = _parent;
            foreach (XAttribute a in _e.Attributes())
            {
                switch (a.Name.LocalName)
                {
                    case "position": go.transform.localPosition = (Vector3)Parse(typeof(Vector3), a.Value, null); break;
                    case "scale": go.transform.localScale = (Vector3)Parse(typeof(Vector3), a.Value, null); break;
                    case "active": go.SetActive(bool.Parse(a.Value)); break;
                    case "tag": go.tag = a.Value; break;
                    case "layer":
                        int layer;
                        go.layer = int.TryParse(a.Value, out layer) ? layer : LayerMask.NameToLayer(a.Value);
                        break;
                }
            }
            foreach (XElement child in _e.Elements())
            {
                if (child.Name.LocalName == "GameObject")
                {
                    BuildObject(child, go.transform, _assignments);
                    continue;
                }
                Component c = go.AddComponent(FindType(child.Name.LocalName));
                foreach (XAttribute a in child.Attributes())
                {
                    XAttribute attr = a;
                    _assignments.Add(() => Assign(c, attr.Name.LocalName, attr.Value));
                }
            }
            return go;
        }

        static Type FindType(string _name)
        {
            Type t;
            if (!sTypes.TryGetValue(_name, out t))
            {
                t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(_a =>
                {
                    try { return _a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(_x => _x != null).ToArray(); }
                }).FirstOrDefault(_x => _x.Name == _name && typeof(Component).IsAssignableFrom(_x));
                if (t == null)
                    throw new InvalidOperationException("Prefab names an unknown component: " + _name);
                sTypes[_name] = t;
            }
            return t;
        }

        static void Assign(Component _c, string _member, string _value)
        {
            Animation anim = _c as Animation;
            if (anim != null && _member == "clips")
            {
                foreach (string clip in _value.Split(','))
                {
                    string[] parts = clip.Split(':');
                    anim.AddClip(new AnimationClip { name = parts[0].Trim(), length = float.Parse(parts[1], CultureInfo.InvariantCulture),
                        mEndScale = parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : (float?)null }, parts[0].Trim());
                }
                return;
            }
            Type type = _c.GetType();
            FieldInfo field = type.GetField(_member, BindingFlags.Public | BindingFlags.Instance);
            PropertyInfo prop = field == null ? type.GetProperty(_member, BindingFlags.Public | BindingFlags.Instance) : null;
            if (field == null && prop == null)
                throw new InvalidOperationException("Prefab sets an unknown member " + type.Name + "." + _member);
            object value = Parse(field != null ? field.FieldType : prop.PropertyType, _value, _c);
            if (field != null)
                field.SetValue(_c, value);
            else
                prop.SetValue(_c, value);
        }

        static object Parse(Type _type, string _value, Component _owner)
        {
            float[] f = null;
            if (_type == typeof(Rect) || _type == typeof(Vector3) || _type == typeof(Vector2) || _type == typeof(Color))
                f = _value.Split(',').Select(_s => float.Parse(_s, CultureInfo.InvariantCulture)).ToArray();
            if (_type == typeof(string)) return _value.Replace("\\n", "\n");
            if (_type == typeof(int)) return int.Parse(_value, CultureInfo.InvariantCulture);
            if (_type == typeof(float)) return float.Parse(_value, CultureInfo.InvariantCulture);
            if (_type == typeof(bool)) return bool.Parse(_value);
            if (_type.IsEnum) return Enum.Parse(_type, _value, true);
            if (_type == typeof(Rect)) return new Rect(f[0], f[1], f[2], f[3]);
            if (_type == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
            if (_type == typeof(Vector2)) return new Vector2(f[0], f[1]);
            if (_type == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
            if (typeof(Texture).IsAssignableFrom(_type)) return Resources.Load(_value) as Texture;
            Transform target = _value == "." ? _owner.transform : _owner.transform.Find(_value);
            if (target == null)
                throw new InvalidOperationException("Prefab path not found: " + _value);
            if (_type == typeof(GameObject)) return target.gameObject;
            if (typeof(Component).IsAssignableFrom(_type)) return target.gameObject.GetComponent(_type);
            throw new InvalidOperationException("Prefab cannot set a value of type " + _type.Name);
        }
    }
}
