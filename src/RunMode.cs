namespace ValviRix
{
    /// <summary>
    /// Application isolation modes; the values are those of the metabase's AppIsolated property.
    /// </summary>
    public enum RunMode
    {
        InProc,
        OutOfProc,
        Pooled
    }
}
