namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// AutomaticVoid is negative, so Draft, value 0, is the default.
    /// </summary>
    public enum DocumentStatus
    {
        AutomaticVoid = -1,
        Draft = 0,
        Completed = 1,
        // A draft held by another operation, which an empty-draft start leaves alone.
        Blocked = 2
    }
}
