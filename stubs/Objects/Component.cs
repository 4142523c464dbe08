/*
 * Stand-in for the engine's Component (a part of a GameObject) and Behaviour (a component that
 * can be enabled; enabling and disabling run OnEnable/OnDisable once it is awake and active). A
 * destroyed component's transform throws MissingReferenceException, as in the engine.
 */
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, pending;

        public GameObject gameObject => go;
        public Transform transform => destroyed ? throw new MissingReferenceException($"The object of type '{GetType().Name}' has been destroyed but you are still trying to access it.") : go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true, live;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag != value)
                {
                    enabledFlag = value;
                    Engine.Sync(this, false);
                }
            }
        }

        // True between OnEnable and OnDisable.
        public bool isActiveAndEnabled => live;

        // Called by the engine when the behaviour starts or stops being enabled and active.
        internal virtual void OnLive(bool on)
        {
        }
    }

    public class MissingReferenceException : System.Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
