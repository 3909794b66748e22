using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.common
{
    /// <summary>
    /// Shepard interpolation (inverse distance weighting, weight 1/d²) over the n nearest data
    /// points. With one group it works in 3D. With several groups (Shepard 2D) a value is
    /// interpolated in plan (x, y) from the points of the depth band that holds its z; the bands
    /// are made as Kriging makes its groups: a given count gives equal bands between the lowest
    /// and the highest z, and a count of 0 gives bands one smallest z spacing high, each holding,
    /// per plan position, the lowest point at or above the band's lower edge.
    /// </summary>
    public class Shepard : ApproxyMethodBase
    {
        private readonly List<ApproxyEntry> dataEntries;
        private readonly List<ApproxyEntry>[] groups;
        private readonly double bandHeight;

        public Shepard(List<ApproxyEntry> pdataEntries, int pgroupNum = 1)
        {
            dataEntries = pdataEntries ?? new List<ApproxyEntry>();
            groupNum = pgroupNum;
            if (groupNum == 1 || dataEntries.Count == 0)
            {
                return;
            }
            minZ = dataEntries.Min(e => e.z);
            maxZ = dataEntries.Max(e => e.z);
            bool derived = groupNum <= 0;
            if (derived)
            {
                // The smallest gap between z-sorted points, ignoring gaps of 1e-5 or less.
                double spacing = double.MaxValue;
                double prev = 0;
                bool first = true;
                foreach (ApproxyEntry e in dataEntries.OrderBy(e => e.z))
                {
                    if (!first && e.z - prev > 0.00001 && e.z - prev < spacing)
                        spacing = e.z - prev;
                    first = false;
                    prev = e.z;
                }
                if (spacing == double.MaxValue)
                {
                    // All points share one z: a single band.
                    groupNum = 1;
                    return;
                }
                groupNum = Math.Max(1, Convert.ToInt32(Math.Ceiling((maxZ - minZ) / spacing)));
                bandHeight = spacing;
            }
            else
            {
                bandHeight = (maxZ - minZ) / groupNum;
            }

            groups = new List<ApproxyEntry>[groupNum];
            for (int i = 0; i < groupNum; i++)
            {
                groups[i] = new List<ApproxyEntry>();
            }
            if (derived)
            {
                for (int i = 0; i < groupNum; i++)
                {
                    double lower = minZ + i * bandHeight;
                    HashSet<Tuple<double, double>> taken = new HashSet<Tuple<double, double>>();
                    foreach (ApproxyEntry e in dataEntries.Where(e => e.z >= lower - 0.00001).OrderBy(e => e.z).ThenBy(e => e.x).ThenBy(e => e.y))
                    {
                        if (taken.Add(Tuple.Create(e.x, e.y)))
                            groups[i].Add(e);
                    }
                }
            }
            else
            {
                foreach (ApproxyEntry e in dataEntries)
                {
                    groups[GetGroup(e.z)].Add(e);
                }
            }
        }

        /// <summary>
        /// Band index of a depth; depths outside the data range go to the first or last band.
        /// </summary>
        private int GetGroup(double z)
        {
            if (maxZ <= minZ || bandHeight <= 0)
            {
                return 0;
            }
            // The small addend keeps a z on a band edge from falling below it by rounding.
            int g = (int)Math.Floor((z - minZ) / bandHeight + 1e-9);
            if (g < 0) g = 0;
            if (g >= groupNum) g = groupNum - 1;
            return g;
        }

        /// <summary>
        /// Interpolated value at (x, y, z) from the n nearest points (all points when n is less
        /// than 1 or exceeds their number). A point nearer than epsilon gives its own value. 0
        /// when there are no points to use.
        /// </summary>
        public double GetVal(double x, double y, double z, double epsilon, double n)
        {
            bool planOnly = groups != null;
            List<ApproxyEntry> source = dataEntries;
            if (planOnly)
            {
                int g0 = GetGroup(z);
                source = groups[g0];
                // An empty band borrows the points of the nearest band that has any.
                for (int d = 1; d < groupNum && source.Count == 0; d++)
                {
                    if (g0 - d >= 0 && groups[g0 - d].Count > 0) source = groups[g0 - d];
                    else if (g0 + d < groupNum && groups[g0 + d].Count > 0) source = groups[g0 + d];
                }
            }
            if (source.Count == 0)
            {
                return 0;
            }

            int count = (int)Math.Round(n);
            if (count < 1 || count > source.Count)
            {
                count = source.Count;
            }

            IEnumerable<KeyValuePair<double, double>> nearest = source
                .Select(e => new KeyValuePair<double, double>(
                    (e.x - x) * (e.x - x) + (e.y - y) * (e.y - y) + (planOnly ? 0 : (e.z - z) * (e.z - z)),
                    e.val))
                .OrderBy(p => p.Key)
                .Take(count);

            double weights = 0;
            double sum = 0;
            foreach (KeyValuePair<double, double> p in nearest)
            {
                // Key is the squared distance, so 1/Key is the weight 1/d².
                if (p.Key < epsilon * epsilon)
                {
                    return p.Value;
                }
                weights += 1.0 / p.Key;
                sum += p.Value / p.Key;
            }
            return sum / weights;
        }
    }
}
