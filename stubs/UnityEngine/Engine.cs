// Stand-in for the game engine (UnityEngine): the one world, the frame loop, coroutines and the host's controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: one global world stepped frame by frame. A frame (Step) finishes
    /// due level loads, then Start/Update, resumes coroutines, LateUpdate, and removes what was
    /// destroyed during it. Destroy called between frames (by the host) takes effect at once.
    /// </summary>
    public static class Engine
    {
        public static event Action Resetting;
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;

        internal static List<GameObject> mObjects = new List<GameObject>();
        internal static List<AsyncOperation> mLoads = new List<AsyncOperation>();
        internal static HashSet<KeyCode> mDown = new HashSet<KeyCode>();
        internal static int mFrame;
        internal static double mTime;
        static List<Coroutine> mCoroutines = new List<Coroutine>();
        static List<Object> mDestroyQueue = new List<Object>();
        static HashSet<KeyCode> mPressed = new HashSet<KeyCode>();
        static Dictionary<string, MethodInfo> mMethods = new Dictionary<string, MethodInfo>();
        static bool mInStep;

        #region Host
        /// <summary>A fresh world and default settings, then Resetting.</summary>
        public static void Reset()
        {
            foreach (GameObject g in mObjects.ToArray()) fDestroyNow(g);
            foreach (Coroutine c in mCoroutines) c.mDone = true;
            mObjects.Clear();
            mCoroutines.Clear();
            mLoads.Clear();
            mDestroyQueue.Clear();
            mPressed.Clear();
            mDown.Clear();
            PlayerPrefs.mValues.Clear();
            Log.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            mTime = 0;
            Time.deltaTime = 0;
            Time.realtimeSinceStartup = 0;
            Time.timeScale = 1;
            Screen.width = 1024;
            Screen.height = 768;
            Application.platform = RuntimePlatform.Android;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.isEditor = false;
            Application.loadedLevelName = "";
            Application.loadedLevel = 0;
            Application.mDataPath = null;
            Social.Active = null;
            if (Resetting != null) Resetting();
        }

        /// <summary>One frame of deltaTime real seconds.</summary>
        public static void Step(float deltaTime = 0.02f)
        {
            mInStep = true;
            mFrame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            mTime += Time.deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            mDown = mPressed;
            mPressed = new HashSet<KeyCode>();
            foreach (AsyncOperation lLoad in mLoads.ToArray())
            {
                if (lLoad.mFrame < mFrame)
                {
                    mLoads.Remove(lLoad);
                    fFinishLoad(lLoad);
                }
            }
            List<MonoBehaviour> lBehaviours = fLive();
            foreach (MonoBehaviour b in lBehaviours)
            {
                if (fRuns(b) && !b.mStarted)
                {
                    b.mStarted = true;
                    fCall(b, "Start", null);
                }
                if (fRuns(b)) fCall(b, "Update", null);
            }
            foreach (Coroutine c in mCoroutines.ToArray()) if (!c.mDone && fReady(c)) fResume(c);
            mCoroutines.RemoveAll(c => c.mDone);
            foreach (MonoBehaviour b in lBehaviours) if (fRuns(b)) fCall(b, "LateUpdate", null);
            for (int i = 0; i < mDestroyQueue.Count; i++) fDestroyNow(mDestroyQueue[i]);
            mDestroyQueue.Clear();
            mDown.Clear();
            mInStep = false;
        }

        /// <summary>Steps (1 ms apart, so background work can end) until until() holds or maxFrames ran.</summary>
        public static bool Run(Func<bool> until, int maxFrames = 2000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (until()) return true;
                Step();
                Thread.Sleep(1);
            }
            return until();
        }

        /// <summary>The key is down during the next Step only.</summary>
        public static void PressKey(KeyCode key) { mPressed.Add(key); }

        public static void Pause(bool paused) { fSend("OnApplicationPause", paused); }

        public static void Quit() { fSend("OnApplicationQuit", null); }
        #endregion

        #region World
        static List<MonoBehaviour> fLive()
        {
            return mObjects.SelectMany(g => g.mComponents.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>To every live behaviour active in hierarchy.</summary>
        static void fSend(string message, object arg) { foreach (MonoBehaviour b in fLive()) if (fRuns(b)) fCall(b, message, arg); }

        /// <summary>
        /// Unlike Unity, there is no enabled flag: a behaviour gets its calls whenever it has had
        /// Awake, is not destroyed and its object is active in hierarchy.
        /// </summary>
        static bool fRuns(MonoBehaviour b) { return !b.mDestroyed && b.mAwoken && b.gameObject.activeInHierarchy; }

        static void fFinishLoad(AsyncOperation load)
        {
            // A finished load here only destroys the root objects not kept by DontDestroyOnLoad
            // and sets the level name; unlike Unity, no objects of the new scene are created.
            foreach (GameObject g in mObjects.ToArray())
            {
                if (!g.mKeep && (object)g.transform.parent == null) fDestroyNow(g);
            }
            Application.loadedLevelName = load.mName;
            load.isDone = true;
            fSend("OnLevelWasLoaded", Application.loadedLevel);
        }

        /// <summary>
        /// A new component: each null [SerializeField] GameObject / component field gets a blank child
        /// object (with that component), an asset field a blank asset; then Awake if active.
        /// </summary>
        internal static void fCreated(Component component)
        {
            // Unlike Unity, where a reference field left unassigned stays null after AddComponent,
            // this stub gives each null [SerializeField] field of GameObject, non-abstract
            // component, Texture2D, AudioClip or Font type a new blank value named after the
            // field; objects made this way are parented under this component's transform.
            for (Type t = component.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type lType = f.FieldType;
                    if (!f.IsDefined(typeof(SerializeField), false) || f.GetValue(component) != null) continue;
                    Object lValue = null;
                    if (lType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(lType) && !lType.IsAbstract))
                    {
                        GameObject lChild = new GameObject(f.Name);
                        lChild.transform.SetParent(component.transform);
                        lValue = lType == typeof(GameObject) ? (Object)lChild : lChild.AddComponent(lType);
                    }
                    else if (lType == typeof(Texture2D)) lValue = new Texture2D(1, 1);
                    else if (lType == typeof(AudioClip) || lType == typeof(Font)) lValue = (Object)Activator.CreateInstance(lType);
                    if ((object)lValue == null) continue;
                    lValue.name = f.Name;
                    f.SetValue(component, lValue);
                }
            }
            MonoBehaviour lBehaviour = component as MonoBehaviour;
            if ((object)lBehaviour != null && component.gameObject.activeInHierarchy) fAwake(lBehaviour);
        }

        static void fAwake(MonoBehaviour behaviour)
        {
            behaviour.mAwoken = true;
            fCall(behaviour, "Awake", null);
        }

        /// <summary>After an (in)activation or reparenting: Awake what became active, stop what became inactive.</summary>
        internal static void fActivation(GameObject root)
        {
            // Unlike Unity, which calls OnEnable and OnDisable when a behaviour's object becomes
            // active or inactive, and OnDisable before OnDestroy, this stub never calls either;
            // becoming inactive only stops the behaviour's coroutines, and becoming active only
            // runs an Awake not yet run.
            foreach (GameObject g in root.fTree())
            {
                foreach (MonoBehaviour b in g.mComponents.OfType<MonoBehaviour>().ToArray())
                {
                    if (!g.activeInHierarchy) fStopCoroutines(b);
                    else if (!b.mAwoken && !b.mDestroyed) fAwake(b);
                }
            }
        }

        internal static void fDestroy(Object obj)
        {
            if (obj == null) return;
            if (!mInStep) fDestroyNow(obj);
            else if (!mDestroyQueue.Contains(obj)) mDestroyQueue.Add(obj);
        }

        static void fDestroyNow(Object obj)
        {
            if (obj.mDestroyed || obj.mDying) return;
            obj.mDying = true;
            GameObject lObject = obj as GameObject;
            Component lComponent = obj as Component;
            MonoBehaviour lBehaviour = obj as MonoBehaviour;
            if ((object)lObject != null)
            {
                foreach (Transform t in lObject.transform.mChildren.ToArray()) fDestroyNow(t.gameObject);
                for (int i = lObject.mComponents.Count - 1; i >= 0; i--) fDestroyNow(lObject.mComponents[i]);
                lObject.transform.SetParent(null);
                mObjects.Remove(lObject);
            }
            else if ((object)lComponent != null)
            {
                if ((object)lBehaviour != null)
                {
                    fStopCoroutines(lBehaviour);
                    if (lBehaviour.mAwoken) fCall(lBehaviour, "OnDestroy", null);
                }
                lComponent.gameObject.mComponents.Remove(lComponent);
            }
            obj.mDestroyed = true;
        }

        /// <summary>
        /// Calls the most derived method of that name (any access, no or one parameter) and returns
        /// whether there was one. Exceptions are logged, as the engine does.
        /// </summary>
        internal static bool fCall(object target, string name, object arg)
        {
            MethodInfo lMethod = fMethod(target.GetType(), name);
            if (lMethod == null) return false;
            try
            {
                lMethod.Invoke(target, lMethod.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (Exception e)
            {
                fException(e is TargetInvocationException ? e.InnerException : e);
            }
            return true;
        }

        static MethodInfo fMethod(Type type, string name)
        {
            string lKey = type.AssemblyQualifiedName + ":" + name;
            MethodInfo lMethod = null;
            if (mMethods.TryGetValue(lKey, out lMethod)) return lMethod;
            for (Type t = type; t != null && lMethod == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        lMethod = m;
                        break;
                    }
                }
            }
            mMethods[lKey] = lMethod;
            return lMethod;
        }

        static void fException(Exception e)
        {
            Log.Add("Exception: " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }
        #endregion

        #region Coroutines
        internal static Coroutine fStartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine lCoroutine = new Coroutine();
            lCoroutine.mOwner = owner;
            lCoroutine.mRoutine = routine;
            mCoroutines.Add(lCoroutine);
            fResume(lCoroutine);
            return lCoroutine;
        }

        internal static void fStopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in mCoroutines) if ((object)c.mOwner == owner) c.mDone = true;
        }

        static bool fReady(Coroutine coroutine)
        {
            object lWait = coroutine.mWait;
            if (coroutine.mFrame >= mFrame) return false;
            if (lWait is WaitForSeconds) return mTime >= coroutine.mUntil;
            if (lWait is Coroutine) return ((Coroutine)lWait).mDone;
            if (lWait is WWW) return ((WWW)lWait).isDone;
            if (lWait is AsyncOperation) return ((AsyncOperation)lWait).isDone;
            return true;
        }

        static void fResume(Coroutine coroutine)
        {
            bool lMore = false;
            try
            {
                lMore = coroutine.mRoutine.MoveNext();
            }
            catch (Exception e)
            {
                fException(e);
            }
            if (coroutine.mDone) return;
            if (!lMore)
            {
                coroutine.mDone = true;
                return;
            }
            coroutine.mWait = coroutine.mRoutine.Current;
            coroutine.mFrame = mFrame;
            WaitForSeconds lSeconds = coroutine.mWait as WaitForSeconds;
            if (lSeconds != null) coroutine.mUntil = mTime + lSeconds.mSeconds;
        }
        #endregion
    }

    /// <summary>A running coroutine; yielding it waits until it ends (finished, stopped or its behaviour destroyed).</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal object mWait;
        internal double mUntil;
        internal int mFrame;
        internal bool mDone;

        internal Coroutine() { }
    }

    /// <summary>Waits scaled game time.</summary>
    public sealed class WaitForSeconds
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }
}
