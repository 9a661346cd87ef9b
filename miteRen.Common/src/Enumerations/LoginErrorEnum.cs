namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// None is 0, so an unset value means no error.
    /// </summary>
    public enum LoginErrorEnum
    {
        None,               // brez napake
        UserPassError,      // uporabnik oz. geslo sta neveljavna
        ConnError,          // napaka pri povezavi na backend
        NotDefinedError,    // prisotni so še neopredeljeni vnosi (npr. glava RG23)
    }
}
