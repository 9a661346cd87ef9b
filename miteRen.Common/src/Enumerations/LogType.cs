namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// None is 0, the default; Debug, the most detailed, has the highest value, 5.
    /// </summary>
    public enum LogType
    {
        None,
        Exception,
        Error,
        Warning,
        Info,
        Debug
    }
}
