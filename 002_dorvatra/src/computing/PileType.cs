namespace dorvatra.computing
{
    /// <summary>
    /// Driven pile types of the Schmertmann method, in the order of the pile type list of
    /// Pile_Form (Pile.PileTypeIndex).
    /// </summary>
    public enum PileType
    {
        Wooden = 0,
        Concrete = 1,
        SteelPipeLight = 2
    }
}
