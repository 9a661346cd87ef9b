namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// None is 0, the default; Info has the highest value, 4.
    /// </summary>
    public enum LogType
    {
        None,
        Exception,
        Error,
        Warning,
        Info
    }
}
