namespace dorvatra.models
{
    /// <summary>
    /// Stability factor (Ku) of one trial slip surface of a slope analysis; X and Y locate the
    /// centre of the surface's circle on the section (distance along it and height).
    /// </summary>
    public class KuInfo
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Ku { get; set; }

        public KuInfo(double pX, double pY, double pKu)
        {
            X = pX;
            Y = pY;
            Ku = pKu;
        }
    }
}
