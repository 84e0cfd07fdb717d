// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with the Unity 3/4 members the game calls. It keeps every live
// object in the Host's list; messages are delivered by Host. Left out: serialization, the
// editor, hide flags, coroutines, Invoke, tags other than a plain string.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string _menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    public class Object
    {
        string mName = "";
        internal bool mDestroyed;

        public virtual string name
        {
            get { return mName; }
            set { mName = value; }
        }

        public static bool operator ==(Object _a, Object _b)
        {
            bool aNull = (object)_a == null || _a.mDestroyed;
            bool bNull = (object)_b == null || _b.mDestroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(_a, _b);
        }

        public static bool operator !=(Object _a, Object _b)
        {
            return !(_a == _b);
        }

        public override bool Equals(object _o)
        {
            return _o is Object && this == (Object)_o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        /// <summary>Only prefabs loaded with Resources.Load can be instantiated.</summary>
        public static Object Instantiate(Object _original)
        {
            // Anything other than a prefab GameObject built from Resources.Load throws here. Unity
            // instead clones any Object, including scene GameObjects and components.
            GameObject prefab = _original as GameObject;
            if (prefab == null || prefab.mPrefabSource == null)
                throw new NotSupportedException("The stand-in instantiates only prefabs from Resources.Load");
            return Prefab.Build(prefab.mPrefabSource);
        }

        public static void Destroy(Object _object)
        {
            Destroy(_object, 0f);
        }

        public static void Destroy(Object _object, float _delay)
        {
            if (_object != null)
                Host.ScheduleDestroy(_object, Time.time + _delay);
        }

        public static void DontDestroyOnLoad(Object _object)
        {
            GameObject go = _object as GameObject ?? (_object as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.mKeepOnLoad = true;
        }

        public static Object FindObjectOfType(Type _type)
        {
            return FindObjectsOfType(_type).FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type _type)
        {
            // Only components are searched, so asking for typeof(GameObject) gives an empty array
            // in this stub. Unity returns every active GameObject for that type.
            return Host.LiveObjects()
                .Where(_g => _g.activeInHierarchy)
                .SelectMany(_g => _g.mComponents)
                .Where(_c => _type.IsInstanceOfType(_c) && !_c.mDestroyed)
                .Cast<Object>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mKeepOnLoad;
        internal System.Xml.Linq.XElement mPrefabSource;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string _name)
        {
            name = _name;
            Host.Register(this);
            Transform t = new Transform();
            t.gameObject = this;
            mComponents.Add(t);
        }

        internal GameObject(System.Xml.Linq.XElement _prefab)
        {
            name = (string)_prefab.Attribute("name") ?? "";
            mPrefabSource = _prefab;
            mComponents.Add(new Transform { gameObject = this });
        }

        public Transform transform
        {
            get { return (Transform)mComponents[0]; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (mDestroyed || mPrefabSource != null || !mActiveSelf)
                    return false;
                Transform parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Unity 3 style: reads whether the object is active in the scene.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool _value)
        {
            if (mActiveSelf == _value)
                return;
            Host.ChangeActivation(this, () => mActiveSelf = _value);
        }

        public void SetActiveRecursively(bool _value)
        {
            Host.ChangeActivation(this, () => SetSelfRecursively(transform, _value));
        }

        static void SetSelfRecursively(Transform _t, bool _value)
        {
            _t.gameObject.mActiveSelf = _value;
            foreach (Transform child in _t.mChildren)
                SetSelfRecursively(child, _value);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type _type)
        {
            Component c = (Component)Activator.CreateInstance(_type);
            c.gameObject = this;
            mComponents.Add(c);
            Host.Added(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component GetComponent(Type _type)
        {
            return mComponents.FirstOrDefault(_c => _type.IsInstanceOfType(_c) && !_c.mDestroyed);
        }

        public T[] GetComponents<T>() where T : class
        {
            return mComponents.Where(_c => _c is T && !_c.mDestroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>() where T : class
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool _includeInactive) where T : class
        {
            return Collect(transform, _includeInactive).OfType<T>().ToArray();
        }

        static IEnumerable<Component> Collect(Transform _t, bool _includeInactive)
        {
            GameObject go = _t.gameObject;
            if (!_includeInactive && !go.activeInHierarchy)
                yield break;
            foreach (Component c in go.mComponents.ToArray())
                if (!c.mDestroyed)
                    yield return c;
            foreach (Transform child in _t.mChildren.ToArray())
                foreach (Component c in Collect(child, _includeInactive))
                    yield return c;
        }

        public static GameObject Find(string _name)
        {
            // Only the object's own name is compared, so a path such as "Board/Play" finds nothing
            // here. Unity's GameObject.Find also accepts a hierarchy path with '/'.
            return Host.LiveObjects().FirstOrDefault(_g => _g.name == _name && _g.activeInHierarchy);
        }

        public void SendMessage(string _method, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
        {
            Deliver(new[] { this }, _method, _value, _options);
        }

        public void BroadcastMessage(string _method, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
        {
            Deliver(Collect(transform, false).Select(_c => _c.gameObject).Distinct().ToArray(), _method, _value, _options);
        }

        static void Deliver(GameObject[] _targets, string _method, object _value, SendMessageOptions _options)
        {
            bool received = false;
            foreach (GameObject go in _targets)
                foreach (MonoBehaviour b in go.mComponents.OfType<MonoBehaviour>().ToArray())
                    received |= Host.Call(b, _method, _value);
            if (!received && _options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + _method + " has no receiver!");
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        /// <summary>
        /// The tag is write-only on a component in this stub. Unity's Component.tag can also be
        /// read and returns the GameObject's tag.
        /// </summary>
        public string tag
        {
            set { gameObject.tag = value; }
        }

        public Animation animation { get { return gameObject.animation; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Collider collider { get { return gameObject.collider; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool _includeInactive) where T : class { return gameObject.GetComponentsInChildren<T>(_includeInactive); }

        public void BroadcastMessage(string _method, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
        {
            gameObject.BroadcastMessage(_method, _value, _options);
        }

        public void BroadcastMessage(string _method, SendMessageOptions _options)
        {
            gameObject.BroadcastMessage(_method, null, _options);
        }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                Host.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal int mGuiDepth;
    }

    public class Transform : Component
    {
        internal List<Transform> mChildren = new List<Transform>();
        Transform mParent;

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return mParent; }
            set
            {
                // Only world position and rotation are restored after the parent changes;
                // localScale is left as it was. Unity's parent setter also adjusts the scale to
                // keep the object's world scale.
                Vector3 pos = position;
                Quaternion rot = rotation;
                Host.ChangeActivation(gameObject, () =>
                {
                    if (mParent != null)
                        mParent.mChildren.Remove(this);
                    mParent = value;
                    if (mParent != null)
                        mParent.mChildren.Add(this);
                });
                position = pos;
                rotation = rot;
            }
        }

        public Transform root
        {
            get { return mParent == null ? this : mParent.root; }
        }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
        }

        public Vector3 right
        {
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 TransformPoint(Vector3 _point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, _point);
            return mParent == null ? p : mParent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 _point)
        {
            Vector3 p = mParent == null ? _point : mParent.InverseTransformPoint(_point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public bool IsChildOf(Transform _parent)
        {
            for (Transform t = this; t != null; t = t.mParent)
                if (t == _parent)
                    return true;
            return false;
        }

        public int GetChildCount()
        {
            return mChildren.Count;
        }

        public Transform GetChild(int _index)
        {
            return mChildren[_index];
        }

        /// <summary>Finds a child by a path such as "Board/Play", inactive children included.</summary>
        public Transform Find(string _path)
        {
            Transform cur = this;
            foreach (string part in _path.Split('/'))
            {
                cur = cur.mChildren.FirstOrDefault(_c => _c.name == part && !_c.gameObject.mDestroyed);
                if (cur == null)
                    return null;
            }
            return cur;
        }
    }
}
