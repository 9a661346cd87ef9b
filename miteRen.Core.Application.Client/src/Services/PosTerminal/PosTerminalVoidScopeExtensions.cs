namespace miteRen.Core.Application.Client.Services.PosTerminal;

/// <summary>
/// Any other scope value, including ones added later, makes every invoice non-voidable.
/// </summary>
public static class PosTerminalVoidScopeExtensions
{
    // True when an invoice is still voidable under the given scope.
    public static bool Allows(this PosTerminalVoidScope scope, bool isLastInvoice) =>
        scope == PosTerminalVoidScope.AnyInvoice ||
        (scope == PosTerminalVoidScope.LastInvoiceOnly && isLastInvoice);
}
