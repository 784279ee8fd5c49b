// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke by method name, and the
// yield instructions the game's coroutines use.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Invocation> invocations = new List<Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        /// <summary>Starts the coroutine method of that name; one that is not a coroutine taking that
        /// argument is logged as Unity does, and nothing starts.</summary>
        public Coroutine StartCoroutine(string method, object value = null)
        {
            object routine = Player.CallIfFound(this, method, value == null ? new object[0] : new[] { value });
            if (routine is IEnumerator e) return StartCoroutine(e);
            Debug.LogError("Coroutine '" + method + "' couldn't be started!");
            return null;
        }

        public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); }

        public void Invoke(string method, float time) { invocations.Add(new Invocation(method, Time.time + time, -1)); }
        public void InvokeRepeating(string method, float time, float repeatRate) { invocations.Add(new Invocation(method, Time.time + time, repeatRate)); }
        public void CancelInvoke(string method) { invocations.RemoveAll(i => i.method == method); }
        public bool IsInvoking(string method) { return invocations.Any(i => i.method == method); }

        public static void print(object message) { Debug.Log(message); }
    }

    internal class Invocation
    {
        public readonly string method;
        public float due;
        public readonly float repeat;
        public Invocation(string method, float due, float repeat) { this.method = method; this.due = due; this.repeat = repeat; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        internal bool Ready(bool endOfFrame)
        {
            switch (waitingFor)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds w: return !endOfFrame && Time.time >= resumeAt;
                case Coroutine other: return !endOfFrame && other.done;
                default: return !endOfFrame;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitingFor = y;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        /// <summary>
        /// This waits in simulated time, because realtimeSinceStartup follows Time.time here,
        /// whereas Unity's waits in real seconds regardless of time scale.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
}
