// Stand-in for the game engine's scripting API (UnityEngine): behaviours, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal void Wake()
        {
            if (awoken) return;
            awoken = true;
            EngineLoop.behaviours.Add(this);
            Messages.Send(this, "Awake");
        }

        internal void Dispose()
        {
            StopAllCoroutines();
            EngineLoop.behaviours.Remove(this);
            if (awoken) Messages.Send(this, "OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even when the game object is inactive. The engine refuses that case with an
            // error and starts nothing.
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>Starts the coroutine method of that name, private ones included.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return StartCoroutine((IEnumerator)m.Invoke(this, null));
            }
            throw new MissingMethodException(GetType().Name, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.finished = true;
            coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.finished = true;
            coroutines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone => done;
        public float progress { get; internal set; }
    }

    /// <summary>A running coroutine: nested enumerators run inline, each yield decides when it goes on.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private Func<bool> _waitUntil;
        internal bool finished;
        internal bool waitsForEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal bool Ready => !finished && (_waitUntil == null || _waitUntil());

        internal void Step()
        {
            waitsForEndOfFrame = false;
            _waitUntil = null;
            while (!finished)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    _stack.Clear();
                }

                if (finished) return;
                if (!more)
                {
                    if (_stack.Count > 0) _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        finished = true;
                        _owner.coroutines.Remove(this);
                        return;
                    }
                    continue;
                }

                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }

                int frame = Time.frameCount;
                switch (yielded)
                {
                    case WaitForSeconds wait:
                        float until = Time.time + wait.seconds;
                        _waitUntil = () => Time.time >= until;
                        break;
                    case WaitForEndOfFrame _:
                        waitsForEndOfFrame = true;
                        break;
                    case Coroutine other:
                        _waitUntil = () => other.finished;
                        break;
                    case AsyncOperation op:
                        _waitUntil = () => op.isDone;
                        break;
                    default:
                        _waitUntil = () => Time.frameCount > frame;
                        break;
                }
                return;
            }
        }
    }

    /// <summary>
    /// The host's frame loop (stand-in only): the host calls Frame to advance time, run Start and
    /// Update, and step coroutines; it also sends the application's pause and quit messages.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Action> frameTasks = new List<Action>();

        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            foreach (Action task in frameTasks.ToArray())
            {
                frameTasks.Remove(task);
                task();
            }

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started || !Live(b)) continue;
                b.started = true;
                Messages.Send(b, "Start");
            }

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && Live(b)) Messages.Send(b, "Update");
            }

            StepCoroutines(false);
            StepCoroutines(true);
            Input.EndFrame();
        }

        /// <summary>Runs frames of the given length until the condition holds or the count runs out.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 1000, float deltaTime = 0.02f)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Frame(deltaTime);
                if (!condition()) System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void SendApplicationQuit() => Broadcast("OnApplicationQuit");

        /// <summary>Destroys every object and clears time, scenes, input and prefs (for a new run).</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray()) go.DestroyObject();
            behaviours.Clear();
            frameTasks.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            PlayerPrefs.DeleteAll();
            SceneManagement.SceneManager.Reset();
        }

        private static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (Live(b)) Messages.Send(b, message, args);
            }
        }

        private static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                // A coroutine on an inactive game object is only skipped, and it resumes when the
                // object is active again. The engine stops all of a behaviour's coroutines when
                // its game object is deactivated.
                if (!b.gameObject.activeInHierarchy) continue;
                foreach (Coroutine c in b.coroutines.ToArray())
                {
                    if (c.waitsForEndOfFrame == endOfFrame && c.Ready) c.Step();
                }
            }
        }
    }
}
