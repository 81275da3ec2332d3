// Stand-in for the Unity player's frame loop: scene load, the lifecycle callbacks in Unity's
// order, coroutines, messages by name, and the native plug-in link. The player drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Queue<string[]> messages = new Queue<string[]>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static IntPtr nodeLibrary;
        internal static bool loaded;
        internal static bool quit;
        internal static int lineVertices;
        internal static int frames;

        internal static float Now
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        internal static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(Any | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                }
                methods[key] = m;
            }
            return m;
        }

        internal static bool Call(Component target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null || !(target is MonoBehaviour))
            {
                return false;
            }
            try
            {
                ParameterInfo[] parameters = m.GetParameters();
                object arg = args.Length > 0 ? args[0] : null;
                if (parameters.Length > 0 && arg is string && parameters[0].ParameterType.IsPrimitive)
                {
                    // SendMessage hands its value to the parameter: the message's text as that type.
                    arg = ((string)arg).Length == 0 ? null : Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture);
                }
                object[] given = parameters.Length == 0 ? new object[0] : new object[] { arg };
                IEnumerator routine = m.Invoke(target, given) as IEnumerator;
                if (routine != null)
                {
                    Start((MonoBehaviour)target, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (FormatException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void Wake(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.awoken)
            {
                return;
            }
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled)
            {
                Call(b, "OnEnable");
            }
        }

        // Unity's scene load: serialized public strings, arrays and lists are never null.
        static void Defaults(MonoBehaviour b)
        {
            foreach (FieldInfo f in b.GetType().GetFields(Any))
            {
                bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute));
                if (!serialized || f.GetValue(b) != null)
                {
                    continue;
                }
                if (f.FieldType == typeof(string))
                {
                    f.SetValue(b, "");
                }
                else if (f.FieldType.IsArray)
                {
                    f.SetValue(b, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(b, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        static MonoBehaviour[] Behaviours()
        {
            return GameObject.list.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().ToArray();
        }

        static void Each(string name, Func<MonoBehaviour, bool> when)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.destroyed && b.gameObject.activeInHierarchy && b.awoken && when(b))
                {
                    Call(b, name);
                }
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
                return;
            }
            c.waitFor = c.routine.Current;
            WaitForSeconds w = c.waitFor as WaitForSeconds;
            if (w != null)
            {
                c.until = Time.time + w.seconds;
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                object w = c.waitFor;
                if ((w is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                // Any yielded value other than WaitForSeconds, WWW or a Coroutine counts as ready
                // at the next resume here, unlike Unity, where a CustomYieldInstruction such as
                // WaitUntil holds the coroutine while keepWaiting is true.
                bool ready = w is WaitForSeconds ? Time.time >= c.until
                    : w is WWW ? ((WWW)w).isDone
                    : w is Coroutine ? ((Coroutine)w).done
                    : true;
                if (ready)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            lock (messages)
            {
                messages.Enqueue(new[] { objectName, methodName, message });
            }
        }

        internal static void Deliver(GameObject target, string methodName, string message)
        {
            bool received = false;
            foreach (Component c in target.components.ToArray())
            {
                received |= Call(c, methodName, message);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static void Frame()
        {
            frames++;
            Time.Tick();
            string[][] due;
            lock (messages)
            {
                due = messages.ToArray();
                messages.Clear();
            }
            foreach (string[] m in due)
            {
                GameObject target = GameObject.Find(m[0]);
                if (target == null)
                {
                    Debug.LogError("UnitySendMessage: object " + m[0] + " not found");
                }
                else
                {
                    Deliver(target, m[1], m[2]);
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.awoken && b.enabled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            // This stub's frame has no physics step, so FixedUpdate is never called, unlike Unity,
            // which calls it at the fixed timestep before Update.
            Each("Update", b => b.enabled && b.started);
            Resume(false);
            Each("LateUpdate", b => b.enabled && b.started);
            lineVertices = 0;
            foreach (Camera cam in GameObject.list.ToArray().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled))
            {
                foreach (MonoBehaviour b in cam.gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.enabled && b.awoken)
                    {
                        Call(b, "OnPostRender");
                    }
                }
            }
            Each("OnRenderObject", b => b.enabled);
            GUI.BeginFrame();
            // OnGUI runs once per frame here, with GUI state reset just before each behaviour's
            // call, whereas Unity calls it several times a frame, once for the layout, the repaint
            // and each input event.
            Each("OnGUI", b => b.enabled && b.started && GUI.Reset());
            GUI.EndFrame();
            Resume(true);
            Input.EndFrame();
        }

        public static void Load(Assembly game)
        {
            NativeLibrary.SetDllImportResolver(game, (name, assembly, path) => name == "__Internal" ? Node() : IntPtr.Zero);
            foreach (MonoBehaviour b in Object.all.OfType<MonoBehaviour>().ToArray())
            {
                Defaults(b);
            }
            loaded = true;
            foreach (GameObject g in GameObject.list.ToArray().Where(g => g.activeInHierarchy))
            {
                foreach (Component c in g.components.ToArray())
                {
                    Wake(c);
                }
            }
        }

        public static void RunFor(float seconds)
        {
            float end = Now + seconds;
            do
            {
                float frameEnd = Now + 1f / 60f;
                Frame();
                float rest = frameEnd - Now;
                if (rest > 0f)
                {
                    Thread.Sleep((int)(rest * 1000f));
                }
            }
            while (Now < end && !quit);
        }

        public static void Quit()
        {
            Each("OnApplicationQuit", b => true);
            foreach (GameObject g in GameObject.list.ToArray())
            {
                Object.Destroy(g);
            }
            PlayerPrefs.Save();
        }

        [UnmanagedCallersOnly]
        static void NativeMessage(IntPtr objectName, IntPtr methodName, IntPtr message)
        {
            UnitySendMessage(Marshal.PtrToStringUTF8(objectName), Marshal.PtrToStringUTF8(methodName), Marshal.PtrToStringUTF8(message) ?? "");
        }

        // The iOS player links native plug-ins into the app; here "__Internal" is the NODE device
        // stand-in library, given UnitySendMessage at load.
        static unsafe IntPtr Node()
        {
            if (nodeLibrary == IntPtr.Zero)
            {
                nodeLibrary = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libnode.so"));
                var setSend = (delegate* unmanaged<delegate* unmanaged<IntPtr, IntPtr, IntPtr, void>, void>)NativeLibrary.GetExport(nodeLibrary, "node_set_send_message");
                setSend(&NativeMessage);
            }
            return nodeLibrary;
        }

        internal static unsafe void SetNode(string name, string value)
        {
            var set = (delegate* unmanaged<IntPtr, IntPtr, void>)NativeLibrary.GetExport(Node(), "node_set");
            IntPtr n = Marshal.StringToCoTaskMemUTF8(name);
            IntPtr v = Marshal.StringToCoTaskMemUTF8(value);
            set(n, v);
            Marshal.FreeCoTaskMem(n);
            Marshal.FreeCoTaskMem(v);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
