using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.Toolbar;

/// <summary>
/// Toolbar slot of the HTML template view; it takes no parameters and renders nothing of its own.
/// </summary>
public class HtmlTemplateToolbar : ComponentBase
{
}
