/*
 * Stand-in for the engine's MonoBehaviour (scripts with lifecycle methods and coroutines) and
 * ScriptableObject (data assets).
 */
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopRoutine(routine);
    }

    public class ScriptableObject : Object
    {
    }
}
