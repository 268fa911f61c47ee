// Stand-in for the Unity engine, not the real one: UnityEvent and UnityAction, with the members
// that the project calls.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
    }

    /// <summary>
    /// Listeners run in the order they were added; one removed or added while the event runs
    /// takes effect from the next Invoke.
    /// </summary>
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            calls.Remove(call);
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }

    public class UnityEvent<T0, T1>
    {
    }

    public class UnityEvent<T0, T1, T2>
    {
    }

    public class UnityEvent<T0, T1, T2, T3>
    {
    }
}
