namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// How weighted EAN codes are read (CommonParamModel.WeightedEANCodesMode, an int).
    /// </summary>
    public enum WeightedEANCodesMode
    {
        Disabled = 0,
        // The item id is read from the code as its configuration places it.
        IDFromConfiguration = 1,
        // The item is found by the code's PLU part.
        IDFromConfigurationAndPLUCode = 2
    }
}
