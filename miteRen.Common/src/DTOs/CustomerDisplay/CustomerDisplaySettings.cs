/*
 * Declares the enumerations that choose a customer display's mode, content type, source and
 * receipt side, plus percent bounds for the receipt's width.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs.CustomerDisplay
{
    public enum CustomerDisplayMode
    {
        /// <summary>
        /// Html is 0, so an unset mode defaults to Html rather than None.
        /// </summary>
        Html = 0,
        Playlist = 1,
        None = 2
    }

    public enum CustomerDisplayContentType
    {
        Html = 0,
        Image = 1,
        Video = 2,
        Auto = 3
    }

    public enum CustomerDisplaySourceType
    {
        Package = 0,
        Url = 1
    }

    public enum CustomerDisplayReceiptSide
    {
        /// <summary>
        /// Right is 0, so an unset receipt side puts the receipt on the right, not None.
        /// </summary>
        Right = 0,
        Left = 1,
        None = 2
    }

    /// <summary>
    /// Receipt width bounds in percent; the default of 33 sits inside the 20 to 80 range.
    /// </summary>
    public static class CustomerDisplayLayoutConstraints
    {
        public const int DefaultReceiptWidthPercent = 33;
        public const int MinimumReceiptWidthPercent = 20;
        public const int MaximumReceiptWidthPercent = 80;
    }
}
