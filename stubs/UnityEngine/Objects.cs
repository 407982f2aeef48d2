// Stand-in for Unity's object model (UnityEngine: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform and the inspector attributes). Plain C#; the frame loop is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string _name;
        [NonSerialized] internal bool destroyed, pendingDestroy;
        public virtual string name { get => _name; set => _name = value; }
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives only the name, whereas Unity's Object.ToString also appends the type in brackets.
        /// </summary>
        public override string ToString() => name;
        public static void Destroy(Object o, float t = 0) => Engine.Destroy(o, t);
        /// <summary>
        /// Marks the root of whatever hierarchy o sits in, child or not; Unity applies
        /// DontDestroyOnLoad only to root GameObjects and warns when given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).transform.root.gameObject.persistent = true;
        /// <summary>
        /// Only a GameObject original reaches Engine.Clone as itself; any other Object, a component
        /// included, is passed as null, while Unity clones a component together with its GameObject
        /// and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone(original as GameObject, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)(Object)Engine.Clone(original as GameObject, position, rotation, null);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool isAsset, persistent;
        public bool activeSelf { get; internal set; } = true;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object", params Type[] types)
        {
            this.name = name;
            transform = (Transform)AddComponent(types.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform));
            Engine.objects.Add(this);
            foreach (var t in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(t);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && !isAsset && !Engine.loading && activeInHierarchy) Engine.Awake(mb);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        internal static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.SelectMany(c => Tree(c.gameObject)));

        public void SendMessage(string method, object value) { foreach (var c in GetComponents<MonoBehaviour>()) Engine.Send(c, method, value); }
        /// <summary>
        /// Compares the whole name only, whereas Unity's GameObject.Find also accepts a path with
        /// '/' to search down a hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g.destroyed);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy && !g.destroyed).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] GameObject _gameObject;
        public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        public static void print(object message) => Debug.Log(message);
        public void Invoke(string method, float time) => Engine.invokes.Add(new Engine.Timer { owner = this, method = method, next = Time.time + time, interval = -1 });
        public void InvokeRepeating(string method, float time, float rate) => Engine.invokes.Add(new Engine.Timer { owner = this, method = method, next = Time.time + time, interval = rate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(t => t.owner == this);
        public void CancelInvoke(string method) => Engine.invokes.RemoveAll(t => t.owner == this && t.method == method);
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine { owner = this, e = routine };
            Engine.routines.Add(r);
            r.Advance();
            return new Coroutine();
        }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            foreach (var r in Engine.routines.Where(r => r.owner == this && r.e == routine)) r.done = true;
        }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => _parent;
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
        }
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            // Only position and rotation are restored here; Unity's SetParent with
            // worldPositionStays also changes localScale so that the world scale stays the same.
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (p != null && p.gameObject.isAsset)
                foreach (var g in GameObject.Tree(gameObject)) { g.isAsset = true; Engine.objects.Remove(g); }
        }

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 point)
        {
            if (point - position != Vector3.zero) rotation = Quaternion.LookRotation(point - position);
        }
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
    }

    public class RectTransform : Transform { }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// These constructors discard their arguments, whereas Unity's HeaderAttribute,
    /// TooltipAttribute, RangeAttribute and ContextMenuItemAttribute keep them in public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class ContextMenuItemAttribute : Attribute { public ContextMenuItemAttribute(string name, string function) { } }
}
