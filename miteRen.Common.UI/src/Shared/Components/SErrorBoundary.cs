/*
 * Catches exceptions thrown by its child content and reports them through the dialog service
 * instead of showing error markup. Each error opens a borderless, headerless dialog that hosts
 * SErrorBoundaryDialogContent with a message, the stack trace and one Ok button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using System;
using System.Threading.Tasks;
using Telerik.Blazor;

namespace miteRen.Common.UI.Shared.Components;

public class SErrorBoundary : ErrorBoundary
{
    [Inject] private ISDialogService DialogService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Replaces the base rendering, so ChildContent is still emitted after an error and
        // ErrorContent is never used.
        builder.AddContent(0, ChildContent);
    }

    protected override Task OnErrorAsync(Exception exception)
    {

        // Without an injected dialog service the error is dropped and no dialog appears.
        if (DialogService == null) return Task.CompletedTask;

        //Call Error dialog

        if (exception is UserFriendlyException exc)
        {
            DialogService
                .Show<SErrorBoundaryDialogContent>(string.Empty,
                p =>
                {
                    // A UserFriendlyException supplies text meant for the user; a null message
                    // becomes an empty string so the parameter is always set.
                    p.Add("Message", exc.UserMessage ?? string.Empty);
                    p.Add("StackTrace", exc.StackTrace ?? string.Empty);
                }
                ,
                dialogOptions =>
                {
                    dialogOptions.ShowContentBorder = false;
                    dialogOptions.Header = false;
                    dialogOptions.UseFooterBackgroundShading = false;
                    dialogOptions.AddPrimaryFooterButton(b =>
                    {
                        b.ButtonId = SDialogButtonId.btnOk;
                        b.Text = "Ok";
                    });
                }
                );

        }
        else
        {

            DialogService
                .Show<SErrorBoundaryDialogContent>(string.Empty,
                p =>
                {
                    // Any other exception shows only its type name, such as
                    // InvalidOperationException, and not its message.
                    p.Add("Message", exception.GetType().Name ?? string.Empty);
                    p.Add("StackTrace", exception.StackTrace ?? string.Empty);
                }
                ,
                dialogOptions =>
                {
                    dialogOptions.ShowContentBorder = false;
                    dialogOptions.Header = false;
                    dialogOptions.UseFooterBackgroundShading = false;
                    dialogOptions.AddPrimaryFooterButton(b =>
                    {
                        b.ButtonId = SDialogButtonId.btnOk;
                        b.Text = "Ok";
                    });
                }
                );

        }

        // The result of Show is not awaited, so this returns as soon as the dialog has been
        // requested.
        return Task.CompletedTask;
    }
}
