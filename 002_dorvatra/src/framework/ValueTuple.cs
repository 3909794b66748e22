/*
 * Holds two values of any types as a fixed pair that cannot change after construction.
 */
using System;

namespace dorvatra.framework
{
    struct ValueTuple<TItem1, TItem2>
    {
        public readonly TItem1 Item1;
        public readonly TItem2 Item2;
        /// <summary>
        /// The fields are readonly, so this constructor is the only place that assigns them.
        /// </summary>
        public ValueTuple(TItem1 item1, TItem2 item2)
        {
            this.Item1 = item1;
            this.Item2 = item2;
        }
    }
}
