// Stand-in for the game engine (UnityEngine): objects, game objects, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns. A destroyed object compares equal to null.</summary>
    public class Object
    {
        public string name;
        internal bool mDestroyed, mDying;

        public static bool operator ==(Object a, Object b)
        {
            bool lANull = (object)a == null || a.mDestroyed;
            bool lBNull = (object)b == null || b.mDestroyed;
            return (lANull || lBNull) ? lANull && lBNull : (object)a == (object)b;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// A live copy of a GameObject (or a prefab) with the same tag and component types; given a
        /// Component, returns the copy's component of the same type.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject lSource = fObject(original);
            GameObject lClone = new GameObject(lSource.name + "(Clone)");
            lClone.tag = lSource.tag;
            // Unlike Unity, which copies field values, position and child objects, the clone here
            // gets only the tag and fresh components of the same types, filled as any new
            // component is.
            foreach (Type t in lSource.mPrefabTypes ?? lSource.mComponents.Select(c => c.GetType()).ToList()) lClone.AddComponent(t);
            return original is Component ? (Object)lClone.GetComponent(original.GetType()) : lClone;
        }

        static GameObject fObject(Object obj)
        {
            return obj is Component ? ((Component)obj).gameObject : (GameObject)obj;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object lClone = Instantiate(original);
            // The rotation argument is ignored here, unlike Unity, which applies it to the clone.
            fObject(lClone).transform.position = position;
            return lClone;
        }

        /// <summary>At the end of the frame inside Engine.Step; at once when called between frames.</summary>
        public static void Destroy(Object obj) { Engine.fDestroy(obj); }

        /// <summary>Keeps the object (a component: its object) through level loads.</summary>
        public static void DontDestroyOnLoad(Object target) { fObject(target).mKeep = true; }

        public static Object FindObjectOfType(Type type)
        {
            Object[] lFound = FindObjectsOfType(type);
            return lFound.Length > 0 ? lFound[0] : null;
        }

        /// <summary>Components of live objects active in hierarchy; the array's runtime type is type[].</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            Component[] lFound = Engine.mObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.mComponents).Where(type.IsInstanceOfType).ToArray();
            Object[] lResult = (Object[])Array.CreateInstance(type, lFound.Length);
            Array.Copy(lFound, lResult, lFound.Length);
            return lResult;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> mComponents = new List<Component>();
        internal List<Type> mPrefabTypes;
        internal bool mActive = true, mKeep;

        public GameObject(string name) : this(name, false) { }

        /// <summary>A prefab is kept out of the world and only holds its component types.</summary>
        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            transform.name = name;
            mComponents.Add(transform);
            if (prefab) mPrefabTypes = new List<Type>();
            else Engine.mObjects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return mActive; } }

        public bool activeInHierarchy
        {
            get { return mActive && ((object)transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActive == value) return;
            mActive = value;
            Engine.fActivation(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the RequireComponent types first, fills [SerializeField] fields, then Awake.</summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.mType) == null) AddComponent(r.mType);
            }
            Component lComponent = (Component)Activator.CreateInstance(type, true);
            lComponent.gameObject = this;
            lComponent.name = name;
            mComponents.Add(lComponent);
            Engine.fCreated(lComponent);
            return lComponent;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>This object first, then its children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            // Inactive objects are searched too, unlike Unity's GetComponentInChildren, which by
            // default returns a component only from an active object.
            foreach (GameObject g in fTree())
            {
                Component lFound = g.GetComponent(typeof(T));
                if ((object)lFound != null) return (T)(object)lFound;
            }
            return default(T);
        }

        /// <summary>Calls methodName (any access) on every component that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool lFound = false;
            foreach (Component c in mComponents.ToArray()) lFound |= Engine.fCall(c, methodName, value);
            // A missing receiver is logged here as a warning; Unity's default SendMessage reports
            // it as an error.
            if (!lFound) Debug.LogWarning("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject g in Engine.mObjects) if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }

        internal List<GameObject> fTree()
        {
            List<GameObject> lTree = new List<GameObject>();
            lTree.Add(this);
            foreach (Transform t in transform.mChildren) lTree.AddRange(t.gameObject.fTree());
            return lTree;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public Camera camera { get { return GetComponent<Camera>(); } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken, mStarted;

        /// <summary>Runs the routine to its first yield now; the rest runs in the frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.fStartCoroutine(this, routine); }

        public void StopAllCoroutines() { Engine.fStopCoroutines(this); }
    }

    public class Transform : Component
    {
        public Vector3 position;
        internal List<Transform> mChildren = new List<Transform>();
        Transform mParent;

        internal Transform() { }

        public Transform parent { get { return mParent; } }

        public void SetParent(Transform parent)
        {
            if ((object)mParent != null) mParent.mChildren.Remove(this);
            mParent = parent;
            if ((object)parent != null) parent.mChildren.Add(this);
            Engine.fActivation(gameObject);
        }
    }

    #region Attributes
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type mType;
        public RequireComponent(Type requiredComponent) { mType = requiredComponent; }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class ExecuteInEditMode : Attribute { }
    #endregion
}
