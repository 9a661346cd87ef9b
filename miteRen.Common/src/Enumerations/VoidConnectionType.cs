namespace miteRen.Common.Enumerations;

public enum VoidConnectionType
{
    /// <summary>
    /// Zero is the default, so unset configuration allows void through the backend.
    /// </summary>
    Backend = 0,
    SalesBook = 1, // storno je mogoče samo v prodajni knjigi
    None = 2,  // storno ni mogoč
    Cashier = 3
}
