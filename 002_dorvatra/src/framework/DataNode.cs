/*
 * Base types for a dependency graph in which each node keeps the nodes that read it, so
 * invalidating it can be passed on to them.
 */
using System;
using System.Collections.Generic;

namespace dorvatra.framework
{
    public abstract class DataNode
    {
        protected List<DataNode> DependentNodes = new List<DataNode>();

        public abstract void Invalidate();

        public void AddDependentNode(DataNode node)
        {
            // Gate.Get registers a reader on every read, so this check keeps each dependent listed
            // once.
            if (!DependentNodes.Contains(node))
                DependentNodes.Add(node);
        }
    }

    public abstract class DataNode<T> : DataNode
    {
        protected T Value;

        public abstract T ProvideToAnonymousRequester();
    }
}
