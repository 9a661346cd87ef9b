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
        NoValidation,
        // Names the presentation code uses for the modes above.
        NoBatchNumber = None,
        Disabled = None,
        Required = Validated,
        ManualRequired = Inserted,
        RequiredManual = Inserted,
        NoControll = NoValidation,
        // Modes the presentation code tells apart that the values above do not carry.
        Default,
        Optional,
        OptionalManual,
        RequiredInternal,
        PredefinedNoEmpty,
        EnterAndSearch,
        EnterEditChoose,
        SearchLowestDateExpiration,
        NoBatchNumberSkip
    }
}
