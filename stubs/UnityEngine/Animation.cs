// Stand-in for Unity's Animator: keeps parameters and layer weights as state; the host may attach animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<string, bool> _Bools = new Dictionary<string, bool>();
        private Dictionary<string, int> _Ints = new Dictionary<string, int>();
        private Dictionary<string, int> _TriggerCounts = new Dictionary<string, int>();
        private Dictionary<int, float> _LayerWeights = new Dictionary<int, float>();
        private Dictionary<string, List<Action>> _Events = new Dictionary<string, List<Action>>();

        /// <summary>
        /// An undefined parameter reads as false here with no warning, whereas Unity logs that the
        /// parameter does not exist.
        /// </summary>
        public bool GetBool(string name)
        {
            return _Bools.TryGetValue(name, out var v) && v;
        }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            _Bools[name] = value;
            if (value && !was)
            {
                Fire(name);
            }
        }

        public int GetInteger(string name)
        {
            return _Ints.TryGetValue(name, out var v) ? v : 0;
        }

        public void SetInteger(string name, int value)
        {
            _Ints[name] = value;
        }

        /// <summary>
        /// Triggers are only counted here and fire the attached actions at once, whereas in Unity a
        /// trigger stays set until a state-machine transition consumes it.
        /// </summary>
        public void SetTrigger(string name)
        {
            _TriggerCounts[name] = TriggerSetCount(name) + 1;
            Fire(name);
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            _LayerWeights[layerIndex] = weight;
        }

        public int TriggerSetCount(string name)
        {
            return _TriggerCounts.TryGetValue(name, out var n) ? n : 0;
        }

        public void AddAnimationEvent(string parameter, Action action)
        {
            if (!_Events.TryGetValue(parameter, out var list))
            {
                _Events[parameter] = list = new List<Action>();
            }
            list.Add(action);
        }

        private void Fire(string parameter)
        {
            if (isActiveAndEnabled && _Events.TryGetValue(parameter, out var list))
            {
                foreach (var action in list.ToArray())
                {
                    action();
                }
            }
        }
    }
}
