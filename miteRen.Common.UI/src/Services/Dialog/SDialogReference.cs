/*
 * Tracks one open dialog by id and exposes its outcome as a task: Close calls go through the
 * dialog service, while Dismiss completes the Result task. Content instance, render fragment and
 * dialog instance are attached after construction via the Inject methods.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;


namespace miteRen.Common.UI.Services.Dialog;

/// <summary>
/// Dialog reference used
/// </summary>
public class SDialogReference : ISDialogReference
{
    private readonly TaskCompletionSource<SDialogResult> _resultCompletion;
    private readonly ISDialogService _dialogService;

    public SDialogReference(Guid dialogInstanceId, ISDialogService dialogService)
    {
        _resultCompletion = new TaskCompletionSource<SDialogResult>();
        _dialogService = dialogService;

        Id = dialogInstanceId;
    }

    /// <summary>
    /// With no service, both Close overloads do nothing.
    /// </summary>
    public void Close() => _dialogService?.Close(this);
    public void Close(SDialogResult result) => _dialogService?.Close(this, result);

    /// <summary>
    /// TrySetResult succeeds only once, so later dismissals return false and Result keeps the first
    /// result.
    /// </summary>
    public virtual bool Dismiss(SDialogResult result) => _resultCompletion.TrySetResult(result);

    public Guid Id { get; }
    public object DialogContentInstance { get; private set; }
    public SDialogInstance DialogInstance { get; private set; }
    public RenderFragment RenderFragment { get; set; }

    public Task<SDialogResult> Result => _resultCompletion.Task;
    public bool AreParametersRendered { get; set; }
    public Action OnShow { get; set; }
    public Action OnClose { get; set; }

    public void InjectDialogContentInstance(object inst)
    {
        DialogContentInstance = inst;
    }

    public void InjectRenderFragment(RenderFragment rf)
    {
        RenderFragment = rf;
    }

    public void InjectDialogInstance(object inst)
    {
        // A value that is not an SDialogInstance leaves DialogInstance null, making Refresh a
        // no-op.
        DialogInstance = inst as SDialogInstance;
    }

    public void Refresh() => DialogInstance?.Refresh();
}
