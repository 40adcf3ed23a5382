// Stand-in for Unity's player loop (UnityEngine): lifecycle calls, frames, coroutines and the serializer's part.
// SceneRunner's public members are what a host needs to drive it; Unity has no such class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneRunner
    {
        public static readonly List<GameObject> roots = new List<GameObject>();
        public static float frameTime = 0.02f;
        internal static int frame;

        /// <summary>
        /// Host: unloads the scene and starts time again.
        /// </summary>
        public static void Clear()
        {
            roots.ToList().ForEach(Object.Destroy);
            Time.time = 0;
            Time.timeScale = 1;
        }

        /// <summary>
        /// Host: runs frames as Unity's player loop does: Start, Update, coroutines, then those waiting for the frame's end.
        /// </summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                frame++;
                // Every frame lasts frameTime times timeScale, 0.02 s by default, so 50 frames
                // make one second at scale 1; Unity measures the real frame time instead.
                Time.deltaTime = frameTime * Time.timeScale;
                Time.time += Time.deltaTime;
                List<MonoBehaviour> behaviours = all<MonoBehaviour>().ToList();
                foreach (MonoBehaviour b in behaviours.Where(live).Where(b => !b.started).ToList())
                {
                    b.started = true;
                    call(b, "Start");
                }
                // No FixedUpdate or LateUpdate is called anywhere in this loop, unlike Unity's
                // player loop, so code in those methods never runs.
                foreach (MonoBehaviour b in behaviours.Where(b => live(b) && b.started)) call(b, "Update");
                foreach (bool endOfFrame in new[] { false, true })
                    foreach (MonoBehaviour b in behaviours.Where(b => b.gameObject.activeInHierarchy))
                        foreach (Coroutine c in b.coroutines.ToList())
                        {
                            if (c.endOfFrame == endOfFrame && !c.done && (endOfFrame || c.frame != frame)) c.step();
                            if (c.done) b.coroutines.Remove(c);
                        }
            }
        }

        static bool live(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>
        /// Host: the components of the active objects of the scene.
        /// </summary>
        public static IEnumerable<T> all<T>() => roots.ToList().SelectMany(r => r.GetComponentsInChildren<T>());

        internal static void activation(GameObject go, bool on)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (on) enable(b);
                else disable(b);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) activation(child.gameObject, on);
        }

        internal static void enable(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                call(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy) call(b, "OnEnable");
        }

        internal static void disable(MonoBehaviour b)
        {
            b.coroutines.ForEach(c => c.done = true);
            b.coroutines.Clear();
            if (b.enabled && b.awoken) call(b, "OnDisable");
        }

        /// <summary>
        /// Calls a message method by name, private ones too, and logs what it throws as Unity does.
        /// </summary>
        internal static void call(MonoBehaviour b, string method)
        {
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (m == null) continue;
                // The returned value is dropped, so the body of an IEnumerator Start never runs
                // here, whereas Unity starts it as a coroutine.
                try { m.Invoke(b, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
        }
    }

    public class Coroutine : IEnumerator
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int frame;

        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        public object Current => null;
        public bool MoveNext() => !done;
        public void Reset() { }

        /// <summary>
        /// Runs to the next yield; a yielded enumerator (a nested routine, a wait, a task) runs inside this one.
        /// </summary>
        internal void step()
        {
            endOfFrame = false;
            frame = SceneRunner.frame;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    endOfFrame = top.Current is WaitForEndOfFrame;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : IEnumerator
    {
        readonly float until;
        /// <summary>
        /// The deadline is fixed when the object is built, not when it is yielded as in Unity, so a
        /// WaitForSeconds made early or reused waits less or not at all.
        /// </summary>
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
        public object Current => null;
        public bool MoveNext() => Time.time < until;
        public void Reset() { }
    }

    public sealed class WaitUntil : IEnumerator
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public object Current => null;
        public bool MoveNext() => !predicate();
        public void Reset() { }
    }

    public sealed class WaitForEndOfFrame { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>
    /// The serializer's part: empty lists for new components, and field copies for Instantiate.
    /// </summary>
    static class Serializer
    {
        static IEnumerable<FieldInfo> fields(Type type)
        {
            for (Type t = type; t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && serializable(f.FieldType))
                        yield return f;
        }

        static bool serializable(Type t)
        {
            if (t.IsArray) return serializable(t.GetElementType());
            if (t.IsGenericType && !typeof(Events.UnityEventBase).IsAssignableFrom(t)) return t.GetGenericTypeDefinition() == typeof(List<>) && serializable(t.GetGenericArguments()[0]);
            return !typeof(Delegate).IsAssignableFrom(t) && (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.Attributes & TypeAttributes.Serializable) != 0);
        }

        internal static void fillEmpty(Component c)
        {
            foreach (FieldInfo f in fields(c.GetType()))
                if (f.GetValue(c) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType))
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        internal static void copyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (!(from is Component)) return;
            foreach (FieldInfo f in fields(from.GetType()))
                f.SetValue(to, copy(f.GetValue(from), map));
        }

        static object copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Events.UnityEventBase e: return e.copy(d => d.Target is Object t && map.TryGetValue(t, out Object m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(copy(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) newList.Add(copy(item, map));
                    return newList;
                default: return value;
            }
        }
    }
}
