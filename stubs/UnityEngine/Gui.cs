// Stand-in for Unity's immediate-mode GUI and input: GUI, Graphics.DrawTexture, Event, Input,
// textures, materials and fonts. Nothing is rendered: each draw of the repaint pass is recorded
// in Host.Drawn with the name of the object whose OnGUI drew it. Left out: GUILayout, skins,
// text measuring, real images, keyboard events in OnGUI, multi-touch beyond one finger.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a draw only while Event.current is a repaint event, tagged with the caller name the
    /// host puts in GUI.sCaller and with GUI.color's alpha; Input double-buffers keys and touches,
    /// so each one added before BeginFrame is seen for one frame.
    /// </summary>
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, Repaint, Layout, Used }

    public class Event
    {
        public static Event current;

        public EventType type;
        public Vector2 mousePosition;
        public int button;

        public void Use()
        {
            type = EventType.Used;
        }
    }

    public class GUIContent
    {
        public static GUIContent none = new GUIContent("");

        public string text;

        public GUIContent(string _text)
        {
            text = _text;
        }
    }

    public class GUIStyle
    {
        public Font font;
    }

    public static class GUI
    {
        public static int depth;
        public static Color color = Color.white;
        internal static string sCaller;

        static void Record(string _kind, Rect _rect, string _content, Rect _texCoords = default(Rect))
        {
            // An empty rect shows nothing, so it is not recorded.
            if (Event.current != null && Event.current.type == EventType.Repaint && _rect.width != 0 && _rect.height != 0)
                Host.Drawn.Add(new Drawing { Object = sCaller, Kind = _kind, Rect = _rect, Content = _content, Alpha = color.a, TexCoords = _texCoords });
        }

        public static void Label(Rect _rect, string _text)
        {
            Record("label", _rect, _text);
        }

        public static void Label(Rect _rect, string _text, GUIStyle _style)
        {
            Record("label", _rect, _text);
        }

        public static void Box(Rect _rect, GUIContent _content)
        {
            Record("box", _rect, _content.text);
        }

        public static void Box(Rect _rect, string _text)
        {
            Record("box", _rect, _text);
        }

        public static void DrawTexture(Rect _rect, Texture _texture)
        {
            Record("texture", _rect, _texture == null ? "" : _texture.name);
        }

        public static void DrawTextureWithTexCoords(Rect _rect, Texture _texture, Rect _texCoords)
        {
            Record("texture", _rect, _texture == null ? "" : _texture.name, _texCoords);
        }
    }

    public static class Graphics
    {
        public static void DrawTexture(Rect _rect, Texture _texture, Material _mat)
        {
            GUI.DrawTexture(_rect, _texture);
        }

        /// <summary>
        /// Unlike Unity, the source rect, the four borders and the material are ignored, so no
        /// sub-image or nine-slice is recorded.
        /// </summary>
        public static void DrawTexture(Rect _rect, Texture _texture, Rect _source, int _l, int _r, int _t, int _b, Material _mat)
        {
            GUI.DrawTexture(_rect, _texture);
        }

        public static void DrawTexture(Rect _rect, Texture _texture, Rect _source, int _l, int _r, int _t, int _b, Color _color, Material _mat)
        {
            GUI.DrawTexture(_rect, _texture);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int _width, int _height)
        {
            width = _width;
            height = _height;
        }
    }

    public class Font : Object
    {
    }

    public class Material : Object
    {
        Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> mScales = new Dictionary<string, Vector2>();

        public Color color = Color.white;
        public int renderQueue = 2000;

        public void SetTextureOffset(string _name, Vector2 _offset) { mOffsets[_name] = _offset; }
        public Vector2 GetTextureOffset(string _name) { Vector2 v; return mOffsets.TryGetValue(_name, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string _name, Vector2 _scale) { mScales[_name] = _scale; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { None, Escape, Menu }

    public static class Input
    {
        static List<Touch> sNextTouches = new List<Touch>();
        static List<KeyCode> sNextKeys = new List<KeyCode>();
        static List<KeyCode> sKeys = new List<KeyCode>();

        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];

        public static bool GetKeyDown(KeyCode _key)
        {
            return sKeys.Contains(_key);
        }

        internal static void AddTouch(Vector2 _screenPos)
        {
            // Only phase Began is ever set here, while a Unity touch stays listed and changes
            // phase until it ends.
            sNextTouches.Add(new Touch { position = _screenPos, phase = TouchPhase.Began });
        }

        internal static void AddKey(KeyCode _key)
        {
            sNextKeys.Add(_key);
        }

        internal static void BeginFrame()
        {
            touches = sNextTouches.ToArray();
            sNextTouches.Clear();
            sKeys = sNextKeys;
            sNextKeys = new List<KeyCode>();
        }

        internal static void EndFrame()
        {
            touches = new Touch[0];
            sKeys.Clear();
        }

        internal static void Clear()
        {
            BeginFrame();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }
}
