// Stand-in for Unity's events (UnityEngine.Events): listeners called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }

        /// <summary>A copy with the same listeners, as a cloned object gets.</summary>
        internal UnityEvent Copy()
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy.calls.AddRange(calls);
            return copy;
        }
    }
}
