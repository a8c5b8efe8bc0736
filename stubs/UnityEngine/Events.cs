// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with 0 to 3 arguments (plain multicast lists).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // Common base of every UnityEvent (Instantiate gives such fields a fresh empty instance)
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Holds only listeners added in code; this stub has no persistent listeners set in the
        /// inspector, which Unity's UnityEvent also calls on Invoke.
        /// </summary>
        private readonly List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            m_Calls.RemoveAll(c => c.Equals(call));
        }

        // A copy, so listeners may add or remove listeners while the event runs
        protected Delegate[] Calls
        {
            get { return m_Calls.ToArray(); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Calls)
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls)
            {
                call(arg0);
            }
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls)
            {
                call(arg0, arg1);
            }
        }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in Calls)
            {
                call(arg0, arg1, arg2);
            }
        }
    }
}
