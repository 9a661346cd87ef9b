namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Values of the CompoundItemMode parameter, which the parameter loader keeps as a plain int
    /// (0 is the unset default), so the callers compare it with these constants directly.
    /// Standard is 0 (the checks that read "mode is Standard" elsewhere read "mode == 0");
    /// ChildItemOnly is 1 (the calculation services calculate only the sub-items in mode 1).
    /// </summary>
    public static class CompoundItemMode
    {
        public const int Standard = 0;
        public const int ChildItemOnly = 1;
        public const int CompoundItemOff = 2;
    }
}
