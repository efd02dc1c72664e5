/*
 * Stores one state per StateType, so Find returns the state for a type, or null when none was
 * added.
 */
using System.Collections.Generic;

namespace Vallerio.SpaceMaker
{
    public class Context
    {
        private Dictionary<StateType, BaseState> Container { get; } = new();

        public BaseState Find(StateType type)
        {
            if (Container.TryGetValue(type, out var find))
                return find;

            return null;
        }

        public IEnumerable<BaseState> GetValues() => Container.Values;

        public void AddAll(params BaseState[] states)
        {
            // Replaces rather than appends, so earlier states are dropped. Two states with the
            // same Type make Dictionary.Add throw.
            Container.Clear();

            if (states == null || states.Length == 0)
                return;

            foreach (var state in states)
            {
                Container.Add(state.Type, state);
            }
        }
    }
}
