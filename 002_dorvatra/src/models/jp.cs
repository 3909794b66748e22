namespace dorvatra.models
{
    /// <summary>
    /// A point paired with its distance to some reference point, used to sort and filter
    /// neighbours (StabilitySlope.GetNeighbors).
    /// </summary>
    public class jp<T1, T2>
    {
        /// <summary>
        /// The point
        /// </summary>
        public T1 Point { get; set; }

        /// <summary>
        /// Its distance to the reference point
        /// </summary>
        public T2 Distance { get; set; }

        public jp(T1 pPoint, T2 pDistance)
        {
            Point = pPoint;
            Distance = pDistance;
        }
    }
}
