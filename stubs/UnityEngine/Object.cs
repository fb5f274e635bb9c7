// Stand-in for the Unity engine, not the engine itself: objects, components and the scene,
// with only the members that the scripts of src/ use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>A clone of the whole hierarchy, whose references inside the original point at the clone's parts.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = original.CloneTree(map);
            clone.name = original.name + "(Clone)";
            clone.transform.parent = parent;
            foreach (Object copy in map.Values)
                if (copy is MonoBehaviour) Remap(copy, map);
            clone.Wake();
            return clone;
        }

        /// <summary>
        /// Only fields that directly hold an Object from the cloned tree are redirected; unlike
        /// Unity, references inside arrays or lists keep pointing at the original.
        /// </summary>
        static void Remap(object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(target);
                    if (value is Object o && map.TryGetValue(o, out Object inside))
                        f.SetValue(target, inside);
                }
        }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.toDestroy.Add(obj);
        }

        internal virtual void Kill() => destroyed = true;
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal Component CloneFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.awoken = copy.started = false;
            return copy;
        }

        internal void Wake()
        {
            if (awoken || Engine.building) return;
            awoken = true;
            (this as MonoBehaviour)?.Send("Awake");
        }

        internal override void Kill()
        {
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(routine, this);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        internal void Send(string message)
        {
            if (!messages.TryGetValue((GetType(), message), out MethodInfo method))
                messages[(GetType(), message)] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try { method?.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new RectTransform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            // Deactivating only clears the flag, and no OnDisable or OnEnable is sent, unlike
            // Unity.
            if (value) Wake();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (inScene && activeInHierarchy) component.Wake();
            return component;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => Tree().Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>This object and its children, depth-first in hierarchy order (inactive ones cut their branch).</summary>
        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            if (!activeSelf) yield break;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject o in child.gameObject.Tree()) yield return o;
        }

        /// <summary>
        /// Compares the whole name only, so a slash-separated path, which Unity resolves, finds
        /// nothing here.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && !o.destroyed);

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name) { activeSelf = activeSelf };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.CopyFrom(transform);
            foreach (Component c in components.Skip(1))
                clone.components.Add((Component)(map[c] = c.CloneFor(clone)));
            foreach (Transform child in transform.children)
                child.gameObject.CloneTree(map).transform.parent = clone.transform;
            return clone;
        }

        internal void Wake()
        {
            if (!inScene || !activeInHierarchy) return;
            foreach (GameObject o in Tree().Where(o => o.activeSelf).ToList())
                foreach (Component c in o.components.ToList()) c.Wake();
        }

        internal override void Kill()
        {
            // No OnDestroy message is sent to the dying components here, unlike Unity.
            foreach (Transform child in transform.children.ToList()) child.gameObject.Kill();
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            transform.parent = null;
            Engine.objects.Remove(this);
        }
    }

    /// <summary>In the stand-in every transform is a RectTransform, since UI code asks for one.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// Adds parent offsets only and ignores rotation and scale, whereas Unity's world position
        /// applies both.
        /// </summary>
        public Vector3 position => parentTransform == null ? localPosition : parentTransform.position + localPosition;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Searches direct children by exact name only, while Unity's Transform.Find also follows
        /// slash-separated paths.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
        public void Rotate(Vector3 angles) => eulerAngles += angles;
        public void Translate(Vector3 translation) => localPosition += translation;

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            eulerAngles = other.eulerAngles;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
