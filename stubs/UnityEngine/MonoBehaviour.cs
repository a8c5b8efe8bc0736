// Stand-in for UnityEngine.MonoBehaviour, Coroutine and the coroutine yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Engine.Call(this, methodName) as Coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int frame;
        internal double until;
        internal Coroutine waitFor;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public class ResourceRequest
    {
        public Object asset { get; internal set; }

        public bool isDone
        {
            // Always true in this stub, since Resources.LoadAsync has already loaded the asset; in
            // Unity isDone stays false until the background load finishes.
            get { return true; }
        }
    }
}
