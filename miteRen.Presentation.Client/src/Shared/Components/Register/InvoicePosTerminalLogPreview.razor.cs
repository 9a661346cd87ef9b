/*
 * Shows the payment terminal logs of an invoice, which arrives as a cascading parameter. Four
 * provider-specific log collections on the invoice document are each mapped with AutoMapper into
 * one shared PosTerminalLogDto list. The lifecycle hooks rebuild that list only when the cascaded
 * model is a different object. Refresh rebuilds it on demand. Helpers turn numeric error ids into
 * localized text and open the transaction slips dialog through the model's dialog service.
 */
using System.Collections.ObjectModel;
using AutoMapper;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class InvoicePosTerminalLogPreview : ComponentBase
{
    #region Parameters

    [Parameter]
    public string LeftRightBorderWidth { get; set; } = @"5px";

    #endregion Parameters

    #region Properties

    /// <summary>
    /// Holds the model reference the list was last built from. Changes made inside the same model
    /// object are not detected, so they need Refresh.
    /// </summary>
    private RegisterInvoiceViewModel LastInvoiceModel { get; set; }

    private ObservableCollection<PosTerminalLogDto> Logs { get; set; } = [];

    #endregion Properties

    #region Injections

    [Inject]
    private IMapper Mapper { get; set; } = default!;
    
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    #endregion Injections

    #region Cascading Parameters

    [CascadingParameter]
    public RegisterInvoiceViewModel InvoiceModel { get; set; } = default!;

    #endregion Cascading Parameters

    #region Lifecycle Methods

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // On the first run this is null, so any non-null model triggers a load; a null cascaded
        // model equals null and is skipped.
        if (!ReferenceEquals(LastInvoiceModel, InvoiceModel))
        {
            LastInvoiceModel = InvoiceModel;
            RefreshInvoicePosTerminalLogs();
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Blazor runs OnInitialized before this, so the first call here sees the same reference
        // and does not build the list twice.
        if (!ReferenceEquals(LastInvoiceModel, InvoiceModel))
        {
            LastInvoiceModel = InvoiceModel;
            RefreshInvoicePosTerminalLogs();
        }
    }

    #endregion Lifecycle Methods

    #region Helper Methods

    protected void RefreshInvoicePosTerminalLogs()
    {
        // Clearing in place keeps repeated calls from duplicating rows and keeps the same
        // collection instance.
        Logs.Clear();

        // Rows appear grouped by terminal provider in this loop order: generic, SIX, Lannezo,
        // then Monri. Null entries are skipped, but a null collection would throw here.
        foreach (InvoicePosTerminalLogDto invoicePosTerminalLog in InvoiceModel.Document.PosTerminalLogs)
        {
            if (invoicePosTerminalLog is null)
                continue;
            
            Logs.Add(Mapper.Map<PosTerminalLogDto>(invoicePosTerminalLog));
        }
        
        foreach (InvoiceSIXPaymentsPosTerminalLogDto invoicePosTerminalLog in InvoiceModel.Document.SIXPaymentsPosTerminalLogs)
        {
            if (invoicePosTerminalLog is null)
                continue;
            
            Logs.Add(Mapper.Map<PosTerminalLogDto>(invoicePosTerminalLog));
        }
        
        foreach (InvoiceLannezoPosTerminalLogDto invoicePosTerminalLog in InvoiceModel.Document.LannezoPosTerminalLogs)
        {
            if (invoicePosTerminalLog is null)
                continue;
            
            Logs.Add(Mapper.Map<PosTerminalLogDto>(invoicePosTerminalLog));
        }
        
        foreach (InvoiceMonriPosTerminalLogDto invoicePosTerminalLog in InvoiceModel.Document.MonriPosTerminalLogs)
        {
            if (invoicePosTerminalLog is null)
                continue;
            
            Logs.Add(Mapper.Map<PosTerminalLogDto>(invoicePosTerminalLog));
        }
    }

    #endregion Helper Methods

    private Task ShowTransactionSlips(PosTerminalLogDto log) => InvoiceModel.PosDialogService.GetTransactionSlipsDialog(log);

    /// <summary>
    /// Skips the reference check and always rebuilds the list.
    /// </summary>
    public void Refresh() => RefreshInvoicePosTerminalLogs();

    /// <summary>
    /// For example, 3 gives the confirmation error text and 0 gives an empty string. Null and
    /// unlisted ids such as 9 fall to the generic log error text, because null does not match 0.
    /// </summary>
    private string GetTerminalError(int? errorId) => errorId switch
    {
        0 => string.Empty,
        1 => Loc.GetPosTerminalErrorConn(),
        2 => Loc.GetPosTerminalErrorSend(),
        3 => Loc.GetPosTerminalErrorConfirmation(),
        4 => Loc.GetPosTerminalErrorResponse(),
        5 => Loc.GetPosTerminalErrorControl(),
        6 => Loc.GetPosTerminalErrorCancel(),
        7 => Loc.GetPosTerminalErrorTimeout(),
        8 => Loc.GetPosTerminalErrorBusy(),
        _  => Loc.GetPosTerminalLogError()
    };
}
