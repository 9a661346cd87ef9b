using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Print;

public partial class PosPrinterPortraitDialogContent : BasePosPrinterDialogContent
{
}
