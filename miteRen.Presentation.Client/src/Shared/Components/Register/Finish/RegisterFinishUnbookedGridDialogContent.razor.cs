/*
 * Dialog content that takes a list of register invoices as grid data; it defaults to empty.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public partial class RegisterFinishUnbookedGridDialogContent : ComponentBase
{
    [Parameter]
    public List<RegisterInvoiceDto> GridData { get; set; } = [];
}
