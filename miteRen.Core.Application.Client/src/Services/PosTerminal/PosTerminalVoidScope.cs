namespace miteRen.Core.Application.Client.Services.PosTerminal;

/// <summary>
/// Defines which transactions can be voided by POS Terminal Monri.
/// </summary>
public enum PosTerminalVoidScope
{
    /// <summary>
    /// Values are explicit, so keep them stable if they are stored.
    /// </summary>
    None = 0,
    LastInvoiceOnly = 1,
    AnyInvoice = 2
}
