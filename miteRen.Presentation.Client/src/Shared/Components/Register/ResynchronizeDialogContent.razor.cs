/*
 * Code-behind for a dialog body about unsynchronized documents. The parent supplies the count, the
 * document type and an error text that defaults to empty rather than null.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Enumerations;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class ResynchronizeDialogContent : ComponentBase
{
    [Parameter] public int UnsynchronizedCount { get; set; }
    [Parameter] public DocumentType DocumentType { get; set; }
    
    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    [Parameter] public string UnsyncError { get; set; } = string.Empty;
}
