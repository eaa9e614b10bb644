// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component,
// Behaviour, MonoBehaviour and Transform, with Unity's rules for destroyed objects, activation,
// component look-up and Instantiate. The frame loop that drives them is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal Object CloneMembers() { return (Object)MemberwiseClone(); }

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Host.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.Alive().Where(g => g.activeInHierarchy))
            {
                if (go is T) return (T)(Object)go;
                foreach (Component c in go.components)
                {
                    if (c is T) return (T)(Object)c;
                }
            }
            return null;
        }

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            return Instantiate(original, source.transform.position, source.transform.rotation);
        }

        /// <summary>
        /// Copies the whole object with its children and components (fields copied, references into
        /// the copied tree pointed at the copies) as a new active root named with "(Clone)".
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // The stub copies every field with MemberwiseClone and then points only fields that
            // directly hold an Object at their copies. Unity copies only serialized fields, leaves
            // the rest at their initial values, and also remaps references inside serialized
            // arrays and lists.
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Object value = f.GetValue(c) as Object;
                        if (!ReferenceEquals(value, null) && map.ContainsKey(value))
                        {
                            f.SetValue(c, map[value]);
                        }
                    }
                }
            }
            if (clone.activeInHierarchy) Host.Awaken(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.Attach(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                var k = (Component)c.CloneMembers();
                k.Bind(copy);
                copy.components.Add(k);
                map[c] = k;
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                CloneTree(source.transform.GetChild(i).gameObject, copy.transform, map);
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Bind(this);
            Host.objects.Add(this);
        }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            if (activeInHierarchy) Host.Awaken(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Bind(this);
            components.Add(c);
            if (activeInHierarchy) Host.Awake(c);
            return c;
        }

        /// <summary>
        /// Look-up here searches only the components list, which does not hold the Transform, so
        /// GetComponent&lt;Transform&gt;() gives null in this stub, unlike Unity, which returns the
        /// object's Transform.
        /// </summary>
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }

        public T[] GetComponentsInChildren<T>() { return Subtree().SelectMany(g => g.components.OfType<T>()).ToArray(); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Subtree(includeInactive).SelectMany(g => g.components.Where(type.IsInstanceOfType)).ToArray();
        }

        /// <summary>This object and its active descendants, when it is active itself; with includeInactive, all of them.</summary>
        IEnumerable<GameObject> Subtree(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            for (int i = 0; i < transform.childCount; i++)
            {
                foreach (GameObject g in transform.GetChild(i).gameObject.Subtree(includeInactive)) yield return g;
            }
        }

        public static GameObject Find(string name)
        {
            // This stub compares the whole name only, while Unity also reads a name containing '/'
            // as a path down the hierarchy.
            return Host.Alive().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
    }

    public class Component : Object
    {
        GameObject go;

        internal virtual void Bind(GameObject owner)
        {
            go = owner;
            destroyed = false;
        }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        /// <summary>The legacy Unity 4 flag: the component's object's activeSelf.</summary>
        public bool active
        {
            get { return go.activeSelf; }
            set { go.SetActive(value); }
        }

        public Renderer renderer { get { return go.renderer; } }
        public Collider collider { get { return go.collider; } }
        public Camera camera { get { return go.camera; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component[] GetComponents(Type type) { return go.GetComponents(type); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type) { return go.GetComponentsInChildren(type); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// enabled is a plain flag in this stub: setting it calls no OnEnable or OnDisable, as
        /// Unity does.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override void Bind(GameObject owner)
        {
            base.Bind(owner);
            awoken = false;
            started = false;
        }

        /// <summary>Runs the routine to its first yield now; each later step runs on a following frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            // This stub starts the routine whatever the object's state, while Unity logs an error
            // and does not start a coroutine on an inactive object.
            if (Host.Step(co)) Host.coroutines.Add(co);
            return co;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void Attach(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        /// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                Attach(value);
                position = pos;
                rotation = rot;
                Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
            }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }

        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Turn(Quaternion.Euler(eulerAngles), relativeTo);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
        }

        void Turn(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }
    }
}
