// Stand-in for Unity's player loop, for the host program and the tests only: it keeps every live
// object, wakes behaviours, runs frames of simulated time (Start, Update, coroutines, animators,
// LateUpdate, Invoke, destruction, scene loads), copies objects for Instantiate and resets it all.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this amount, unlike Unity, where frame time varies.
        /// </summary>
        public const float Step = 1f / 30f;
        internal static double time;
        internal static int frame, deferWake;
        static List<Object> objects = new List<Object>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static List<Object> destroyQueue = new List<Object>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Exceptions the game threw inside engine calls, as Unity's console would show them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static void Register(Object o) => objects.Add(o);
        internal static IEnumerable<T> All<T>() => objects.Where(o => !o.destroyed).OfType<T>();
        public static IEnumerable<T> Live<T>() => All<Component>().Where(c => c.go.Live && c.go.activeInHierarchy).OfType<T>();
        internal static GameObject Root(Object o) => (o is Component c ? c.gameObject : (GameObject)o).RootObject;

        /// <summary>Clears every object, coroutine, scene and static event, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var o in objects) o.destroyed = true;
            objects = new List<Object>();
            coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); scenes.Clear(); Errors.Clear();
            pendingScene = null; time = 0; frame = 0; deferWake = 0;
            SceneManagement.SceneManager.Reset();
            Screen.width = 1080; Screen.height = 1920;
            RenderTexture.active = null;
            Random.InitState(0);
        }

        /// <summary>A prefab asset: its objects are never woken, updated or found; Instantiate makes live copies.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        /// <summary>Creates objects as a scene file would: they wake together once the builder has set them up.</summary>
        public static void Build(Action builder)
        {
            deferWake++;
            try { builder(); } finally { deferWake--; }
            if (deferWake == 0) foreach (var go in All<GameObject>().Where(g => g.transform.parent == null).ToList()) Refresh(go);
        }

        public static void RegisterScene(string path, Action builder) => scenes[path] = builder;
        internal static void LoadScene(string path) => pendingScene = path;

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0; i--) Frame();
        }

        public static void Frame()
        {
            frame++;
            time += Step;
            var behaviours = All<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => b.running && !b.started))
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine, null);
            }
            foreach (var b in behaviours.Where(b => b.running && b.started)) Call(b, "Update");
            foreach (var c in coroutines.ToList()) c.Tick();
            coroutines.RemoveAll(c => c.done);
            foreach (var a in All<Animator>().Where(a => a.running).ToList()) a.Update(Step);
            foreach (var b in behaviours.Where(b => b.running && b.started)) Call(b, "LateUpdate");
            foreach (var i in invokes.Where(i => i.at <= time + 1e-6).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) Call(i.owner, i.method);
            }
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            objects.RemoveAll(o => o.destroyed);
            if (pendingScene != null)
            {
                var path = pendingScene;
                pendingScene = null;
                foreach (var go in All<GameObject>().Where(g => g.transform.parent == null && !g.kept && !g.prefab).ToList()) DestroyNow(go);
                SceneManagement.SceneManager.Unloaded(path);
                if (scenes.TryGetValue(path, out var builder)) Build(builder);
                else Debug.LogError("Scene not registered: " + path);
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (deferWake > 0 || !go.Live) return;
            foreach (var b in go.components.OfType<Behaviour>().ToList()) b.Sync();
            foreach (var child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) return m;
            }
            return null;
        }

        internal static object Call(object target, string name)
        {
            var m = Method(target.GetType(), name);
            if (m == null || m.GetParameters().Length > 0) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Log(e.InnerException); return null; }
        }

        internal static void Log(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { owner = owner, method = method };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Tick();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string method)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && (method == null || c.method == method))) c.done = true;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, time + delay));

        // Destruction

        internal static void Destroy(Object o, bool now)
        {
            if (o is null || o.destroyed) return;
            // Objects other than game objects and components are destroyed at once here, while
            // Unity delays every Destroy until after the current Update loop.
            if (now || !(o is GameObject || o is Component)) DestroyNow(o);
            else destroyQueue.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                Tear(go);
            }
            else if (o is Component c)
            {
                TearComponent(c);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Tear(GameObject go)
        {
            foreach (var c in go.components.ToList()) TearComponent(c);
            foreach (var child in go.transform.children.ToList()) Tear(child.gameObject);
            go.destroyed = true;
        }

        static void TearComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.running) { b.running = false; b.Disabled(); }
                if (b is MonoBehaviour m) StopCoroutines(m, null);
                if (b.awakened) b.Destroyed();
            }
            c.destroyed = true;
        }

        // Instantiate: copies a whole hierarchy with its serialized fields.

        internal static Object Clone(Object original, Transform parent)
        {
            var source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            deferWake++;
            try
            {
                copy = CopyTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                if (parent != null) copy.transform.SetParent(parent, false);
            }
            finally { deferWake--; }
            Refresh(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { active = source.active };
            map[source] = copy;
            foreach (var c in source.components)
            {
                var cc = c is Transform && !(c is RectTransform) ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (cc != copy.transform) copy.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serialized(f.FieldType)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
        }

        static bool Serialized(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested arrays and lists pass this check, although Unity's serializer skips such
            // fields.
            if (t.IsArray) return Serialized(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System");
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                // A null field stays null in the copy, whereas Unity's serializer gives empty
                // strings, arrays and lists and new instances of serializable classes.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return v;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            // Structs are returned whole, so Object references inside them still point into the
            // original hierarchy, where Unity remaps them to the copies.
            if (v.GetType().IsValueType) return v;
            // The copy is built from the value's runtime type, while Unity's serializer uses the
            // field's declared type and drops subclass data.
            var plain = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, plain, map);
            return plain;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal bool done;
        internal int lastFrame = -1;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Func<bool> wait;

        internal void Tick()
        {
            if (done || lastFrame == Engine.frame) return;
            lastFrame = Engine.frame;
            if (wait != null && !wait()) return;
            wait = null;
            while (stack.Count > 0 && !done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Engine.Log(e); done = true; return; }
                if (!moved) { stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w:
                        var until = Engine.time + w.seconds - 1e-4;
                        wait = () => Engine.time >= until;
                        return;
                    case WaitUntil u: wait = u.predicate; return;
                    case Coroutine c: wait = () => c.done; return;
                    default: return;
                }
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }
}
