/*
 * Shows one of several caller-supplied templates for an error, picked by the exception type name
 * in ExceptionName, and wraps it in a div. Four names are recognised; any other value, including
 * null, falls through to DefaultExceptionTemplate.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Presentation.Client.Shared.Components.ExceptionActions;

public class ExceptionToActionResolver : ComponentBase
{
    [Parameter] public string ExceptionName { get; set; }
    [Parameter] public string ExceptionMessage { get; set; }
    [Parameter] public RenderFragment LoginToServerExceptionTemplate { get; set; }
    [Parameter] public RenderFragment NoInternetAccessExceptionTemplate { get; set; }
    [Parameter] public RenderFragment DataTableSyncOnServerExceptionTemplate { get; set; }
    [Parameter] public RenderFragment DefaultExceptionTemplate { get; set; }
    [Parameter] public RenderFragment SQLiteExceptionTemplate { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The match is exact and case-sensitive: "SqliteException" selects
        // SQLiteExceptionTemplate, but "SQLiteException" goes to the default. Each branch has its
        // own sequence numbers, so a change of choice is diffed as different content.
        switch (ExceptionName)
        {
            case "LoginToServerException":
                __builder.OpenElement(0, "div");
__builder.AddContent(1, LoginToServerExceptionTemplate);
__builder.CloseElement();
                break;
            case "NoInternetAccessException":
                __builder.OpenElement(2, "div");
__builder.AddContent(3, NoInternetAccessExceptionTemplate);
__builder.CloseElement();
                break;
            case "DataTableSyncOnServerException":
                __builder.OpenElement(4, "div");
__builder.AddContent(5, DataTableSyncOnServerExceptionTemplate);
__builder.CloseElement();
                break;
            case "SqliteException":
                __builder.OpenElement(6, "div");
__builder.AddContent(7, SQLiteExceptionTemplate);
__builder.CloseElement();
                break;
            default:
                __builder.OpenElement(8, "div");
__builder.AddContent(9, DefaultExceptionTemplate);
__builder.CloseElement();
                break;
        }
    }
}
