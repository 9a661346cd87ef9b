/*
 * Plain data for one register menu entry: its text, icon and icon class, a separator flag, and
 * optional invoice or portrait states.
 */
using miteRen.Core.Application.Client.Common;

namespace miteRen.Presentation.Client.Model.Register;

public class RegisterMenuItem
{
    public string Id { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
    public string Icon { get; set; } = string.Empty;
    public string IconClass { get; set; } = string.Empty;
    public bool Separator { get; set; }

    public RegisterInvoiceState? InvoiceState { get; set; }
    public RegisterPortraitState? PortraitState { get; set; }
}
