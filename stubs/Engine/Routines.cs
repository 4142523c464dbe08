/*
 * Stand-in for the engine's coroutine scheduler: a coroutine runs at once up to its first yield,
 * then Engine.Step resumes it when its wait is over. A yielded IEnumerator runs as a nested
 * coroutine that the parent waits for.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Engine
    {
        private static readonly List<Coroutine> routines = new List<Coroutine>();

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!Object.Alive(owner) || !owner.go.activeInHierarchy || owner.go.IsPrefab)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner);
            c.stack.Push(routine);
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutine(Coroutine c)
        {
            if (c != null && !c.done)
            {
                c.done = true;
                c.stack.Clear();
                routines.Remove(c);
            }
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    StopRoutine(c);
                }
            }
        }

        // Runs the coroutine up to its next yield, or to its end.
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopRoutine(c);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        StopRoutine(c);
                        // Whoever waits on this coroutine goes on at once.
                        foreach (Coroutine waiting in routines.ToArray())
                        {
                            if (ReferenceEquals(waiting.wait, c))
                            {
                                Advance(waiting);
                            }
                        }
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = yielded;
                c.frame = Time.frameCount;
                if (yielded is WaitForSeconds seconds)
                {
                    c.until = Time.time + (double)seconds.seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _:
                    return false;
                case Coroutine other:
                    return other.done;
                case WaitForSeconds _:
                    return Time.frameCount > c.frame && Time.time >= c.until - 1e-6;
                default:
                    return Time.frameCount > c.frame;
            }
        }

        // Step 5 (ordinary waits) or step 7 (end of frame) of Engine.Step; a coroutine whose wait
        // changed meanwhile is left for its new wait.
        private static void ResumeRoutines(bool endOfFrame)
        {
            var snapshot = new List<(Coroutine, object)>();
            foreach (Coroutine c in routines)
            {
                if (endOfFrame == c.wait is WaitForEndOfFrame)
                {
                    snapshot.Add((c, c.wait));
                }
            }
            foreach ((Coroutine c, object wait) in snapshot)
            {
                if (c.done || !ReferenceEquals(c.wait, wait)) continue;
                if (!Object.Alive(c.owner) || !c.owner.go.activeInHierarchy)
                {
                    StopRoutine(c);
                }
                else if (endOfFrame || Ready(c))
                {
                    Advance(c);
                }
            }
        }
    }
}
