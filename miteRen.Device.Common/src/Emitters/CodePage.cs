namespace miteRen.Device.Common.Emitters
{
    /// <summary>
    /// Character code tables selected with ESC t n.
    /// </summary>
    public enum CodePage
    {
        PC852_LATIN2 = 18
    }
}
