/*
 * Pair of integer X and Y values; the setters are private, so only the constructor assigns them.
 */
namespace dorvatra.common
{
    public struct Coordinate
    {
        public Coordinate(int x, int y)
            : this()
        {
            Y = y;
            X = x;
        }
        public int Y
        {
            get;
            private set;
        }
        public int X
        {
            get;
            private set;
        }
    }
}
