/*
 * Stand-in for the engine's coroutine handle and yield instructions. Engine.Step resumes the
 * coroutines; a WaitForSecondsRealtime runs as a nested routine, checked once a frame.
 */
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;

        internal Coroutine(MonoBehaviour owner)
        {
            this.owner = owner;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class WaitForSecondsRealtime : IEnumerator
    {
        private readonly float seconds;
        private float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        public object Current => null;

        // Unscaled time stands in for real time.
        public bool MoveNext()
        {
            if (until < 0f)
            {
                until = Time.unscaledTime + seconds;
            }
            if (Time.unscaledTime < until) return true;
            until = -1f;
            return false;
        }

        public void Reset()
        {
        }
    }
}
