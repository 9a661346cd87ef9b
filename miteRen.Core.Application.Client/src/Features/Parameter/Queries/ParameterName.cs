namespace miteRen.Core.Application.Client.Features.Parameter.Queries;

/// <summary>
/// Names of the device parameters the register reads through <see cref="GetParameterQuery"/>.
/// Parameters are stored under their plain names (as "Zoom" or "InputMode" are).
/// </summary>
public static class ParameterName
{
    public const string LogoutAfterIssuing = nameof(LogoutAfterIssuing);
    public const string DefaultInvoiceOutput = nameof(DefaultInvoiceOutput);
    public const string PromptForItemSelectionDetails = nameof(PromptForItemSelectionDetails);
    public const string LoginFocusMode = nameof(LoginFocusMode);
}
