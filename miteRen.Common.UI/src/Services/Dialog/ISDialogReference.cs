using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;

namespace miteRen.Common.UI.Services.Dialog;

/// <summary>
/// Handle of one shown dialog: its result, its content and instance, and how to close it.
/// </summary>
public interface ISDialogReference
{
    Guid Id { get; }
    object DialogContentInstance { get; }
    SDialogInstance DialogInstance { get; }
    RenderFragment RenderFragment { get; set; }
    Task<SDialogResult> Result { get; }
    bool AreParametersRendered { get; set; }
    Action OnShow { get; set; }
    Action OnClose { get; set; }

    void Close();
    void Close(SDialogResult result);
    bool Dismiss(SDialogResult result);
    void InjectDialogContentInstance(object inst);
    void InjectRenderFragment(RenderFragment rf);
    void InjectDialogInstance(object inst);
    void Refresh();

    /// <summary>Lets a shown dialog be awaited directly: the await yields its Result.</summary>
    System.Runtime.CompilerServices.TaskAwaiter<SDialogResult> GetAwaiter() => Result.GetAwaiter();
}
