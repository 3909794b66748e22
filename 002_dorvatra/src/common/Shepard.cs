using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.common
{
    /// <summary>
    /// Shepard interpolation (inverse distance weighting, weight 1/d²) over the n nearest data
    /// points. With one group it works in 3D; with several groups the points are split into
    /// equal depth bands between the lowest and the highest z, and a value is interpolated in
    /// plan (x, y) from the points of the band that holds its z.
    /// </summary>
    public class Shepard
    {
        private readonly List<ApproxyEntry> dataEntries;
        private readonly int groupNum;
        private readonly double minZ;
        private readonly double maxZ;
        private readonly List<ApproxyEntry>[] groups;

        public Shepard(List<ApproxyEntry> pdataEntries, int pgroupNum = 1)
        {
            dataEntries = pdataEntries ?? new List<ApproxyEntry>();
            groupNum = pgroupNum;
            if (groupNum > 1 && dataEntries.Count > 0)
            {
                minZ = dataEntries.Min(e => e.z);
                maxZ = dataEntries.Max(e => e.z);
                groups = new List<ApproxyEntry>[groupNum];
                for (int i = 0; i < groupNum; i++)
                {
                    groups[i] = new List<ApproxyEntry>();
                }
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
            if (maxZ <= minZ)
            {
                return 0;
            }
            int g = (int)Math.Floor((z - minZ) / (maxZ - minZ) * groupNum);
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
                source = groups[GetGroup(z)];
                // An empty band borrows the points of the nearest band that has any.
                if (source.Count == 0)
                {
                    int g0 = GetGroup(z);
                    for (int d = 1; d < groupNum && source.Count == 0; d++)
                    {
                        if (g0 - d >= 0 && groups[g0 - d].Count > 0) source = groups[g0 - d];
                        else if (g0 + d < groupNum && groups[g0 + d].Count > 0) source = groups[g0 + d];
                    }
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
