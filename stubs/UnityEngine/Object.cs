// Stand-in for Unity's object model (UnityEngine): objects, the scene hierarchy, components and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the whole hierarchy with its components; references inside the copy point into the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = copyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
                Serializer.copyFields(pair.Key, pair.Value, map);
            copy.transform.SetParent(parent);
            copy.SetActive(original.activeSelf);
            return copy;
        }

        static GameObject copyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name);
            copy.active = false;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
                map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in original.transform)
            {
                GameObject childCopy = copyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform);
                childCopy.active = child.gameObject.activeSelf;
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Unlike Unity, which removes the object only after the current frame's Update loop,
            // this stub runs OnDisable, OnDestroy and detachment at once; a component passed here
            // is ignored, where Unity would remove it.
            if (!(obj is GameObject go) || !go) return;
            if (go.activeInHierarchy) SceneRunner.activation(go, false);
            foreach (MonoBehaviour b in go.tree(true).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList())
                SceneRunner.call(b, "OnDestroy");
            foreach (GameObject o in go.tree(true))
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            go.transform.SetParent(null);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform.
            AddComponent(typeof(RectTransform));
            SceneRunner.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) SceneRunner.activation(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.fillEmpty(c);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour b) SceneRunner.enable(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => tree(false).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>
        /// The object and its descendants, depth first; inactive ones only when asked for.
        /// </summary>
        internal IEnumerable<GameObject> tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform)
                foreach (GameObject o in child.gameObject.tree(includeInactive))
                    yield return o;
        }

        /// <summary>
        /// Only names are compared, so a path with slashes finds nothing, while Unity's
        /// GameObject.Find follows such a path.
        /// </summary>
        public static GameObject Find(string name) => SceneRunner.all<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;

        public void SendMessage(string methodName)
        {
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                SceneRunner.call(b, methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(gameObject.GetComponentsInChildren<T>());
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: switching it calls neither OnEnable nor OnDisable, as Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// Unlike Unity's world-space position, this field ignores the parent and does not change
        /// on reparenting; Translate just adds to it.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else SceneRunner.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (!destroyed) SceneRunner.roots.Add(gameObject);
            if (was != gameObject.activeInHierarchy) SceneRunner.activation(gameObject, !was);
        }

        /// <summary>
        /// Only direct children match; Unity's Transform.Find also takes a slash-separated path.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public void Translate(Vector3 translation) => position = position + translation;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }
}
