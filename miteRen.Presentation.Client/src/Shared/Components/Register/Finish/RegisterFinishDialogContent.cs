/*
 * Builds a Blazor dialog for closing a register. The user picks a period, a cashier filter, a
 * printer and an output type; the component then turns the register report data into a PDF preview
 * or a printout. It can also book unbooked invoices, synchronize the register, and open the entry
 * grid or the cashier report, and it emails or downloads the resulting PDFs. OnInitializedAsync
 * checks the device and cashier, then loads printers, output choices, cashiers, the last sync time
 * and the saved output choice, and OnAfterRenderAsync fetches the register balance. GetData
 * queries the report through MediatR, merges customer advances and can run a POS terminal balance
 * first, and ShowReport then routes to GetPDF or Print. Print rebuilds the report through
 * GetPDF(false) for the chosen printer's paper, and the shared Data filter, ReportData,
 * Pdf/PdfData and the PdfShown flag carry state between these steps.
 */
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Text.Json;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Models.Email;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Reporting.Reports;
using miteRen.Logger.Interfaces;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

/// <summary>
/// Markup is emitted by hand in BuildRenderTree instead of a Razor template, so every number passed
/// to the builder is a fixed sequence id for the renderer's diffing.
/// </summary>
public class RegisterFinishDialogContent : ComponentBase
{
    /// <summary>
    /// Holds the Id of a PosHardwareDto, not a device name; Print, GetPDF(false) and the printer
    /// dropdown all match records by this Id.
    /// </summary>
    public string Printer { get; set; } = string.Empty;
    /// <summary>
    /// Each record's Settings string is JSON that GetPDF, Print and OnPrintClicked deserialize into
    /// PosHardwarePrinterSettings to read paper type, margins and width.
    /// </summary>
    public List<PosHardwareDto> Printers { get; set; } = [];
    [Inject]
    protected GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = null!;
    [Inject]
    protected Common.Localization.Services.EnumLocalizer EnumLoc { get; set; } = null!;
    [Inject]
    protected GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; } = null!;
    [Inject]
    protected MediatR.IMediator Mediator { get; set; } = null!;
    [Inject]
    protected miteRen.Presentation.Client.Services.IPosInputModeService PosInputModeService { get; set; } = null!;
    [Inject]
    protected IRegisterLoginService LoginService { get; set; } = null!;
    [Inject]
    protected IPosPrintService printService { get; set; } = null!;
    [Inject]
    protected miteRen.Presentation.Client.Services.EmailService EmailService { get; set; } = null!;
    [Inject]
    protected IEmailService EmailConfigurationService { get; set; } = null!;

    [Parameter]
    public EventCallback OnNavigationClicked { get; set; }

    [Parameter]
    public EventCallback CloseDialog { get; set; }

    /// <summary>
    /// When a parent binds this, GetPDF hands the PDF bytes and the download, email and print
    /// actions to the parent instead of opening its own viewer dialog.
    /// </summary>
    [Parameter]
    public EventCallback<Model.PdfPreviewRequest> PdfPreviewRequested { get; set; }

    [Inject]
    protected ICommonParametersLoader ParametersLoader { get; set; } = null!;
    [Inject]
    protected IPosAppContext AppContext { get; set; } = null!;
    [Inject]
    protected miteRen.Common.UI.Services.Dialog.ISDialogService DialogService { get; set; } = null!;
    /// <summary>
    /// Print-path errors in Print and OnPrintClicked go through this proxy, while the other flows
    /// use DialogService.
    /// </summary>
    [Inject]
    protected miteRen.Presentation.Client.Services.Dialog.IDialogProxyService PrintDialogService { get; set; } = null!;
    [Inject]
    protected miteRen.Common.UI.Services.Dialog.FlexibleDialogService FlexibleDialogService { get; set; } = null!;
    [Inject]
    protected ILogger Logger { get; set; } = null!;
    [Inject]
    protected miteRen.Presentation.Client.Services.IToastService ToastService { get; set; } = null!;
    [Inject]
    protected ICodeTableCacheService CodeTableCacheService { get; set; } = null!;
    [Inject]
    protected Core.Application.Client.Services.PosTerminal.IPosTerminalService POSTerminalService { get; set; } = null!;
    [Inject]
    protected Common.Localization.Shared.Interfaces.IZenmerexStringLocalizerFactory LocalizerFactory { get; set; } = null!;
    [Inject]
    protected IPosReportProvider PosReportProvider { get; set; } = null!;

    /// <summary>
    /// Replaced only by RefreshBalance; until the first refresh, the balance block renders this
    /// empty instance.
    /// </summary>
    protected RegisterBalanceDto RegisterBalance { get; set; } = new();
    /// <summary>
    /// When no value is supplied, OnInitializedAsync falls back to ParametersLoader.Register; the
    /// print button and balance block render only when RegisterInfoDto.IsRegisterValid accepts it.
    /// </summary>
    [Parameter]
    public RegisterInfoDto? Register { get; set; }

    /// <summary>
    /// Lowered before each balance query and raised only after a query returns data.
    /// </summary>
    bool HasBalance { get; set; }

    /// <summary>
    /// Starts as Print and is overridden at init by the saved per-cashier parameter. ShowReport
    /// uses it to choose between GetPDF and Print, and GetPDF uses it to choose margins.
    /// </summary>
    protected PrintOutputType Output { get; set; } = PrintOutputType.Print;
    /// <summary>
    /// Filled once at init from the localized enum with None removed; each Id is the enum's integer
    /// value so the dropdown can bind straight to PrintOutputType.
    /// </summary>
    protected List<Common.Models.IdTextModel> Outputs { get; set; } = [];
    protected List<CashierDto> Cashiers { get; set; } = [];
    /// <summary>
    /// Filter object bound to the date pickers, cashier dropdown and both switches, and sent
    /// unchanged as the Filter of GetRegisterReportDataQuery.
    /// </summary>
    protected RegisterReportDto Data { get; set; } = new();
    [CascadingParameter]
    public Model.Register.RegisterInvoiceViewModel InvoiceModel { get; set; } = null!;

    public LeftRightLayout LayoutRef { get; set; } = null!;

    public DateTime? Date { get; set; }
    /// <summary>
    /// Last report built by GetPDF; Print reads its PaperKind and prints it.
    /// </summary>
    private XtraReport? Pdf { get; set; }
    /// <summary>
    /// Bytes of the last exported report; the email and download handlers fall back to these when
    /// no bytes are passed in.
    /// </summary>
    private byte[]? PdfData { get; set; }
    /// <summary>
    /// Overwritten by GetData with each successful query result before GetPDF or Print use it.
    /// </summary>
    [Parameter]
    public RegisterReportDataListDto ReportData { get; set; } = null!;

    /// <summary>
    /// Set through the reference capture on the first date picker in BuildRenderTree.
    /// </summary>
    private Common.UI.Shared.Components.Controls.SLabelDatePicker<DateTime?> Dtp { get; set; } = null!;
    /// <summary>
    /// Raised while a viewer or message box from this component is open; OnAfterRenderAsync skips
    /// focusing the date picker while it is set.
    /// </summary>
    private bool PdfShown { get; set; } = false;
    /// <summary>
    /// Re-entry guard for GetData, reset in its finally block.
    /// </summary>
    private bool IsGettingData { get; set; } = false;

    /// <summary>
    /// Null renders the "not synced yet" text instead of a timestamp.
    /// </summary>
    protected DateTime? LastSyncTime { get; set; }

    /// <summary>
    /// Set together with Data.TransferPOSterminalSales when the terminal type is All or
    /// NFC_Card_Payment.
    /// </summary>
    private bool ShowPOSTerminalRecapitulation { get; set; }


    /// <summary>
    /// Loaded at init when the cashier already has a saved choice; OnOutputChanged reuses it or
    /// creates it once so later saves update the same record.
    /// </summary>
    private ParameterDto? RegisterFinishPrintOutputTypeParameter { get; set; }

    /// <summary>
    /// Throws before loading anything when no POS device or cashier is available, so every later
    /// step can dereference both.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (AppContext.CurrentPosDevice is null)
        {
            throw new Exception("Current POS device is not initialized.");
        }

        if (LoginService.CurrentCashier is null)
        {
            throw new Exception("Current cashier is not initialized.");
        }

        if (POSTerminalService.PosTerminal != null)
        {
            // The terminal record keeps its configuration as a JSON string; a null result skips
            // the block below.
            var settings = JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(POSTerminalService.PosTerminal.Settings);

            // Because && binds tighter than ||, this reads as settings present and type equal to
            // All, or settings present and type equal to NFC_Card_Payment. The type is compared by
            // enum name through ToString.
            if (settings != null && settings.POSTerminalType.Equals(Common.Enumerations.POSTerminal.All.ToString())
                                 || settings != null && settings.POSTerminalType.Equals(Common.Enumerations.POSTerminal.NFC_Card_Payment.ToString()))
            {
                // Pre-enables transfer of terminal sales; GetData later offers the terminal
                // balance only while this flag is on.
                Data.TransferPOSterminalSales = true;
                ShowPOSTerminalRecapitulation = true;
            }
        }

        if (Register is null)
        {
            Register = ParametersLoader.Register;
        }

        // Printer starts as the default settings' selected printer. If that Id is not among
        // Printers, Print later falls back to another record.
        Printers = await printService.GetPrinters();
        Printer = (await printService.GetDefaultSettings()).SelectedPrinter!;

        var localizedOutputs = EnumLoc.GetLocalizedEnum<PrintOutputType>();
        if (localizedOutputs is not null)
        {
            // None is dropped so the user can choose only real outputs; ShowReport reports any
            // other unsupported value as an error.
            foreach (var (key, value) in localizedOutputs.Where(w => w.Key != PrintOutputType.None))
            {
                Outputs.Add(new Common.Models.IdTextModel((int)key, value));
            }
        }

        // Runs synchronously from the code table cache and also sets the initial Data.CashierId.
        LoadCashiers();

        //sync time
        var query = new GetLastRegisterSyncTimeQuery
        {
            BusinessPremiseID = AppContext.CurrentPosDevice.BusinessPremiseID,
            CompanyID = AppContext.CurrentPosDevice.CompanyID,
            ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID
        };

        // A failed or null result leaves LastSyncTime null, so the balance header shows the
        // not-synced text.
        var result = await Mediator.Send(query);

        if (result is not null && result.Succeeded)
        {
            LastSyncTime = result.Data;
        }

        // The output choice is stored per cashier: the same parameter name is looked up with the
        // current cashier's Id.
        var paramQuery = new GetParameterQuery
        {
            Name = "RegisterFinishPrintOutputType",
            UserId = LoginService.CurrentCashier.Id
        };

        var paramResult = await Mediator.Send(paramQuery);

        if (paramResult is not null && paramResult.Succeeded && paramResult.Data is not null)
        {
            RegisterFinishPrintOutputTypeParameter = paramResult.Data;
            // Enum.TryParse also accepts numeric strings, which is the form OnOutputChanged writes
            // (an enum value 2 is saved as "2" and parsed back to that member); an unparsable
            // value keeps the default Print.
            if (Enum.TryParse(RegisterFinishPrintOutputTypeParameter.Value, out PrintOutputType printOutputType))
            {
                Output = printOutputType;
            }
        }
    }

    /// <summary>
    /// Hides the balance first, then re-reads it. Only result.Data is checked, so a null result
    /// keeps the previous RegisterBalance with HasBalance left false.
    /// </summary>
    protected async Task RefreshBalance()
    {
        if (HasBalance)
        {
            HasBalance = false;

            // InvokeAsync routes the re-render through the component's dispatcher, because this
            // method is also reached from dialog and button callbacks.
            await InvokeAsync(StateHasChanged);
        }

        var query = new GetRegisterBalanceQuery();

        var result = await Mediator.Send(query);

        if (result is not null && result.Data is not null)
        {
            RegisterBalance = result.Data;

            HasBalance = true;

            await InvokeAsync(StateHasChanged);
        }
    }
    /// <summary>
    /// The date picker is focused, and the register balance loaded, only after the first render.
    /// </summary>
    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Dtp exists only after the first render has run the reference capture, which is why
        // focusing happens here and not in OnInitializedAsync.
        if (Dtp is not null && !PdfShown && firstRender)
        {
            await Dtp.Focus();
        }

        // The balance is loaded here, after the first render, so the first frame shows zero
        // balances from the empty RegisterBalance.
        if (firstRender && Register is not null && RegisterInfoDto.IsRegisterValid(Register))
        {
            await RefreshBalance();
        }
    }

    /// <summary>
    /// Rebuilds the cashier list with an all-cashiers item built from localized text first,
    /// followed by the cached cashiers. It selects that first item's Id so the report filter starts
    /// on it.
    /// </summary>
    private void LoadCashiers()
    {
        Cashiers.Clear();
        Cashiers.Add(new CashierDto(Loc.GetRegisterFinishCashierAll()));
        Cashiers.AddRange(CodeTableCacheService.Cashiers);
        Data.CashierId = Cashiers.FirstOrDefault()?.Id;
    }

    protected void CashierChanged()
    {
        // Grouping by cashier makes sense only when no single cashier is picked; a cashier's id
        // turns the option off, and the render also disables its switch.
        if (!string.IsNullOrEmpty(Data.CashierId))
        {
            Data.GroupCashiers = false;
        }
    }

    /// <summary>
    /// Runs the report flow for the print button. It asks about the terminal balance when relevant,
    /// loads report data, merges customer advances, runs the balance if chosen, then hands the
    /// receipt text to ShowReport.
    /// </summary>
    public async Task GetData()
    {
        // The flag and the 5000 DebounceDelay on the button stop overlapping clicks from starting
        // a second query while one is in flight.
        if (IsGettingData)
        {
            return;
        }

        IsGettingData = true;
        miteRen.Common.UI.Services.Dialog.ISDialogReference? dialog = DialogService.ShowLoader();
        try
        {
            // Yielding lets the renderer draw the loader before the awaited queries below run.
            await Task.Yield();
            // Check if POSTerminalService.PosTerminal is not null and if it is a "Lannezo" terminal
            var transferLannezo = false;
            // The terminal question appears only when a terminal is configured and the transfer
            // option is still on; otherwise transferLannezo stays false.
            if (POSTerminalService.PosTerminal != null && Data.TransferPOSterminalSales)
            {
                var settings = JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(POSTerminalService.PosTerminal.Settings);

                if (settings != null && settings.POSTerminalType.Equals(Common.Enumerations.POSTerminal.NFC_Card_Payment.ToString()))
                {
                    // A null answer, such as a dismissed box, counts as no.
                    bool? message = await DialogService.ShowYesNoMessageBox(Loc.GetRegisterFinishLannezoTitle(), Loc.GetRegisterFinishLannezoMessage());
                    transferLannezo = message ?? false;
                }
            }

            var queryData = new GetRegisterReportDataQuery
            {
                Filter = Data
            };

            var res = await Mediator.Send(queryData);

            // A failed or empty result shows nothing more; the finally block still closes the
            // loader and clears the guard.
            if (res is not null && res.Data is not null && res.Succeeded)
            {
                ReportData = res.Data;

                // Used and received advances are pooled so that every customer appearing in either
                // list is looked up.
                var advances = new List<RegisterReportAdvanceSummaryData>();
                advances.AddRange(ReportData.AdvanceSummary.UsedAdvances);

                // Collects the backend advances for the customers, already mapped to the report's
                // advance summary shape.
                var addedKeys = new List<RegisterReportAdvanceSummaryData>();
                advances.AddRange(ReportData.AdvanceSummary.RecievedAdvances);

                // Distinct customer ids mean each customer is queried once; three advances split
                // over two customers give two backend queries.
                var customers = advances.Select(s => s.CustomerId).Distinct().ToList();
                foreach (var customer in customers)
                {
                    var queryAdvance = new GetLegalPersonAdvancesBackendQuery
                    {
                        Id = customer!
                    };

                    var resAdvances = await Mediator.Send(queryAdvance);

                    if (resAdvances is not null && resAdvances.Data is not null && resAdvances.Data.Any())
                    {
                        // Each backend advance is copied into a summary row tagged with the
                        // customer id taken from the loop.
                        addedKeys.AddRange(resAdvances.Data.Select(s => new RegisterReportAdvanceSummaryData
                        {
                            CustomerId = customer,
                            InternalNumber = s.InternalNumber,
                            Year = s.Year,
                            Available = s.Available,
                            Used = s.Used,
                            Recieved = s.Recieved,
                            ItemCode = s.ItemCode,
                            Date = s.Date
                        }));
                    }

                    // Called once per customer, inside the loop, with every row gathered so far,
                    // including rows from earlier customers.
                    ReportData.AdvanceSummary.ProcessOpenAdvances(addedKeys);
                }

                if (ReportData != null)
                {
                    // Copies the filter's show-all-invoices choice onto the fetched data so the
                    // report reflects the current switch.
                    ReportData.ShowAllInvoices = Data.ShowAllInvoices;
                }

                if (transferLannezo)
                {
                    // Bridges the terminal's two callbacks into one awaitable result.
                    // RunContinuationsAsynchronously keeps the code after the await from running
                    // inline inside the terminal callback, and TrySetResult lets only the first
                    // callback complete it.
                    var balanceResult = new TaskCompletionSource<(string receipt, string? error)>(TaskCreationOptions.RunContinuationsAsynchronously);

                    await POSTerminalService.ExecuteBalance(
                        resetBalance: false,
                        balanceFinishedAction: selectedData =>
                        {
                            balanceResult.TrySetResult((selectedData, null));

                            return Task.CompletedTask;
                        },
                        balanceFailedAction: error =>
                        {
                            balanceResult.TrySetResult((string.Empty, error));

                            return Task.CompletedTask;
                        });

                    // Waits here until the terminal reports either a receipt or an error.
                    var (receipt, error) = await balanceResult.Task;

                    // On error the message is shown, but the report is still produced, using the
                    // empty receipt set by the failure callback.
                    if (error != null)
                    {
                        await DialogService.ShowMessageBox(
                            Loc.GetRegisterFinishErrorTitle(),
                            Loc.GetPosHardwarePosTerminalError(error),
                            cancelText: null);
                    }

                    await ShowReport(receipt);
                }
                else
                {
                    // Without a terminal balance the report carries an empty receipt.
                    await ShowReport(string.Empty);
                }
            }
        }
        finally
        {
            // Runs on every exit path, including exceptions from the queries or the report, so the
            // button works again and the loader never stays open.
            IsGettingData = false;
            dialog?.Close();
        }
    }

    /// <summary>
    /// Re-renders first so the newly assigned ReportData is reflected, then dispatches on Output
    /// once there is something to report.
    /// </summary>
    private async Task ShowReport(string receipt)
    {
        await InvokeAsync(StateHasChanged);

        // At least one ReportList entry must have day rows; with two entries that both have empty
        // DayData, the no-data message is shown instead.
        if (ReportData != null && ReportData.ReportList.Any(w => w.DayData.Count > 0))
        {
            // The terminal receipt travels inside the report data, so the report can print it.
            ReportData.SIXPaymentsReciept = receipt;

            if (Output == PrintOutputType.PDF)
            {
                await GetPDF();
            }
            else if (Output == PrintOutputType.Print)
            {
                await Print();
            }
            else
            {
                // Reached for any Output other than PDF or Print.
                await DialogService.ShowMessageBox(Loc.GetRegisterFinishErrorTitle(), Loc.GetRegisterFinishUnsupportedError(), cancelText: null);
            }
        }
        else
        {
            // PdfShown is raised for the duration of the message box, the flag OnAfterRenderAsync
            // checks before focusing the date picker.
            PdfShown = true;
            await DialogService.ShowMessageBox(Loc.GetRegisterFinishErrorTitle(), Loc.GetRegisterFinishErrorNoData(), cancelText: null);
            PdfShown = false;
        }
    }

    /// <summary>
    /// Builds the register report and exports it to PdfData. With showPdf it previews on A4;
    /// without it, it prepares the report for the selected printer and returns, leaving Pdf for
    /// Print.
    /// </summary>
    private async Task GetPDF(bool showPdf = true)
    {
        PosHardwarePrinterSettings? printerSettings = null;

        if (!showPdf)
        {
            // Uses the Settings JSON of the record whose Id equals Printer; if no record matches,
            // printerSettings stays null and the method ends with the printer-settings exception.
            var currentPrinter = Printers
                .Where(w => w.Id == Printer)
                .Select(s => s.Settings).FirstOrDefault();

            if (currentPrinter != null)
            {
                // Settings JSON that deserializes to null falls back to default printer settings
                // instead of failing.
                printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(currentPrinter) ?? new PosHardwarePrinterSettings();
            }
        }
        else
        {
            // The preview is always laid out on A4, whatever the selected printer uses.
            printerSettings = new PosHardwarePrinterSettings()
            {
                PrintType = PaperType.A4
            };
        }

        if (printerSettings is not null)
        {
            var reportDataModel = new PosReportModel
            {
                PaperType = printerSettings.PrintType,
                ReportName = "RegisterFinishReport",
                DocumentType = ReportType.RegisterFinish,
                Language = (ParametersLoader.CommonParameters?.Country ?? 0).GetLanguage(),
                ReportWidthInMM = printerSettings.PrintAreaWidthInMM,
                ReportLineCharCount=printerSettings.LineCharCount
            };

            // Margins follow Output, not showPdf. With PDF output the report gets fixed 25 mm top
            // and bottom margins and leaves left and right at the model's defaults, even when the
            // preview's print button rebuilds it for a printer; otherwise all four come from the
            // printer settings.
            if (Output == PrintOutputType.PDF)
            {
                reportDataModel.MarginTopInMM = 25;
                reportDataModel.MarginBottomInMM = 25;
            }
            else
            {
                reportDataModel.MarginTopInMM = printerSettings.MarginTopInMM;
                reportDataModel.MarginBottomInMM = printerSettings.MarginBottomInMM;
                reportDataModel.MarginLeftInMM = printerSettings.MarginLeftInMM;
                reportDataModel.MarginRightInMM = printerSettings.MarginRightInMM;
            }

            if (ReportData == null)
            {
                throw new Exception("Report data is not initialized.");
            }

            // The report receives the data, the layout model and the country code used earlier for
            // the language, with 0 when no common parameters are loaded.
            var report = new RegisterFinishReport(
                PosReportProvider,
                LocalizerFactory,
                reportDataModel,
                ReportData,
                ParametersLoader.CommonParameters?.Country ?? 0);

            // The document has to be created before it can be exported or printed.
            await report.CreateDocumentAsync();

            // Kept so Print can check its paper kind and print it without rebuilding.
            Pdf = report;

            MemoryStream ms = new();
            await Pdf.ExportToPdfAsync(ms);

            // ToArray copies the whole stream contents regardless of the stream position after the
            // export.
            PdfData = ms.ToArray();

            // The print path only needs Pdf and PdfData, so it stops before any preview.
            if (!showPdf)
            {
                return;
            }

            if (PdfPreviewRequested.HasDelegate)
            {
                // Captured in a local so the preview's download and email actions keep these bytes
                // even if a later GetPDF call replaces PdfData.
                var previewData = PdfData;

                await PdfPreviewRequested.InvokeAsync(new Model.PdfPreviewRequest
                {
                    PdfData = previewData,
                    Title = "Pregled maloprodajnih računov",
                    ShowEmail = EmailConfigurationService.HasEmailSet(),
                    DownloadAsync = () => OnDownloadClicked(previewData),
                    SendEmailAsync = () => OnPortraitEmailClicked(previewData, "", ""),
                    PrintAsync = PrintReport
                });

                return;
            }

            // Marks a viewer as open until the awaited dialog closes below.
            PdfShown = true;

            // The awaited viewer returns only when closed. Its print button calls Print, which
            // rebuilds the report for the selected printer rather than printing this A4 preview.
            await DialogService.Show<Common.UI.Shared.Components.ReportPdfViewer>("", p =>
            {
                p.Add("PdfData", PdfData);
                p.Add("PrintEnabled", true);
                p.Add("EmailCallback", EventCallback.Factory.Create<Common.UI.Shared.Components.ReportPdfViewer>(this, async (Common.UI.Shared.Components.ReportPdfViewer viewer) => await OnEmailClicked(viewer)));
                // Passing null makes the download handler fall back to PdfData, the bytes just
                // exported.
                p.Add("DownloadCallback", EventCallback.Factory.Create(this, async () => await OnDownloadClicked(null)));
                p.Add("PrintCallback", EventCallback.Factory.Create(this, async () => await Print()));

                // Only showPdf reaches this point, and that branch set the paper type to A4, so
                // the wide 70vw viewer at zoom 1 applies here.
                if (printerSettings.PrintType == PaperType.A4)
                {
                    p.Add("Width", "70vw");
                    p.Add("Zoom", 1.0M);
                }
            }, d =>
            {
                d.AddCancelButton();
                d.Height = "90vh";
            });

            PdfShown = false;
        }
        else
        {
            // Raised when the selected printer has no record; Print's catch shows this localized
            // message.
            throw new Exception(Loc.GetRegisterFinishPrinterSettingsError());
        }
    }

    /// <summary>
    /// Prints the register report on the selected printer after checking that the report's paper
    /// kind matches the printer. Every exception, including those from GetPDF, ends in an error
    /// message.
    /// </summary>
    private async Task Print()
    {
        try
        {
            // Covers the case where the printer list was empty at init.
            if (Printers.Count == 0)
            {
                Printers = await printService.GetPrinters();
            }

            // Repairs a stale selection. If Printer is not in the list, the default printer is
            // tried, then the first record, then an empty Id. For example, with Printer "X"
            // missing and a default "B" present, Printer becomes "B".
            if (!Printers.Any(printer => printer.Id == Printer))
            {
                var defaultPrinter = (await printService.GetDefaultSettings()).SelectedPrinter;
                Printer = Printers.FirstOrDefault(printer => printer.Id == defaultPrinter)?.Id
                          ?? Printers.FirstOrDefault()?.Id
                          ?? string.Empty;
            }

            // Rebuilds Pdf and PdfData with the paper type and margins of the printer chosen
            // above.
            await GetPDF(false);

            if (Pdf != null)
            {
                var printerRecord = Printers
                    .FirstOrDefault(w => w.Id == Printer);

                if (printerRecord != null)
                {
                    var printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(printerRecord.Settings) ?? new PosHardwarePrinterSettings();
                    // Roll paper requires a Custom paper kind and A4 requires the A4 kind; for
                    // example, a roll printer paired with a report that came out on A4 gets the
                    // paper error instead of printing.
                    if (printerSettings.PrintType == PaperType.ROLLPAPER && Pdf.PaperKind == DevExpress.Drawing.Printing.DXPaperKind.Custom
                    || printerSettings.PrintType == PaperType.A4 && Pdf.PaperKind == DevExpress.Drawing.Printing.DXPaperKind.A4)
                    {
                        // ESC/POS printers receive the report model and raw data through the print
                        // service instead of the rendered report.
                        if (printerRecord.PrinterDriverId == Device.Common.PrinterDriver.ESCPOS)
                        {
                            if (ReportData == null)
                            {
                                throw new Exception("Report data is not initialized.");
                            }

                            // The service is pointed at this printer before the print call that
                            // uses it.
                            printService.SetPrinter(printerRecord);
                            // Success needs no action here; a cancel shows the generic print error
                            // through the print dialog proxy.
                            await printService.PrintESCReport(
                                new PosReportModel()
                                {
                                    PaperType = printerSettings.PrintType,
                                    ReportName = "RegisterFinishReport",
                                    DocumentType = ReportType.RegisterFinish,
                                    Language = (ParametersLoader.CommonParameters?.Country ?? 0).GetLanguage(),
                                    MarginTopInMM = printerSettings.MarginTopInMM,
                                    MarginBottomInMM = printerSettings.MarginBottomInMM,
                                    MarginLeftInMM = printerSettings.MarginLeftInMM,
                                    MarginRightInMM = printerSettings.MarginRightInMM,
                                    ReportWidthInMM = printerSettings.PrintAreaWidthInMM,
                                    ReportLineCharCount=printerSettings.LineCharCount
                                },
                                ReportData,
                                onSucceeded: () => Task.CompletedTask,
                                onCanceled: () => PrintDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetInvoicesPrintErrorMessage(), cancelText: null));
                        }
                        else
                        {
                            // Other drivers print the rendered report directly by the printer's
                            // system name.
                            Pdf.Print(printerRecord.PrinterName);
                        }
                    }
                    else
                    {
                        await PrintDialogService.ShowMessageBox(Loc.GetRegisterFinishErrorTitle(), Loc.GetRegisterFinishPaperError(), cancelText: null);
                    }
                }
                else
                {
                    await PrintDialogService.ShowMessageBox(Loc.GetRegisterFinishErrorTitle(), Loc.GetRegisterFinishPrinterSettingsError(), cancelText: null);
                }
            }
        }
        catch (Exception ex)
        {
            // Shows the exception's own text, such as the localized printer-settings message
            // thrown by GetPDF.
            await PrintDialogService.ShowMessageBox(Loc.GetRegisterFinishErrorTitle(), ex.Message, cancelText: null);
        }
    }

    /// <summary>
    /// Public entry point handed to the parent as the preview's print action.
    /// </summary>
    public Task PrintReport()
        => Print();

    /// <summary>
    /// Lets the user pick a period, review the unbooked invoices for it and book them. Returns true
    /// only when booking succeeds, after showing the new register state.
    /// </summary>
    public async Task<bool> BookInvoices()
    {
        var dialog = await DialogService.Show<RegisterFinishFilterDialogContent>(
            Loc.GetRegisterFinishBookInvoicesTitle(),
            s =>
            {
                s.AddConfirmCancelButton();
            });

        // Continues only on an explicit Confirm that returned filter data.
        if (dialog.BtnId is not null && dialog.BtnId.ButtonId == Common.UI.Services.Dialog.Model.SDialogButtonId.Confirm && dialog.Data is not null)
        {
            // Synchronization starts without being awaited so it runs alongside the cash-flow
            // query; it is awaited after the query returns.
            var syncTask = Synchronize();

            var res = (RegisterFinishFilterDialogContent)dialog.Data;

            // The query throws when Register is null, because booking needs both the register id
            // and code.
            var queryInvoices = new GetRegisterCashFlowDataQuery()
            {
                ForDate = res.ForDate,
                ToDate = res.ToDate,
                RegisterId = Register?.RegisterId ?? throw new Exception("Register is not initialized."),
                RegisterCode = Register?.RegisterCode ?? throw new Exception("Register is not initialized."),
            };

            var result = await Mediator.Send(queryInvoices);
            await syncTask;

            // A null or empty invoice list ends in the no-data warning instead of the grid.
            if (result is not null && result.Data != null && result.Data.Any())
            {
                var resInvoiceDialog = await DialogService.Show<RegisterFinishUnbookedGridDialogContent>(
                    Loc.GetRegisterFinishBookInvoicesTitle(),
                    p =>
                    {
                        p.Add("GridData", result.Data);
                    },
                    s =>
                    {
                        s.MinWidth = "850px";
                        s.AddConfirmCancelButton();
                    });

                if (resInvoiceDialog.HasConfirmed)
                {
                    var dialogReference = DialogService.ShowLoader();
                    // The short delay lets the loader appear before the booking command runs.
                    await Task.Delay(40);

                    bool success = false;

                    try
                    {
                        var command = new BookRegisterEntryCommand()
                        {
                            Invoices = result.Data
                        };

                        // The first item of the command's result tuple is the success flag.
                        success = (await Mediator.Send(command)).Data.Item1;

                        if (success)
                            await RefreshBalance();
                    }
                    finally
                    {
                        // The loader closes and the parent is asked to close this dialog whether
                        // booking succeeded, failed or threw.
                        dialogReference.Close();
                        await CloseDialog.InvokeAsync();
                    }

                    if (success)
                    {
                        // Shows the balance that RefreshBalance just reloaded, with zero still to
                        // book.
                        await DialogService.Show<RegisterFinishNewStateDialogContent>(
                            Loc.GetRegisterFinishNewStateTitle(),
                            param =>
                        {
                            param.Add("RegisterBalance", RegisterBalance);
                            param.Add("AmountToBook", 0m);
                        },
                    options => options.AddPrimaryFooterButton(btn => btn.Text = CommonLoc.GetButtonsbtnOk()));

                        return true;
                    }
                }
            }
            else
            {
                /*No data on register*/
                await DialogService.ShowMessageBox(Loc.GetRegisterFinishWarning(), Loc.GetRegisterFinishNoData(), cancelText: null);
            }
        }

        // Reached when the filter or grid is cancelled, when there is no data, or when booking
        // fails.
        return false;
    }

    /// <summary>
    /// Triggers a register synchronization under a loader. On success it reloads the balance and
    /// the last sync time; any other outcome shows the connection error.
    /// </summary>
    protected async Task Synchronize()
    {

        // Throws before any loader opens, so no loader is left behind on this path.
        if (AppContext.CurrentPosDevice is null)
        {
            throw new Exception("Current POS device is not initialized.");
        }

        var dialog = DialogService.ShowLoader();

        var command = new SynchronizationRegisterTriggerCommand();

        var result = await Mediator.Send(command);

        // Success needs a non-null result, Succeeded, and a true data flag.
        if (result is not null && result.Succeeded && result.Data)
        {
            await RefreshBalance();

            var query = new GetLastRegisterSyncTimeQuery
            {
                BusinessPremiseID = AppContext.CurrentPosDevice.BusinessPremiseID,
                CompanyID = AppContext.CurrentPosDevice.CompanyID,
                ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID
            };

            var response = await Mediator.Send(query);

            if (response is not null && response.Succeeded)
            {
                LastSyncTime = response.Data;
            }

            // The loader is closed before the early return, since the error path below closes it
            // separately.
            dialog.Close();
            return;
        }

        dialog.Close();

        await DialogService.ShowMessageBox(Loc.GetExceptionTitle(),
            Loc.GetExceptionAdminConnectionErrror(), cancelText: null);
    }

    /// <summary>
    /// Opens the entry grid, forwarding its PrintPDF requests to PrintPDF, and re-reads the balance
    /// once the grid closes.
    /// </summary>
    public async Task GetRegisterEntry()
    {
        await DialogService.Show<RegisterFinishEntryGridDialogContent>(
                Loc.GetRegisterFinishEntryView(),
                p =>
                {
                    // Unpacks the grid's model into the positional arguments of PrintPDF.
                    p.Add("PrintPDF", EventCallback.Factory.Create<Model.PrintPDFModel>(this, async (Model.PrintPDFModel model) => await PrintPDF(model.Data, model.FileName, model.Subject, model.Title, model.Report)));

                },
                s =>
                {
                    s.AddCancelButton();
                    s.Width = "1000px";
                    s.MinWidth = "1000px";
                    s.MaxHeight = "1500px";
                });

        await RefreshBalance();
    }

    /// <summary>
    /// Asks for a date range and fetches the cashier report from the backend. It exports the report
    /// to PDF and opens it in the viewer with print, email and download actions bound to those
    /// bytes.
    /// </summary>
    public async Task CashierReport()
    {
        var filter = await DialogService.Show<RegisterFinishFilterDialogContent>(
        Loc.GetRegisterFinishCashierReport(),
        p =>
        {
            // Opens the filter dialog in range mode, using FromDate and ToDate rather than a
            // single date.
            p.Add("IsForDate", false);
        },
        s =>
        {
            s.AddConfirmCancelButton();
        });

        if (filter.HasConfirmed && filter.Data is not null)
        {
            var loader = DialogService.ShowLoader();
            await Task.Yield();

            try
            {
                var res = (RegisterFinishFilterDialogContent)filter.Data;

                var cashierReportpdf = new GetCashierReportPDFQuery()
                {
                    FromDate = res.FromDate,
                    ToDate = res.ToDate
                };

                // The query returns a report object; it is exported here instead of reusing Pdf,
                // so the register report's Pdf and PdfData stay untouched.
                var result = await Mediator.Send(cashierReportpdf);

                if (result is not null && result.Data != null && result.Succeeded)
                {
                    var cashierReport = result.Data;

                    MemoryStream ms = new();
                    await cashierReport.ExportToPdfAsync(ms);

                    byte[] cashierRep = ms.ToArray();

                    PdfShown = true;
                    await DialogService.Show<Common.UI.Shared.Components.ReportPdfViewer>(Loc.GetRegisterFinishCashierReport(),
                        p =>
                        {
                            p.Add("PdfData", cashierRep);
                            p.Add("PrintEnabled", true);
                            // The email and download actions receive the cashier report's bytes,
                            // so they never fall back to the register report's PdfData.
                            p.Add("EmailCallback", EventCallback.Factory.Create<Common.UI.Shared.Components.ReportPdfViewer>(this, async (Common.UI.Shared.Components.ReportPdfViewer viewer) => await OnEmailClicked(viewer, cashierRep)));
                            p.Add("DownloadCallback", EventCallback.Factory.Create(this, async () => await OnDownloadClicked(cashierRep)));
                            // Printing uses the report object itself and asks OnPrintClicked for
                            // an A4 printer.
                            p.Add("PrintCallback", EventCallback.Factory.Create(this, async () => await OnPrintClicked(cashierReport, true)));
                            p.Add("Width", "70vw");
                            p.Add("Zoom", 1.0M);
                        },
                        d =>
                        {
                            d.AddCancelButton();
                            d.Height = "90vh";
                        });

                    PdfShown = false;
                }
                else
                {
                    await DialogService.ShowMessageBox(Loc.GetRegisterFinishWarning(), Loc.GetRegisterFinishNoData(), cancelText: null);
                }
            }
            finally
            {
                // Closes the loader on every exit path, including a failed query or export.
                loader.Close();
            }
        }
    }

    /// <summary>
    /// Opens the PDF viewer for bytes supplied by another dialog. A print action is added only when
    /// a report object is given; email and download use the given bytes and file name.
    /// </summary>
    public async Task PrintPDF(byte[]? data = null, string fN = "", string subject = "", string viewTitle = "", XtraReport? report = null)
    {
        await DialogService.Show<Common.UI.Shared.Components.ReportPdfViewer>(viewTitle, p =>
            {
                if (data != null)
                {
                    p.Add("PdfData", data);
                }

                if (report != null)
                {
                    p.Add("PrintCallback", EventCallback.Factory.Create(this, async () => await OnPrintClicked(report, true)));
                }

                p.Add("PrintEnabled", true);
                // When data is null, the email and download handlers fall back to this component's
                // PdfData.
                p.Add("EmailCallback", EventCallback.Factory.Create<Common.UI.Shared.Components.ReportPdfViewer>(this, async (Common.UI.Shared.Components.ReportPdfViewer viewer) => await OnEmailClicked(viewer, data, fN, subject)));
                p.Add("DownloadCallback", EventCallback.Factory.Create(this, async () => await OnDownloadClicked(data, fN)));
                p.Add("Width", "70vw");
                p.Add("Zoom", 1.0M);
            },
            d =>
            {
                d.AddCancelButton();
                d.Height = "90vh";
            });

        // Clears the viewer flag once the dialog closes.
        PdfShown = false;
    }


    /// <summary>
    /// Opens the email dialog with the PDF attached and, if the user confirms, sends the mail
    /// through EmailService. A successful send also saves the first recipient for next time.
    /// </summary>
    public async Task OnEmailClicked(Common.UI.Shared.Components.ReportPdfViewer? viewer = null, byte[]? data = null, string fN = "", string subject = "")
    {
        var response = await DialogService.Show<Presentation.Client.Shared.Components.Email.EmailDialogContent>(
            Loc.GetEmailSendEmail(),
            param =>
            {
                // Attachment, subject, recipient and country are set only when some PDF bytes
                // exist; otherwise the dialog opens without them.
                if (PdfData != null || data != null)
                {
                    var now = DateTime.Now;
                    param.Add("ViewAttachments", new List<Presentation.Client.Model.EmailAttachmentViewModel>
                    {
                        new Model.EmailAttachmentViewModel
                        {
                            // Without a given name, the attachment name is built from a fixed
                            // prefix and the current time, formatted as day, month, year, hour and
                            // minute separated by underscores.
                            Name = string.IsNullOrEmpty(fN) ? $"ZakljucekBlagajne_{now:dd_MM_yyyy_HH_mm}.pdf" : fN,
                            Bytes = data ?? PdfData ?? [],
                            Stream = new MemoryStream(data ?? PdfData ?? [])
                        }
                    });
                    // The default subject embeds today's date in dd.MM.yyyy form.
                    param.Add("Subject", string.IsNullOrEmpty(subject) ? Loc.GetRegisterFinishSubject(now.ToString("dd.MM.yyyy")) : subject);
                    // Prefills the recipient with the address saved after the last successful
                    // send.
                    param.Add("To", ParametersLoader.FinishRegisterEmailAddress);
                    param.Add("Country", ParametersLoader.CommonParameters?.Country ?? 0);
                }
            },
            opt =>
            {
                opt.AddConfirmCancelButton();
                opt.MinWidth = "750px";
                opt.MaxWidth = "750px";
                opt.MinHeight = "500px";
            });

        // Sending starts only when the dialog was confirmed and returned a model.
        if (response != null && response.HasConfirmed && response.Data != null)
        {
            try
            {
                var emailModel = (EmailModel)response.Data;

                // Passed to SendEmail as the confirmation step; a dismissed box counts as
                // declined.
                async Task<bool> Confirmed()
                {
                    bool? success = await DialogService.ShowMessageBox(
                        Loc.GetEmailAuthentication(),
                        Loc.GetEmailAfterOAuth(),
                        CommonLoc.GetButtonsbtnContinue(),
                        null,
                        CommonLoc.GetButtonsbtnCancel());

                    return success ?? false;
                }

                void OnSuccess()
                {
                    ToastService.Success(Loc.GetEmailSent());
                }

                // Runs after a successful send. It saves the first recipient remotely for the
                // company and copies it into ParametersLoader, so the next email dialog prefills
                // it.
                async void OnSent()
                {
                    if (AppContext.CurrentPosDevice is not null)
                    {
                        var command = new SaveParameterCommand()
                        {
                            Parameter = new ParameterDto()
                            {
                                Name = "FinishRegisterEmailAddress",
                                Value = emailModel.ToEmailAddresses.FirstOrDefault() ?? string.Empty,
                                BackendCompanyId = AppContext.CurrentPosDevice.CompanyID
                            },
                            SaveRemotely = true
                        };

                        await Mediator.Send(command);

                        ParametersLoader.FinishRegisterEmailAddress = emailModel.ToEmailAddresses.FirstOrDefault() ?? string.Empty;

                        // The toast is raised through the component's dispatcher because this
                        // callback is invoked by the email service.
                        await InvokeAsync(OnSuccess);
                    }
                }

                // Logs the failure under the "Email" category and then shows it in an error toast.
                async void OnError(string message)
                {
                    Logger.AddToLog("Email", message, Common.Enumerations.LogType.Error);

                    await InvokeAsync(() => ToastService.Error(Loc.GetEmailErrorSending() + ": " + message));
                }

                await EmailService.SendEmail(emailModel, Confirmed, OnSent, OnError);
            }
            catch
            {

            }
        }

    }

    /// <summary>
    /// Opens the portrait email dialog, which sends the mail itself. On confirm this method only
    /// saves the first recipient as the remembered address and shows the success toast.
    /// </summary>
    public async Task OnPortraitEmailClicked(byte[]? data = null, string fN = "", string subject = "")
    {
        var now = DateTime.Now;

        var firstResponse = await FlexibleDialogService.Show<Presentation.Client.Shared.Components.Email.EmailDialogContentPortrait>(
            parameters =>
            {
                // Unlike OnEmailClicked, the attachment is always added, with an empty array when
                // no bytes are available.
                parameters.Add("ViewAttachments", new List<Presentation.Client.Model.EmailAttachmentViewModel>
                {
                    new()
                    {
                        Name = string.IsNullOrEmpty(fN) ? $"ZakljucekBlagajne_{now:dd_MM_yyyy_HH_mm}.pdf" : fN,
                        Bytes = data ?? PdfData ?? [],
                        Stream = new MemoryStream(data ?? PdfData ?? [])
                    }
                });
                parameters.Add("Subject", string.IsNullOrEmpty(subject) ? Loc.GetRegisterFinishSubject(now.ToString("dd.MM.yyyy")) : subject);
                parameters.Add("To", ParametersLoader.FinishRegisterEmailAddress);
                parameters.Add("Country", ParametersLoader.CommonParameters?.Country ?? 0);
                // Tells the dialog to send the email itself, so this method does not call
                // EmailService.
                parameters.Add("SendInDialog", true);
            },
            options =>
            {
                options.Title = Loc.GetEmailSendEmail();
                options.FinalClass = "email-dialog-portrait-content";
                options.AddConfirmCancelButton(confirm => confirm.Class = "email-dialog-portrait-button", cancel => cancel.Class = "email-dialog-portrait-button");
            });

        if (firstResponse != null && firstResponse.HasConfirmed)
        {
            // The as-cast yields null for any other result type, which skips the save and the
            // toast.
            var emailModel = firstResponse.Data as EmailModel;
            if (emailModel != null && AppContext.CurrentPosDevice is not null)
            {
                var command = new SaveParameterCommand
                {
                    Parameter = new ParameterDto
                    {
                        Name = "FinishRegisterEmailAddress",
                        Value = emailModel.ToEmailAddresses.FirstOrDefault() ?? string.Empty,
                        BackendCompanyId = AppContext.CurrentPosDevice.CompanyID
                    },
                    SaveRemotely = true
                };

                await Mediator.Send(command);

                ParametersLoader.FinishRegisterEmailAddress = emailModel.ToEmailAddresses.FirstOrDefault() ?? string.Empty;

                await InvokeAsync(() => ToastService.Success(Loc.GetEmailSent()));
            }
        }
    }

    /// <summary>
    /// Applies and persists a new output choice for the current cashier. Without a device or
    /// cashier it returns early and leaves Output unchanged.
    /// </summary>
    public void OnOutputChanged(PrintOutputType output)
    {
        if (AppContext.CurrentPosDevice is null)
        {
            return;
        }

        if (LoginService.CurrentCashier is null)
        {
            return;
        }

        Output = output;

        // Created once with a fresh id, the company and the cashier; later changes reuse the same
        // object, so repeated saves update one record.
        RegisterFinishPrintOutputTypeParameter ??= new ParameterDto
        {
            Id = Common.Utils.GuidHelper.GetUUID(),
            Name = "RegisterFinishPrintOutputType",
            BackendCompanyId = AppContext.CurrentPosDevice.CompanyID,
            UserId = LoginService.CurrentCashier.Id
        };

        // Stored as the enum's integer text, which OnInitializedAsync parses back with
        // Enum.TryParse.
        RegisterFinishPrintOutputTypeParameter.Value = ((int)output).ToString();

        var command = new SaveParameterCommand()
        {
            Parameter = RegisterFinishPrintOutputTypeParameter,
            SaveRemotely = true
        };

        // The save is started without awaiting it, so the handler returns at once and the save's
        // outcome is not observed here.
        Mediator.Send(command);
    }

    /// <summary>
    /// Writes the PDF into the folder from GetDownloadFolderPath and opens Explorer with the new
    /// file selected. Nothing happens when that folder does not exist or there are no bytes.
    /// </summary>
    public async Task OnDownloadClicked(byte[]? data = null, string fN = "")
    {
        await Task.CompletedTask;
        // The default name has no extension, because ".pdf" is appended when the path is built
        // below.
        var fileName = string.IsNullOrEmpty(fN) ? $"Zakljucek_Blagajne_{DateTime.Now:dd_MM_yyyy_HH_mm}" : fN;
        var folderPath = GetDownloadFolderPath();
        if (Directory.Exists(folderPath))
        {
            if (PdfData != null || data != null)
            {
                // Bytes passed in take priority over PdfData; an existing file with the same name
                // is overwritten.
                await File.WriteAllBytesAsync(folderPath + "\\" + fileName + ".pdf", (data ?? PdfData) ?? []);

                // The /select argument makes Explorer open the folder with the written file
                // highlighted.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = $"/select, {folderPath}\\{fileName}.pdf"
                });
            }
        }
    }

    /// <summary>
    /// Reads a fixed value name under the current user's Explorer Shell Folders key. It returns an
    /// empty string when the key is missing, and the String.Empty default when the value is
    /// missing.
    /// </summary>
    static string GetDownloadFolderPath()
    {
        return Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
            "{374DE290-123F-4565-9164-39C4925E467B}", String.Empty)?.ToString() ?? "";
    }

    /// <summary>
    /// Prints a ready report object. With printA4 it uses the first printer whose settings declare
    /// A4 paper; otherwise it prints without a printer name. Any exception ends in the generic
    /// print error.
    /// </summary>
    public async Task OnPrintClicked(XtraReport report, bool printA4)
    {
        try
        {
            if (printA4)
            {
                // Settings that deserialize to null count as default settings, so such a printer
                // qualifies only if the default paper type is A4.
                var a4Printers = Printers.Where(w =>
                {
                    PosHardwarePrinterSettings printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(w.Settings) ?? new PosHardwarePrinterSettings();
                    return printerSettings.PrintType == PaperType.A4;
                }).ToList();

                if (a4Printers.Count != 0)
                {
                    // The first A4 printer in list order is used, whether or not it is the one
                    // selected in the dropdown.
                    var printer = a4Printers.First();

                    await report.PrintAsync(printer.PrinterName);
                }
                else
                {
                    await PrintDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetReportsNoA4(), cancelText: null);
                }
            }
            else
            {
                await report.PrintAsync();
            }
        }
        catch
        {
            await PrintDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetInvoicesPrintErrorMessage(), cancelText: null);
        }
    }

    /// <summary>
    /// Lays out three sections in a grid (period, cashier, print), then the print button and
    /// balance block when the register is valid, and finally the component's styles.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "register-finish-dialog");

        builder.OpenElement(2, "h5");
        builder.AddContent(3, Loc.GetRegisterFinishGeneralInformation());
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "register-finish-sections");

        // Period
        builder.OpenElement(7, "section");
        builder.AddAttribute(8, "class", "register-finish-section");
        builder.OpenElement(9, "div");
        builder.AddContent(10, Loc.GetRegisterFinishPeriod());
        builder.CloseElement();

        // The date pickers write straight into Data, which GetData sends as the report filter.
        builder.OpenComponent<SLabelDatePicker<DateTime?>>(12);
        builder.AddComponentParameter(13, "Label", Loc.GetRegisterReportDateFrom());
        builder.AddComponentParameter(14, "Value", Data.DateFrom);
        builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Data.DateFrom = value));
        // Captures the first picker so OnAfterRenderAsync can focus it.
        builder.AddComponentReferenceCapture(16, component => Dtp = (SLabelDatePicker<DateTime?>)component);
        builder.CloseComponent();

        builder.OpenComponent<SLabelDatePicker<DateTime?>>(18);
        builder.AddComponentParameter(19, "Label", Loc.GetRegisterReportDateTo());
        builder.AddComponentParameter(20, "Value", Data.DateTo);
        builder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Data.DateTo = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Cashier
        builder.OpenElement(23, "section");
        builder.AddAttribute(24, "class", "register-finish-section");
        builder.OpenElement(25, "div");
        builder.AddContent(26, Loc.GetRegisterReportCashier());
        builder.CloseElement();

        builder.OpenComponent<SLabelDropdownList<CashierDto, string>>(28);
        builder.AddComponentParameter(29, "Label", Loc.GetRegisterReportCashier());
        builder.AddComponentParameter(30, "Data", Cashiers);
        builder.AddComponentParameter(31, "ValueField", "Id");
        builder.AddComponentParameter(32, "TextField", "Name");
        // Runs CashierChanged so a concrete cashier clears the grouping option.
        builder.AddComponentParameter(33, "OnChange", EventCallback.Factory.Create<object>(this, CashierChanged));
        builder.AddComponentParameter(34, "Width", "100%");
        builder.AddComponentParameter(35, "PopupHeight", "200px");
        builder.AddComponentParameter(36, "Value", Data.CashierId);
        builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.CashierId = value));
        builder.CloseComponent();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "register-finish-switches");

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "register-finish-switch-row");
        builder.AddContent(43, Loc.GetRegisterFinishGroupCashier());
        builder.OpenComponent<SSmallSwitch<bool>>(45);
        // Grouping by cashier is available only while no single cashier is chosen.
        builder.AddComponentParameter(46, "Enabled", string.IsNullOrEmpty(Data.CashierId));
        builder.AddComponentParameter(47, "HasLabels", false);
        builder.AddComponentParameter(48, "Value", Data.GroupCashiers);
        builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Data.GroupCashiers = value));
        // The expression gives the switch a bindable identity for Data.GroupCashiers.
        builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<bool>>)(() => Data.GroupCashiers));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "register-finish-switch-row");
        builder.AddContent(54, Loc.GetRegisterFinishShowAllInvoices());
        builder.OpenComponent<SSmallSwitch<bool>>(56);
        // The show-all-invoices switch is the reverse of the grouping switch: it is enabled only
        // when a single cashier is chosen.
        builder.AddComponentParameter(57, "Enabled", !string.IsNullOrEmpty(Data.CashierId));
        builder.AddComponentParameter(58, "HasLabels", false);
        builder.AddComponentParameter(59, "Value", Data.ShowAllInvoices);
        builder.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Data.ShowAllInvoices = value));
        builder.AddComponentParameter(61, "ValueExpression", (Expression<Func<bool>>)(() => Data.ShowAllInvoices));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // Print
        builder.OpenElement(63, "section");
        builder.AddAttribute(64, "class", "register-finish-section");
        builder.OpenElement(65, "div");
        builder.AddContent(66, Loc.GetRegisterFinishPrint());
        builder.CloseElement();

        builder.OpenComponent<SLabelDropdownList<PosHardwareDto, string>>(68);
        builder.AddComponentParameter(69, "Label", Loc.GetRegisterReportPrinter());
        builder.AddComponentParameter(70, "Data", Printers);
        builder.AddComponentParameter(71, "ValueField", "Id");
        builder.AddComponentParameter(72, "TextField", "DeviceName");
        builder.AddComponentParameter(73, "Width", "100%");
        // The printer matters only when printing, so the dropdown is disabled for other outputs.
        builder.AddComponentParameter(74, "Enabled", Output == PrintOutputType.Print);
        builder.AddComponentParameter(75, "Value", Printer);
        builder.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Printer = value));
        builder.CloseComponent();

        builder.OpenComponent<SLabelDropdownList<Common.Models.IdTextModel, PrintOutputType>>(78);
        builder.AddComponentParameter(79, "Label", Loc.GetRegisterReportOutput());
        builder.AddComponentParameter(80, "Data", Outputs);
        builder.AddComponentParameter(81, "Value", Output);
        // Changes go through OnOutputChanged, which also saves the choice for the cashier.
        builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<PrintOutputType>(this, OnOutputChanged));
        builder.AddComponentParameter(83, "ValueField", "Id");
        builder.AddComponentParameter(84, "TextField", "Text");
        builder.AddComponentParameter(85, "Width", "100%");
        builder.AddComponentParameter(86, "PopupHeight", "auto");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // Without a valid register, only the filter sections render and no report can be started
        // from here.
        if (RegisterInfoDto.IsRegisterValid(Register))
        {
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "class", "register-finish-print-action");
            builder.OpenComponent<SWhiteButton>(89);
            // Starts the report flow; GetData's own guard also blocks concurrent runs.
            builder.AddComponentParameter(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetData));
            builder.AddComponentParameter(91, "DebounceDelay", 5000);
            builder.AddAttribute(92, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(93, Loc.GetRegisterReportPrint());
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "class", "register-finish-balance");

            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "register-finish-balance-header");
            builder.OpenElement(98, "h5");
            // The header shows the id and name from the balance result, not from Register, so it
            // is empty until the first refresh.
            builder.AddContent(99, $"{Loc.GetRegisterFinishRegister()}: ({RegisterBalance.RegisterId}) {RegisterBalance.RegisterName}");
            builder.CloseElement();

            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "register-finish-sync");
            builder.OpenElement(103, "span");
            if (LastSyncTime.HasValue)
            {
                builder.AddContent(104, Loc.GetRegisterFinishLastSync(LastSyncTime));
            }
            else
            {
                builder.AddContent(105, Loc.GetRegisterFinishNotSyncedYet());
            }
            builder.CloseElement();

            builder.OpenComponent<SWhiteButton>(107);
            builder.AddComponentParameter(108, "Icon", (object)FontIcon.ArrowRotateCw);
            builder.AddComponentParameter(109, "Class", "SyncButton");
            // Triggers a synchronization, which also refreshes the balance and sync time on
            // success.
            builder.AddComponentParameter(110, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Synchronize));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(112, "div");
            // A null balance renders as 0.00; "n2" gives two decimals with the current culture's
            // group and decimal separators.
            builder.AddContent(113, Loc.GetRegisterFinishBookedBalance() + ": " + RegisterBalance.BookedBalance.GetValueOrDefault().ToString("n2") + " €");
            builder.CloseElement();

            builder.OpenElement(115, "div");
            builder.AddContent(116, Loc.GetRegisterFinishUnbookedBalance() + ": " + RegisterBalance.UnBookedBalance.GetValueOrDefault().ToString("n2") + " €");
            builder.CloseElement();

            builder.AddMarkupContent(117, "<hr>");

            builder.OpenElement(118, "div");
            builder.AddAttribute(119, "class", "register-finish-total");
            builder.AddContent(120, Loc.GetRegisterFinishTotalBalance() + ": " + RegisterBalance.Balance.GetValueOrDefault().ToString("n2") + " €");
            builder.CloseElement();

            builder.AddMarkupContent(121, "<hr>");
            builder.CloseElement();
        }

        builder.CloseElement();

        // The sections grid uses three columns, drops to two at 900px wide or less, and to one at
        // 600px or less.
        builder.AddMarkupContent(123, @"<style>
    .register-finish-dialog {
        width: 100%;
        min-width: 0;
    }

    .register-finish-sections {
        display: grid;
        grid-template-columns: repeat(3, minmax(0, 1fr));
        gap: 30px;
    }

    .register-finish-section {
        display: flex;
        flex-direction: column;
        gap: 12px;
        min-width: 0;
    }

    .register-finish-section .label-input,
    .register-finish-section .k-datepicker,
    .register-finish-section .k-dropdownlist {
        width: 100%;
        max-width: 100%;
        min-width: 0;
    }

    .register-finish-switches {
        display: flex;
        flex-direction: column;
        gap: 10px;
        padding-top: 8px;
    }

    .register-finish-switch-row {
        display: flex;
        justify-content: space-between;
        align-items: center;
        gap: 10px;
    }

    .register-finish-switch-row > :last-child {
        flex-shrink: 0;
    }

    .register-finish-print-action {
        display: flex;
        justify-content: flex-end;
        margin: 20px 0;
    }

    .register-finish-balance {
        display: flex;
        flex-direction: column;
        gap: 10px;
        font-size: 14px;
        overflow-wrap: anywhere;
    }

    .register-finish-balance-header {
        display: flex;
        justify-content: space-between;
        align-items: center;
        flex-wrap: wrap;
        gap: 10px 20px;
        border-top: 1px solid #e6e6e6;
        padding-top: 14px;
    }

    .register-finish-balance-header h5 {
        margin: 0;
    }

    .register-finish-sync {
        display: flex;
        align-items: center;
        flex-wrap: wrap;
        gap: 10px;
        color: #757575;
    }

    .register-finish-total {
        font-weight: 500;
    }

    .register-finish-balance hr {
        width: 100%;
        margin: 0;
    }

    @media (max-width: 900px) {
        .register-finish-sections {
            grid-template-columns: repeat(2, minmax(0, 1fr));
        }
    }

    @media (max-width: 600px) {
        .register-finish-sections {
            grid-template-columns: minmax(0, 1fr);
            gap: 20px;
        }
    }
</style>");
    }
}
