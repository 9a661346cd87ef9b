namespace miteRen.Common.Models
{
    /// <summary>
    /// Values of CommonParamModel.LegalPersonDiscountPriorityMode, which is kept as a plain int, so
    /// the callers compare it with these constants directly (the same order as the 0–3 checks in
    /// the invoice view model).
    /// </summary>
    public static class LegalPersonDiscountPriorityModeEnum
    {
        public const int LegalPersonFirst = 0;
        public const int LegalPersonAlwaysFirst = 1;
        public const int HigherFirst = 2;
        public const int LowerFirst = 3;
    }
}
