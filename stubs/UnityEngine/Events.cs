// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent): headless, no renderer. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // A listener that throws is logged and the others still run.
    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();

        internal static void Call(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Engine.LogException(e);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public override void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                Call(() => call());
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public override void RemoveAllListeners() => calls.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                Call(() => call(arg0));
            }
        }
    }
}
