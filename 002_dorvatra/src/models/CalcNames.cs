namespace dorvatra.models
{
    /// <summary>
    /// Characteristic type ids (chartypes.id) of the strength and deformation characteristics,
    /// used as the second argument of TestPlace.GetTPCM.
    /// </summary>
    public enum CalcNames
    {
        /// <summary>Deformation modulus E.</summary>
        emph = 11,
        /// <summary>Angle of internal friction phi.</summary>
        teta = 17,
        /// <summary>Cohesion c.</summary>
        cia = 20,
        /// <summary>Poisson's ratio v.</summary>
        tsa = 12
    }
}
