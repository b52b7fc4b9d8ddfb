// Stand-in for Unity's UnityEvent and UnityAction: runtime listeners kept in a list and invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> _Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _Listeners.Clear();
        }

        public void Invoke()
        {
            foreach (var call in _Listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> _Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _Listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _Listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in _Listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
