/*
 * Accumulates values that belong to a coordinate band and reports their mean, together with the
 * band's bounds and midpoint. A band marked first also accepts coordinates below its range, and a
 * band marked last accepts coordinates above it, so a row of bands can cover every coordinate.
 */
namespace dorvatra.models
{
    public class AvgBand
    {
        private int count;
        private double sumval;
        
        public bool isFirst { get; private set;}
        public bool isLast { get; private set;}

        public double minCoord { get; private set;}
        public double maxCoord { get; private set;}
        public double avgCoord { get; private set;}
     
        
        /// <summary>
        /// The mean of the added values, or 0 when none were added, which avoids dividing by zero;
        /// adding 2 and 4 gives 3.
        /// </summary>
        public double val
        {
            get
            {
                if (count > 0)
                {
                    return sumval / count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public AvgBand(double pminCoord, double pmaxCoord, bool pisFirst = false, bool pisLast = false)
        {
            minCoord = pminCoord; maxCoord = pmaxCoord;
            isFirst = pisFirst; isLast = pisLast;
            avgCoord = minCoord + (maxCoord - minCoord) / 2.0;
            count = 0; sumval = 0;
        }

        public void AddValue(double pval)
        {
            sumval += pval;
            count++;
        }

        public void SetFirst()
        {
            isFirst = true;
        }
        public void SetLast()
        {
            isLast = true;
        }

        /// <summary>
        /// The lower bound is inclusive and the upper bound exclusive, so a coordinate on a
        /// boundary shared by two bands falls into only the upper one.
        /// </summary>
        public bool CheckCoord(double pcoord)
        {
            bool res = false;
            if (pcoord >= minCoord && pcoord < maxCoord)
            {
                return true;
            }
            else if (pcoord < minCoord && isFirst)
            {
                return true;
            }
            else if (pcoord >= maxCoord && isLast)
            {
                return true;
            }
            return res;
        }
    }
}
