// Stands in for UnityEngine.Events.UnityEvent and UnityEvent<T>: listeners added at run time.
using System;

namespace UnityEngine.Events
{
    /// <summary>
    /// Unlike Unity's UnityEvent, this class has no RemoveListener or RemoveAllListeners.
    /// </summary>
    public class UnityEvent
    {
        Action listeners;

        public void AddListener(Action call)
        {
            listeners += call;
        }

        public void Invoke()
        {
            if (listeners != null)
                listeners();
        }
    }

    public class UnityEvent<T0>
    {
        Action<T0> listeners;

        public void AddListener(Action<T0> call)
        {
            listeners += call;
        }

        public void Invoke(T0 arg0)
        {
            if (listeners != null)
                listeners(arg0);
        }
    }
}
