namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Scope a saved register view applies to: the whole company (0) or this device (1).
    /// </summary>
    public enum ViewLayoutMode
    {
        Company = 0,
        Device = 1
    }
}
