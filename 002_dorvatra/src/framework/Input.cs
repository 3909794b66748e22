/*
 * Source node whose value is set from outside; changing it through Set or Mutate invalidates every
 * registered dependent so that they recompute when next read.
 */
using System;

namespace dorvatra.framework
{
    public sealed class Input<T> : DataNode<T>
    {
        public override void Invalidate()
        {
            foreach (var dependentNode in DependentNodes)
            {
                dependentNode.Invalidate();
            }
        }

        public override T ProvideToAnonymousRequester()
        {
            return Value;
        }

        public void Set(T value)
        {
            Value = value;
            Invalidate();
        }
        public void Mutate(Action<T> mutator)
        {
            // The value is changed in place, which matters for reference types; dependents are
            // invalidated whether or not anything changed.
            mutator.Invoke(Value);
            Invalidate();
        }

        public Input(T initialValue)
        {
            Value = initialValue;
        }
    }
}
