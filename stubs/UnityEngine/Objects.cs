// Stand-in for the Unity engine's object model: objects, game objects, components, transforms,
// cameras, renderers, meshes, materials and textures. Nothing is drawn on a screen; what the
// scripts compute from these is kept as Unity keeps it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> all = new List<Object>();
        internal bool destroyed;

        public string name { get; set; }

        public Object()
        {
            all.Add(this);
        }

        /// <summary>
        /// Only this conversion treats a destroyed object as false; == and != compare references
        /// here, unlike Unity, where a destroyed object also equals null.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        /// <summary>
        /// Returns every live instance, including assets such as meshes and materials and
        /// components on inactive game objects, unlike Unity, which leaves out assets and inactive
        /// objects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            return all.Where(o => !o.destroyed && type.IsInstanceOfType(o)).ToArray();
        }

        /// <summary>
        /// Destroys at once, removing components, children and the parent link before returning,
        /// unlike Unity, which defers destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            obj.destroyed = true;
            all.Remove(obj);
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Component c in go.components.ToArray())
                {
                    Destroy(c);
                }
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                go.transform.SetParent(null);
                GameObject.list.Remove(go);
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                Behaviour b = comp as Behaviour;
                if (b != null && b.awoken && b.enabled && comp.gameObject.activeInHierarchy)
                {
                    Host.Call(b, "OnDisable");
                }
                if (comp is MonoBehaviour && ((MonoBehaviour)comp).awoken)
                {
                    Host.Call(comp, "OnDestroy");
                }
                comp.gameObject.components.Remove(comp);
            }
        }

        /// <summary>
        /// Accepts only a game object, since anything else fails the cast, and copies its
        /// components but not its children, layer or scale, unlike Unity, which clones the whole
        /// hierarchy and returns the matching component for a component.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    copy.Attach(c.Copy());
                }
            }
            return copy;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    public enum Space
    {
        World,
        Self
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> list = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool activeSelf = true;

        public Transform transform { get; private set; }
        public int layer { get; set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            list.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Matches the whole name only, so a path with slashes finds nothing, unlike Unity, which
        /// walks such a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return list.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return Attach((Component)Activator.CreateInstance(type));
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (Host.loaded && activeInHierarchy)
            {
                Host.Wake(c);
            }
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found) where T : Component
        {
            if (!activeInHierarchy)
            {
                return;
            }
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found);
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            Tree(tree);
            bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
            activeSelf = value;
            for (int i = 0; i < tree.Count; i++)
            {
                if (before[i] != tree[i].activeInHierarchy && Host.loaded)
                {
                    tree[i].Activated(tree[i].activeInHierarchy);
                }
            }
        }

        public void SetActiveRecursively(bool state)
        {
            List<GameObject> tree = new List<GameObject>();
            Tree(tree);
            foreach (GameObject g in tree)
            {
                g.SetActive(state);
            }
        }

        void Tree(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (Transform child in transform.children)
            {
                child.gameObject.Tree(tree);
            }
        }

        void Activated(bool on)
        {
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (on)
                {
                    Host.Wake(c);
                }
                else if (b != null && b.enabled && b.awoken)
                {
                    Host.Call(b, "OnDisable");
                }
            }
        }

        public void SendMessage(string methodName)
        {
            Host.Deliver(this, methodName, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public new string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        internal Component Copy()
        {
            Component c = (Component)MemberwiseClone();
            all.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                b.awoken = false;
                b.started = false;
            }
            return c;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled)
                {
                    return;
                }
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    Host.Call(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        /// <summary>
        /// Keeps world position and rotation but not world scale, unlike Unity, whose SetParent
        /// also adjusts localScale to keep the lossy scale.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            position = p;
            rotation = r;
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.localToWorldMatrix.MultiplyPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.localToWorldMatrix.inverse.MultiplyPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Inverse(parent.rotation) * value; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parent == null ? local : parent.localToWorldMatrix * local;
            }
        }

        static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(xAngle, yAngle, zAngle);
            rotation = relativeTo == Space.World ? q * rotation : rotation * q;
        }

        public void Rotate(Vector3 eulerAngles)
        {
            Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z, Space.Self);
        }

        public void RotateAround(Vector3 axis, float angle)
        {
            rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        /// <summary>
        /// Picks the active game object named Main Camera, unlike Unity, which looks for an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                GameObject g = GameObject.Find("Main Camera");
                return g == null ? null : g.GetComponent<Camera>();
            }
        }

        public void CopyFrom(Camera other)
        {
            rect = other.rect;
            fieldOfView = other.fieldOfView;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>
        /// Hands back the shared material itself, created with no shader if missing, unlike Unity,
        /// which gives each renderer its own copy on first access.
        /// </summary>
        public Material material
        {
            get
            {
                if (sharedMaterial == null)
                {
                    sharedMaterial = new Material((Shader)null);
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        Vector3[] positions = new Vector3[0];

        public void SetColors(Color start, Color end)
        {
        }

        public void SetWidth(float start, float end)
        {
        }

        public void SetVertexCount(int count)
        {
            Array.Resize(ref positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public int subMeshCount = 1;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Returns the shared mesh itself, unlike Unity, which gives the filter its own copy on
        /// first read.
        /// </summary>
        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with that name, unlike Unity, which gives null for a name it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>
        /// Stores only _Color and ignores any other name, unlike Unity, which sets the named
        /// property.
        /// </summary>
        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color")
            {
                color = value;
            }
        }

        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
        {
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex)
        {
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        static int mode;

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }

        public static void MultMatrix(Matrix4x4 m)
        {
        }

        public static void Color(Color c)
        {
        }

        public static void Begin(int glMode)
        {
            mode = glMode;
        }

        public static void Vertex(Vector3 v)
        {
            if (mode == LINES)
            {
                Host.lineVertices++;
            }
        }

        public static void End()
        {
            mode = 0;
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
        RGB24 = 3,
        RGBA32 = 4,
        ETC_RGB4 = 34
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        /// <summary>
        /// Coordinates are used as given, unlike Unity, which clamps or repeats out-of-range
        /// coordinates by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            return pixels[y * width + x];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        public void Apply()
        {
        }

        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            // Shelf packing: left to right in rows as wide as the widest texture allows.
            int atlasWidth = Math.Min(maximumAtlasSize, Math.Max(1, textures.Sum(t => t.width + padding)));
            // Textures that overflow maximumAtlasSize are cut off at the edge rather than scaled
            // down as in Unity, and their rects still use their full size.
            List<Vector2> at = new List<Vector2>();
            int x = 0, y = 0, rowHeight = 0;
            foreach (Texture2D t in textures)
            {
                if (x > 0 && x + t.width > atlasWidth)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                at.Add(new Vector2(x, y));
                x += t.width + padding;
                rowHeight = Math.Max(rowHeight, t.height);
            }
            Resize(atlasWidth, Math.Max(1, Math.Min(maximumAtlasSize, y + rowHeight)));
            Rect[] rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                for (int j = 0; j < t.height && at[i].y + j < height; j++)
                {
                    for (int k = 0; k < t.width && at[i].x + k < width; k++)
                    {
                        SetPixel((int)at[i].x + k, (int)at[i].y + j, t.GetPixel(k, j));
                    }
                }
                rects[i] = new Rect(at[i].x / width, at[i].y / height, (float)t.width / width, (float)t.height / height);
            }
            return rects;
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            // No frame buffer is kept: the screen reads back as opaque black.
            for (int j = 0; j < (int)source.height && destY + j < height; j++)
            {
                for (int i = 0; i < (int)source.width && destX + i < width; i++)
                {
                    SetPixel(destX + i, destY + j, new Color(0f, 0f, 0f, 1f));
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }
}
