namespace dorvatra.models
{
    /// <summary>
    /// Kind of field test a pile calculation of a test place is based on (pileinfo.link_method);
    /// the values are the test type ids.
    /// </summary>
    public enum testplace_methods
    {
        meth_static_probbing = 1,
        meth_dynamic_probbing = 2
    }
}
