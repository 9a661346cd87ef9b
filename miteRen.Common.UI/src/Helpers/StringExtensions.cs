namespace miteRen.Common.UI.Helpers
{
    /// <summary>
    /// Null-safe string checks written as extensions, e.g. <c>Model.DeviceName.IsNullOrEmpty()</c>.
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string? value) => string.IsNullOrEmpty(value);

        public static bool IsNotNullOrEmpty(this string? value) => !string.IsNullOrEmpty(value);

        /// <summary>
        /// True when the string holds more than white space.
        /// </summary>
        public static bool HasValue(this string? value) => !string.IsNullOrWhiteSpace(value);
    }
}
