// Stand-in for the Unity engine (not Unity itself): the object model — objects, game objects,
// components, transforms — with the scene the host builds and the objects kept across level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model: game objects with their components, a transform hierarchy,
    /// one static list of live scene objects and a flag for objects kept across level loads. A
    /// destroyed object compares equal to null, as in Unity. Instantiate clones a whole object tree
    /// and redirects references between the copied objects to the copies. Unlike Unity, this stub
    /// calls no lifecycle methods such as Awake or OnDestroy, and destruction takes effect at once.
    /// </summary>
    public class Object
    {
        private string m_strName = string.Empty;
        private bool m_bDestroyed;

        public virtual string name { get { return m_strName; } set { m_strName = value ?? string.Empty; } }

        internal bool IsDestroyed { get { return m_bDestroyed; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_bDestroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_bDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>
        /// Unity defers destruction until the end of the current frame, but here the object, its
        /// child objects and its components are removed and marked destroyed immediately, so code
        /// that runs later in the same frame already sees them as null.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_bDestroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.Children.ToArray())
                    Destroy(child.gameObject);
                foreach (Component c in go.Components) c.m_bDestroyed = true;
                go.transform.SetParentInternal(null);
                GameObject.ms_allObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Unity refuses to destroy a Transform component, but this stub removes it from
                // the component list like any other component.
                c.gameObject.Components.Remove(c);
            }
            obj.m_bDestroyed = true;
        }
        /// <summary>
        /// The delay t is ignored and the object is destroyed at once, whereas Unity destroys it
        /// only after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t) { Destroy(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            if (go != null) go.KeptOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return go.Clone();
            if (original is Component c) return c.gameObject.Clone().Components[c.gameObject.Components.IndexOf(c)];
            Object copy = (Object)original.MemberwiseCloneObject();
            copy.m_bDestroyed = false;
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }

        internal object MemberwiseCloneObject() { return MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> ms_allObjects = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();
        private bool m_bActive = true;

        public string tag = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>Kept when the next level loads (DontDestroyOnLoad).</summary>
        public bool KeptOnLoad { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            Components.Add(transform);
            ms_allObjects.Add(this);
        }

        /// <summary>Every live object of the scene, for the host's frame loop.</summary>
        public static IList<GameObject> All { get { return ms_allObjects.AsReadOnly(); } }

        public bool active
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }
        public bool activeInHierarchy
        {
            get { return m_bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActiveRecursively(bool state)
        {
            m_bActive = state;
            foreach (Transform child in transform.Children) child.gameObject.SetActiveRecursively(state);
        }

        public Component AddComponent(Type type)
        {
            // Unity calls Awake on a new MonoBehaviour during AddComponent; this stub only creates
            // and attaches the component, and no other shown code runs Awake.
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            Components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return Components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return Components.Where(c => type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() where T : Component { return Components.OfType<T>().ToArray(); }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in transform.Children)
            {
                c = child.gameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public static GameObject Find(string name)
        {
            return ms_allObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return ms_allObjects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        /// <summary>Unity's Instantiate: a new object tree with copies of every component; references
        /// inside the copied tree point at the copies.</summary>
        internal GameObject Clone()
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(map, null);
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform))
                    CopyFields((Component)pair.Key, c, map);
            return copy;
        }

        private GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, m_bActive = m_bActive };
            map[this] = copy;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            map[transform] = copy.transform;
            if (parent != null) copy.transform.parent = parent;
            foreach (Component c in Components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(copy);
                copy.Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.Children)
                child.gameObject.CloneTree(map, copy.transform);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For game scripts only public fields are copied, whereas Unity's serializer
                    // also copies private fields marked SerializeField and skips public fields
                    // marked NonSerialized. Engine types here get all their fields copied.
                    if (!engineType && !f.IsPublic) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a && !(value is string))
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            return value;
        }
    }

    public class Component : Object
    {
        private GameObject m_gameObject;

        internal void Attach(GameObject go) { m_gameObject = go; }

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public Animation animation { get { return m_gameObject.animation; } }
        public Renderer renderer { get { return m_gameObject.renderer; } }
        public Camera camera { get { return m_gameObject.camera; } }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Set by the host once it has called Start.</summary>
        public bool Started { get; set; }
    }

    public class Transform : Component
    {
        private Transform m_parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 p = position; Quaternion r = rotation;
                SetParentInternal(value);
                position = p; rotation = r;
            }
        }

        internal void SetParentInternal(Transform value)
        {
            if (m_parent != null) m_parent.Children.Remove(this);
            m_parent = value;
            if (value != null) value.Children.Add(this);
        }


        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
        }

        public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
        public void LookAt(Vector3 target, Vector3 up) { rotation = Quaternion.LookRotation(target - position, up); }
        public void LookAt(Transform target) { LookAt(target.position); }
    }
}
