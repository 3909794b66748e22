namespace dorvatra.framework
{
    /// <summary>
    /// A value that carries nothing: the result type of an output that is computed only for its
    /// side effects (Output&lt;EmptyType&gt;).
    /// </summary>
    public struct EmptyType
    {
    }
}
