// Stand-in for the Unity engine's immediate-mode GUI. Nothing is rasterised: each frame records
// what was drawn, and a tap from the session is taken by the first enabled control whose rect
// holds it (the tap in screen pixels, brought into GUI space through the inverse of GUI.matrix).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public string name = "";
        public float fixedWidth;
        public float fixedHeight;
        public GUIStyleState normal = new GUIStyleState();

        public static implicit operator GUIStyle(string styleName)
        {
            return GUI.skin.GetStyle(styleName);
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle[] customStyles = new GUIStyle[0];

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s = customStyles.FirstOrDefault(c => c.name == styleName);
            if (s == null)
            {
                Debug.LogError("Unable to find style '" + styleName + "' in skin '" + name + "'");
                s = new GUIStyle { name = styleName };
            }
            return s;
        }
    }

    public class GUIContent
    {
        public string text = "";

        public static GUIContent none { get { return new GUIContent(); } }
    }

    public static class GUI
    {
        static readonly GUISkin defaultSkin = new GUISkin { name = "default" };
        static GUISkin current;
        static List<string> drawing = new List<string>();
        internal static List<string> drawn = new List<string>();
        internal static Vector2? tap;
        internal static Vector2? hold;

        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static bool changed;
        public static int depth;

        public static GUISkin skin
        {
            get { return current ?? defaultSkin; }
            set { current = value; }
        }

        internal static void BeginFrame()
        {
            drawing = new List<string>();
        }

        internal static bool Reset()
        {
            matrix = Matrix4x4.identity;
            color = Color.white;
            contentColor = Color.white;
            enabled = true;
            changed = false;
            current = null;
            return true;
        }

        internal static void EndFrame()
        {
            drawn = drawing;
            drawing.Add("gl line vertices " + Host.lineVertices);
            tap = null;
        }

        static void Record(string kind, string text, GUIStyle style, Rect position)
        {
            string quoted = text == null ? "" : " \"" + text.Replace("\n", "\\n") + "\"";
            drawing.Add(kind + quoted + (style == null ? "" : " " + style.name) + " " + position);
        }

        static bool Takes(ref Vector2? point, Rect position)
        {
            if (point == null || !enabled)
            {
                return false;
            }
            Vector3 p = matrix.inverse.MultiplyPoint(new Vector3(point.Value.x, point.Value.y, 0f));
            if (!position.Contains(new Vector2(p.x, p.y)))
            {
                return false;
            }
            point = null;
            return true;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            drawing.Add("texture " + (image == null ? "null" : image.name) + " " + position);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("label", text, style, position);
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            Label(position, content.text, style);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record("button", text, style, position);
            return Takes(ref tap, position);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            return Button(position, content.text, style);
        }

        public static bool RepeatButton(Rect position, string text, GUIStyle style)
        {
            Record("repeatbutton", text, style, position);
            return Takes(ref hold, position) | Takes(ref tap, position);
        }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            Record(value ? "toggle on" : "toggle off", text, style, position);
            if (Takes(ref tap, position))
            {
                changed = true;
                return !value;
            }
            return value;
        }
    }

    public static class GUILayout
    {
        public static bool Toggle(bool value, string text, GUIStyle style)
        {
            return value;
        }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = pivotPoint;
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }

        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 p = pivotPoint;
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, new Vector3(scale.x, scale.y, 1f)) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }
}
