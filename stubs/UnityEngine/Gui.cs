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
        static int aimed = -1;
        static List<KeyValuePair<Rect, Matrix4x4>> controls = new List<KeyValuePair<Rect, Matrix4x4>>();
        static List<KeyValuePair<Rect, Matrix4x4>> lastControls = controls;

        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static bool changed;
        /// <summary>
        /// depth is never read in this stub, so scripts draw and take taps in behaviour order,
        /// while Unity orders the OnGUI of separate scripts by it.
        /// </summary>
        public static int depth;

        public static GUISkin skin
        {
            get { return current ?? defaultSkin; }
            set { current = value; }
        }

        internal static void BeginFrame()
        {
            drawing = new List<string>();
            controls = new List<KeyValuePair<Rect, Matrix4x4>>();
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
            lastControls = controls;
            tap = null;
            aimed = -1;
        }

        static void Record(string kind, string text, GUIStyle style, Rect position)
        {
            string quoted = text == null ? "" : " \"" + text.Replace("\n", "\\n") + "\"";
            drawing.Add(kind + quoted + (style == null ? "" : " " + style.name) + " " + position);
        }

        static Vector2 Local(Matrix4x4 inverse, Vector2 point)
        {
            return inverse.MultiplyPoint(new Vector3(point.x, point.y, 0f));
        }

        static bool Takes(ref Vector2? point, Rect position)
        {
            Matrix4x4 inverse = matrix.inverse;
            controls.Add(new KeyValuePair<Rect, Matrix4x4>(enabled ? position : new Rect(), inverse));
            if (point == null || !enabled || !position.Contains(Local(inverse, point.Value)) || (aimed >= 0 && aimed != controls.Count - 1))
            {
                return false;
            }
            point = null;
            return true;
        }

        // A tap goes to the first enabled control whose rect holds it, unless a later one's rect
        // starts right at the tap (where two buttons overlap, the one aimed at by its corner),
        // as laid out in the frame before.
        internal static void Aim(Vector2 point)
        {
            tap = point;
            aimed = -1;
            for (int i = lastControls.Count - 1; i >= 0; i--)
            {
                Vector2 p = Local(lastControls[i].Value, point);
                Rect r = lastControls[i].Key;
                if (r.Contains(p) && (aimed < 0 || (Mathf.Abs(p.x - r.x) < 0.5f && Mathf.Abs(p.y - r.y) < 0.5f)))
                {
                    aimed = i;
                }
            }
        }

        internal static string Describe(Texture image)
        {
            return image == null ? "null" : string.IsNullOrEmpty(image.name) ? image.width + "x" + image.height : image.name;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Vector3 origin = matrix.MultiplyPoint(Vector3.zero);
            Vector3 right = matrix.MultiplyPoint(new Vector3(1f, 0f, 0f)) - origin;
            float angle = Mathf.Rad2Deg * (float)System.Math.Atan2(right.y, right.x);
            string turned = Mathf.Abs(angle) > 0.01f ? " rotated " + angle.ToString("0.##", CultureInfo.InvariantCulture) : "";
            drawing.Add("texture " + Describe(image) + " " + position + turned);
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
            bool held = hold != null && enabled && position.Contains(Local(matrix.inverse, hold.Value));
            if (held)
            {
                hold = null;
            }
            return Takes(ref tap, position) | held;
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
            // This stub draws nothing, records nothing and never flips the value, unlike Unity,
            // which lays out a toggle and returns the flipped value when it is clicked.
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
