/*
 * Lazily computed node: a deduction builds the value from other nodes, and the result is cached
 * until an upstream change invalidates it. Deductions read their inputs only through a Gate, which
 * registers this output as a dependent of each source it reads, so later changes there reach it. A
 * read calls Precache, which recomputes only while IsValid is false. The invalidation strategy
 * decides whether invalidation just marks the cache stale or recomputes at once and passes the
 * change on only when the value really differs.
 */
using System;

namespace dorvatra.framework
{
    public sealed class Output<T> : DataNode<T>, IOutput
    {
        private readonly DeductionType m_deductionType;
        private readonly InvalidationStrategy m_invalidationStrategy;
        /// <summary>
        /// Stored untyped; Deduce casts it by m_deductionType, and only the private constructor
        /// called from the factories pairs the two.
        /// </summary>
        private readonly object m_providedDeductionFunction;

        /// <summary>
        /// Starts false, so the first read always runs the deduction.
        /// </summary>
        public bool IsValid { get; private set; } = false;

        public override void Invalidate()
        {
            switch(m_invalidationStrategy)
            {
                // Marks the cache stale without recomputing and passes the invalidation down; the
                // work happens on the next read.
                case InvalidationStrategy.Always:
                    IsValid = false;
                    foreach (var dependentNode in DependentNodes)
                    {
                        dependentNode.Invalidate();
                    }
                    break;
                // Recomputes at once and stops the cascade when the result is equal, e.g. 5 to 5
                // stops here, 5 to 6 reaches the dependents; IsValid stays true.
                case InvalidationStrategy.OnlyIfValueChanged:
                    if ( IsValid )
                    {
                        var oldValue = Value;
                        var newValue = Deduce();

                        // Compared through object.Equals, so a deduction returning null here is
                        // handled.
                        if ( !object.Equals( newValue, oldValue ) )
                        {
                            Value = newValue;
                            foreach ( var dependentNode in DependentNodes )
                            {
                                dependentNode.Invalidate();
                            }
                        }
                    }
                    else
                    {
                        // Never computed, so there is nothing to compare against; dependents are
                        // invalidated unconditionally and this node stays invalid.
                        foreach ( var dependentNode in DependentNodes )
                        {
                            dependentNode.Invalidate();
                        }
                    }
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        public override T ProvideToAnonymousRequester()
        {
            Precache();
            return Value;
        }

        private T Deduce()
        {
            // A fresh gate tied to this output, so each source the deduction reads adds this
            // output as its dependent.
            var termsGate = new Gate( this );

            switch( m_deductionType )
            {
                case DeductionType.Cached:
                {
                    var deduction = (Deduction)m_providedDeductionFunction;
                    return deduction( termsGate );
                }

                case DeductionType.CachedInBuffer:
                {
                    var deduction = (DeductionWithBuffer)m_providedDeductionFunction;
                    // The previous value goes in as the buffer, and whatever the deduction returns
                    // becomes the new value.
                    return deduction( termsGate, Value );
                }

                case DeductionType.CachedInSameBuffer:
                {
                    var deduction = (DeductionWithSameBuffer)m_providedDeductionFunction;
                    // The deduction edits Value in place, so Value itself is the result.
                    deduction( termsGate, Value );
                    return Value;
                }

                default:
                    throw new InvalidOperationException();
            }
        }

        public void Precache()
        {
            if (!IsValid)
            {
                Value = Deduce();
                IsValid = true;
            }
        }

        /// <summary>
        /// Recomputes even when the cache is valid.
        /// </summary>
        public void ForcePrecaching()
        {
            Value = Deduce();
            IsValid = true;
        }

        public struct Gate
        {
            private readonly Output<T> m_destination;
            public Gate(Output<T> destination)
            {
                m_destination = destination;
            }
            public TRequested Get<TRequested>( DataNode<TRequested> source )
            {
                // Registering before reading makes later invalidations of the source reach this
                // output.
                source.AddDependentNode( m_destination );
                return source.ProvideToAnonymousRequester();
            }
        }

        public delegate T Deduction( Gate gate );
        public delegate T DeductionWithBuffer( Gate gate, T buffer );
        public delegate void DeductionWithSameBuffer( Gate gate, T buffer );

        private Output(object deductionFunction, DeductionType deductionType, InvalidationStrategy invalidationStrategy)
        {
            m_providedDeductionFunction = deductionFunction;
            m_deductionType = deductionType;
            m_invalidationStrategy = invalidationStrategy;
        }

        public static Output<T> Cached(Deduction deduction, InvalidationStrategy invalidationStrategy = InvalidationStrategy.Always)
            => new Output<T>( deduction, DeductionType.Cached, invalidationStrategy );

        public static Output<T> CachedInBuffer( T initialBuffer, DeductionWithBuffer deduction )
        {
            return new Output<T>(deduction, DeductionType.CachedInBuffer, InvalidationStrategy.Always) { Value = initialBuffer };
        }

        public static Output<T> CachedInSameBuffer( T initialBuffer, DeductionWithSameBuffer initialDeduction, 
                                                    params DeductionWithSameBuffer[] deductionChain)
        {
            var output  = new Output<T>(initialDeduction, DeductionType.CachedInSameBuffer, InvalidationStrategy.Always);
            output.Value = initialBuffer;

            foreach (var chainedDeduction in deductionChain)
            {
                // Copied per iteration so each wrapper precaches its own predecessor.
                var prev = output;

                //In-lining chained deduction to guarantee re-calculation
                var current = new DeductionWithSameBuffer( (gate, buffer) =>
                {
                    prev.Precache();
                    chainedDeduction( gate, buffer );
                } );

                output = new Output<T>( current, DeductionType.CachedInSameBuffer, InvalidationStrategy.Always );
                output.Value = initialBuffer;

                // Invalidating any earlier link reaches the last one, which is the one returned.
                prev.AddDependentNode( output );
            }
            return output;
        }

        /// <summary>
        /// Returns Value without Precache, so it may be stale or still the initial buffer.
        /// </summary>
        public T ExtractCurrentCache()
        {
            return Value;
        }
    }

}
