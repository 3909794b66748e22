/*
 * Splits the real line at a list of edge values into consecutive segments, where segment i runs
 * from edges[i] to edges[i+1]. The lookups scan the edges from the left, so the edges are expected
 * in ascending order. They differ only in which segment gets a point lying exactly on an edge, and
 * each reports -1 or false for a point outside the range. The enumerator yields the segments in
 * order. Construction copies the edges with ToArray.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.computing
{
    struct RealNumbersSegment
    {
        public readonly double Begin;
        public readonly double End;

        public RealNumbersSegment(double begin, double end)
        {
            Begin = begin;
            End = end;
        }

        public double Middle { get { return (Begin + End) * 0.5; } }
        public double Length { get { return End - Begin; } }
    }

    struct NumlineSegmentation
    {
        double[] m_edges;

        public NumlineSegmentation(IEnumerable<double> edges) { m_edges = edges.ToArray(); }
        public static NumlineSegmentation Consume(params double[] edges) { return new NumlineSegmentation { m_edges = edges.ToArray() }; }

        public RealNumbersSegment this[int index] { get { return new RealNumbersSegment(m_edges[index], m_edges[index + 1]); } }
        public int SegmentsCount { get { return m_edges.Length - 1; } }

        public Enumerator GetEnumerator() { return new Enumerator(this); }
        
        /// <summary>
        /// Segments are half-open, [edges[i], edges[i+1]). With edges 0, 1, 2, x = 1 gives 1 and x
        /// = 2 gives -1.
        /// </summary>
        public bool TryFindSegment_ExcludeRightmostBound(double x, out int index)
        {
            if (x < m_edges[0])
            {
                index = -1;
                return false;
            }
            for (int i=1; i < m_edges.Length; ++i)
            {
                if (x < m_edges [i])
                {
                    index = i-1;
                    return true;
                }
            }
            index = -1;
            return false;
        }

        /// <summary>
        /// Segments are closed on the right, so an interior edge joins the segment on its left.
        /// With edges 0, 1, 2, x = 1 gives 0 and x = 2 gives 1.
        /// </summary>
        public bool TryFindSegment_FavorLeft(double x, out int index)
        {
            if (x < m_edges[0])
            {
                index = -1;
                return false;
            }
            for (int i=1; i < m_edges.Length; ++i)
            {
                if (x <= m_edges[i])
                {
                    index = i - 1;
                    return true;
                }
            }
            index = -1;
            return false;
        }

        /// <summary>
        /// An interior edge joins the segment on its right, yet the last edge still counts as part
        /// of the last segment. With edges 0, 1, 2, x = 0.5 gives 0, while x = 1 and x = 2 both
        /// give 1.
        /// </summary>
        public bool TryFindSegment_FavorRight(double x, out int index)
        {
            if (x < m_edges[0])
            {
                index = -1;
                return false;
            }
            for (int i=1; i < m_edges.Length - 1; ++i)
            {
                if (x < m_edges [i])
                {
                    index = i - 1;
                    return true;
                }
            }
            if (x <= m_edges[m_edges.Length - 1])
            {
                index = m_edges.Length - 2;
                return true;
            }
            index = -1;
            return false;
        }

        /// <summary>
        /// Returns -1 for a point outside the range, because the Try method sets index to -1 when
        /// it fails.
        /// </summary>
        public int FindSegment_ExcludeRightmostBound(double x) 
        { 
            int index; 
            TryFindSegment_ExcludeRightmostBound(x, out index);
            return index;
        }

        public int FindSegment_FavorLeft(double x)
        {
            int index;
            TryFindSegment_FavorLeft(x, out index);
            return index;
        }

        public int FindSegment_FavorRight(double x)
        {
            int index;
            TryFindSegment_FavorRight(x, out index);
            return index;
        } 

        /// <summary>
        /// Lets foreach iterate over the segments by pattern. It holds a copy of the struct, which
        /// shares the same edge array.
        /// </summary>
        public struct Enumerator
        {
            NumlineSegmentation source;
            int index;

            public Enumerator(NumlineSegmentation source)
            {
                this.source = source;
                this.index = -1;
            }

            /// <summary>
            /// Valid only after MoveNext has returned true; before that, index is -1 and the
            /// indexer reads outside the array.
            /// </summary>
            public RealNumbersSegment Current { get { return source[index]; } }

            public bool MoveNext()
            {
                ++index;
                return index < source.SegmentsCount;
            }

            public void Reset()
            {
                index = -1;
            }
        }
    }
}
