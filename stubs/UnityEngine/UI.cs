// Stand-in for the Unity engine: UI text and buttons, and their click events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>
    /// Holds the inspector's calls as (target, method name), which Instantiate points at the clones,
    /// and the listeners added in code, which stay behind.
    /// </summary>
    public class UnityEvent
    {
        readonly List<(Object target, string method)> persistentCalls = new List<(Object, string)>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>The host's inspector wiring.</summary>
        public void AddPersistentListener(Object target, string method) => persistentCalls.Add((target, method));

        /// <summary>Calls added while it runs wait for the next Invoke.</summary>
        public void Invoke()
        {
            foreach (var (target, method) in persistentCalls.ToList())
                Engine.Call(target, method);
            foreach (UnityAction call in listeners.ToList())
                Engine.Run(() => call());
        }

        internal UnityEvent Retarget(Dictionary<Object, Object> clones)
        {
            var copy = new UnityEvent();
            foreach (var (target, method) in persistentCalls)
                copy.persistentCalls.Add((clones.TryGetValue(target, out Object clone) ? clone : target, method));
            return copy;
        }
    }
}
