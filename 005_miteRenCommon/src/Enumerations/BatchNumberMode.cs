namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// None is 0, the default for an unset batch number mode.
    /// </summary>
    public enum BatchNumberMode
    {
        None,
        Validated,
        Inserted,
        NoValidation
    }
}
