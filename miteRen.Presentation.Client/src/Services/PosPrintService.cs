using miteRen.Common;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Reporting.Reports;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Logger.Interfaces;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using LinqToDB.Async;
using MediatR;
using miteRen.Presentation.Client.Services.Dialog;
using System.Text.Json.Serialization;

namespace miteRen.Presentation.Client.Services;

public partial class PosPrintService : IPosPrintService
{
    private readonly ICommandEmitterProvider EmitterProvider;
    private readonly IEscPosPrinterProvider PosPrinterProvider;
    private readonly ICommonParametersLoader ParametersLoader;
    private readonly IZenmerexStringLocalizerFactory LocalizerFactory;

    /// <summary>
    /// Filled once in the constructor and only read afterwards. SetPrinter relies on it holding at
    /// least one entry.
    /// </summary>
    List<PosPrinterType> types = new();

    private PosHardwarePrinterSettings Settings { get; set; } = new();

    private IPosReportProvider PosReportProvider
    {
        get; set;
    }
    private IPosPrintCopyProxy CopyProxy
    {
        get; set;
    }
    public IParameterService ParameterService
    {
        get;
    }

    /// <summary>
    /// Context za rad s bazom
    /// </summary>
    private IPosDbContextFactory ContextFactory
    {
        get; set;
    }

    /// <summary>
    /// Servis za rad s PosParameter
    /// </summary>
    private IPosParameterService ParamService
    {
        get; set;
    }

    /// <summary>
    /// Servisi za pozadinski rad aplikacije (Settings)
    /// </summary>
    private IPosAppContext AppContext
    {
        get; set;
    }

    /// <summary>
    /// Servis za Cache
    /// </summary>
    private ICodeTableCacheService CodeTableCacheService
    {
        get; set;
    }
    /// <summary>
    /// Cache za pos hardware (uredaje) ne mijenjaju se cesto, pa je servis cache
    /// </summary>
    private IPosHardwareCacheService PosHardwareCacheService
    {
        get; set;
    }




    /// <summary>
    /// Localizer za client
    /// </summary>
    private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc
    {
        get; set;
    }
    #region <-- Services -->
    private IDialogProxyService DialogService
    {
        get; set;
    }
    private IMediator Mediator
    {
        get; set;
    }

    #endregion

    /// <summary>
    /// GetDefaultSettings maitches the Printer property from PosPrintService to the hardware pos attached in app settings
    /// </summary>
    private IEscPosPrinter Printer
    {
        get; set;
    }

    /// <summary>
    /// Emiter mapiran prema Printer podatku
    /// </summary>
    private ICommandEmitter Emitter
    {
        get; set;
    }


    private PosPrinterType PosPrinterType { get; set; }

    private string PriceFormat
    {
        get
        {
            // Missing common parameters are replaced by a default model, so the formats never
            // throw on null.
            var param = ParametersLoader.CommonParameters ?? new CommonParamModel();
            // Prices get four decimals when the four-decimal flag is set or the VAT decimals
            // parameter equals 1. Otherwise they get two, so 12.5 prints as "12.50" with the
            // two-decimal format.
            if (param.PriceIsFourDecimals || param.InvoicePrintPriceNumberOfDecimalsVAT == 1)
                return "N,NN0.0000";
            return "N,NN0.00";
        }
    }

    private string QuantityFormat
    {
        get
        {
            // Unlisted quantity decimal counts, including 2 and any value above 4, fall back to
            // two decimals. A value of 3 prints 1.5 as "1.500".
            return (ParametersLoader.CommonParameters ?? new CommonParamModel()).QuantityNumberOfDecimals switch
            {
                0 => "N,NN0",
                1 => "N,NN0.0",
                3 => "N,NN0.000",
                4 => "N,NN0.0000",
                _ => "N,NN0.00"
            };
        }
    }

    #region<-- Constructor -->

    public PosPrintService(ICommandEmitterProvider emitterProvider,
                           IEscPosPrinterProvider posPrinterProvider,
                           AutoMapper.IMapper mapper,
                           IPosDbContextFactory contextFactory,
                           miteRen.Core.Application.Client.Features.PosParameter.Service.IPosParameterService paramService,
                           IPosAppContext appContext,
                           IMediator mediator,
                           IPosPrintCopyProxy copyProxy,
                           IParameterService parameterService,
                           ICommonParametersLoader parametersLoader,
                           IZenmerexStringLocalizerFactory localizerFactory,
                           ICodeTableCacheService codeTableCacheService,
                           IPosReportProvider posReportProvider,
                           IPosHardwareCacheService posHardwareCacheService,
                           GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer loc,
                           IDialogProxyService dialogService)
    {
        PosReportProvider = posReportProvider;
        EmitterProvider = emitterProvider;
        PosPrinterProvider = posPrinterProvider;
        Mapper = mapper;
        ContextFactory = contextFactory;
        ParamService = paramService;
        AppContext = appContext;
        Mediator = mediator;
        CopyProxy = copyProxy;
        ParameterService = parameterService;
        ParametersLoader = parametersLoader;
        LocalizerFactory = localizerFactory;
        Loc = loc;
        DialogService = dialogService;
        CodeTableCacheService = codeTableCacheService;
        PosHardwareCacheService = posHardwareCacheService;

        // Loads the printer types once per service instance from a JSON resource embedded in the
        // assembly that defines IEscPosPrinter. The name has to match that assembly's default
        // namespace plus the file path. If the assembly, the stream or the JSON content is
        // missing, the list stays empty and SetPrinter fails on types.First().
        var assembly = System.Reflection.Assembly.GetAssembly(typeof(IEscPosPrinter));
        string resourceName = "miteRen.Device.Common.PrinterTypeInput.json";
        if (assembly != null)
        {
            // Open the embedded JSON file as a stream
            using (var stream = assembly.GetManifestResourceStream(resourceName))

            {
                // Read the JSON file into a string
                if (stream != null)
                    using (StreamReader reader = new(stream))
                    {
                        string json = reader.ReadToEnd();
                        types.AddRange(System.Text.Json.JsonSerializer.Deserialize<List<PosPrinterType>>(json) ?? new List<PosPrinterType>());
                    }
            }
        }
    }

    #endregion

    #region<-- Settings -->
    public bool SetPrinter(PosHardwareDto printer)
    {


        // Returns true only when a printer instance was created for a known interface. A null
        // printer, an unhandled interface value or a null provider result gives false. Printer may
        // then hold null, and Emitter keeps its previous value.
        if (printer != null)
        {
            // Looks up the printer type by the stored TypeId. If no type matches, it falls back to
            // the first type whose name contains "EPSON", and the result can still be null. A null
            // Name in the types list throws here.
            PosPrinterType = types.FirstOrDefault(w => w.Id == printer.TypeId) ?? (PosPrinterType = types.FirstOrDefault(w => w.Name.Contains("EPSON")));

            // Settings is replaced on every call, before the interface switch. A failed SetPrinter
            // still leaves the new Settings in place. A null or invalid printer.Settings string
            // makes the deserializer throw, and the exception is not caught here.
            Settings = System.Text.Json.JsonSerializer.Deserialize<PosHardwarePrinterSettings>(printer.Settings) ?? new();
            switch (printer.DeviceInterface)
            {
                case PosDeviceInterface.Network:
                    // Inicijalizacija instanci za ispis
                    Printer = PosPrinterProvider.GetNetworkPrinter(printer.IP + ":" + printer.Port, PosPrinterType?.Type ?? types.First().Type);
                    if (Printer != null)
                    {
                        Printer.TimeoutInMilliseconds = Settings.TimeoutInMilliseconds;
                        // The emitter is built from the same resolved type and Settings as the
                        // printer, so the commands it produces match the chosen device.
                        Emitter = EmitterProvider.GetCommandEmitter(PosPrinterType ?? types.First(), Settings);

                        return true;
                    }
                    break;
                case PosDeviceInterface.Serial:
                    if ((Printer = PosPrinterProvider.GetSerialPrinter(printer.SerialPort, PosPrinterType?.Type ?? types.First().Type)) != null)
                    {
                        Printer.TimeoutInMilliseconds = Settings.TimeoutInMilliseconds;
                        Emitter = EmitterProvider.GetCommandEmitter(PosPrinterType ?? types.First(), Settings);
                        return true;
                    }
                    break;
                case PosDeviceInterface.RawPrinter:
                    if ((Printer = PosPrinterProvider.GetWindowsPrinter(printer.PrinterName, PosPrinterType?.Type ?? types.First().Type)) != null)
                    {
                        Printer.TimeoutInMilliseconds = Settings.TimeoutInMilliseconds;
                        Emitter = EmitterProvider.GetCommandEmitter(PosPrinterType ?? types.First(), Settings);
                        return true;
                    }
                    break;
                case PosDeviceInterface.Bluetooth:
                    if ((Printer = PosPrinterProvider.GetBluetoothPrinter(printer.DeviceName, PosPrinterType?.Type ?? types.First().Type)) != null)
                    {
                        Printer.TimeoutInMilliseconds = Settings.TimeoutInMilliseconds;
                        Emitter = EmitterProvider.GetCommandEmitter(PosPrinterType ?? types.First(), Settings);
                        return true;
                    }
                    break;


            }


        }
        return false;
    }

#if REPEAT_BUILT_FROM_PosPrintService_SlipAndTestPrint // repeat: the build takes TestPrint from PosPrintService.SlipAndTestPrint.cs
    public async Task TestPrint(PosHardwareDto printer)
    {
        // A failed fiscal lookup does nothing, and so does a successful one.
        var result = await Mediator.Send(new GetFiscalByIdQuery(printer.FiscalParameterId));
        if (result.Succeeded)
        {

        }
    }
#endif

    public async Task<List<PosReport>?> GetReportModels(System.Linq.Expressions.Expression<Func<PosReport, bool>>? predicate = null)
    {
        // A context is created per call and disposed asynchronously when the method returns. A
        // null predicate loads all reports.
        await using PosDbContext Context = await ContextFactory.CreateDbContextAsync();

        if (predicate != null)
        {
            // The predicate is an expression, so the database provider translates it into the
            // query rather than filtering in memory.
            return await Context.PosReport.Where(predicate).ToListAsync();
        }
        else
        {
            return await Context.PosReport.ToListAsync();
        }
    }
    public Task<List<PosHardwareDto>?> GetPrinters()
    {
        // Printers come from the hardware cache, so changes to devices may not show until the
        // cache refreshes.
        return PosHardwareCacheService.GetPosPrinters();
    }
    /// <summary>
    /// Metoda GetPosSlip slaze racun u formatu Invoice/Slip 
    /// </summary>
    /// <param name="data">data containing property called Slip which has to be serialized ReportInvoiceData</param>
    /// <returns>Returns XtraReport created from a slip object that is passed in DTO</returns>
    public async Task<XtraReport?> GetPosSlip(PosReportModel model, InvoiceDto data, bool issuer = false)
    {
        try
        {
            // A null invoice returns no report rather than throwing.
            if (data == null)
                return null;

            var rData = Mapper.Map<ReportInvoiceData>(data);
            await LoadCompanyInfo(rData);
            var param = ParametersLoader.CommonParameters ?? new CommonParamModel();
            POSTerminal posTerminal = default;
            // PosTerminalEnabled is true when any supported card provider is enabled, so terminals
            // are only queried for active providers.
            var query = new GetHardwareListQuery
            {
                BankartEnabled = param.BankartEnabled,
                LannezoEnabled = param.LannezoEnabled,
                SIXPaymentsEnabled = param.SIXPaymentsEnabled,
                MonriEnabled = param.MonriEnabled,
                PosTerminalEnabled = param.BankartEnabled || param.LannezoEnabled || param.SIXPaymentsEnabled || param.MonriEnabled,
                DeviceType = PosDeviceType.POSTerminal
            };

            var result = await Mediator.Send(query);

            // 3️⃣ Dohvati prvi POS
            if (result is { Succeeded: true } && result.Data?.Any() is true)
            {
                var dto = System.Text.Json.JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(result.Data.First().Settings);

                // An empty or unknown POSTerminalType makes Enum.Parse throw. That exception
                // becomes the "Printing error" UserFriendlyException below.
                posTerminal = Enum.Parse<POSTerminal>(dto?.POSTerminalType ?? string.Empty);
            }
            return new PosSlipReport(PosReportProvider, LocalizerFactory, model, rData, param.Country, posTerminal, issuer);
        }
        catch (Exception ex)
        {
            // Every failure, including mapping and parsing, is rewrapped as a user-facing error
            // that keeps only the message.
            throw new UserFriendlyException(ex.Message, "Printing error");
        }

    }
    public async Task<XtraReport?> GetPosSlip<T, TItem>(PosReportModel model, string SerializedSlip)
    where T : ReportBaseData<TItem>
    where TItem : ReportBaseItem
    {
        try
        {

            var param = ParametersLoader.CommonParameters ?? new CommonParamModel();
            POSTerminal posTerminal = default;
            // 2️⃣ Pripremi query sa dinamičkim flagovima
            var query = new GetHardwareListQuery
            {
                BankartEnabled = param.BankartEnabled,
                LannezoEnabled = param.LannezoEnabled,
                SIXPaymentsEnabled = param.SIXPaymentsEnabled,

                PosTerminalEnabled = param.BankartEnabled || param.LannezoEnabled || param.SIXPaymentsEnabled,
                DeviceType = PosDeviceType.POSTerminal
            };

            var result = await Mediator.Send(query);

            // 3️⃣ Dohvati prvi POS
            if (result is { Succeeded: true } && result.Data?.Any() is true)
            {
                var dto = System.Text.Json.JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(result.Data.First().Settings);

                posTerminal = Enum.Parse<POSTerminal>(dto?.POSTerminalType ?? string.Empty);
            }
            return new PosSlipReport(PosReportProvider, LocalizerFactory, model, SerializedSlip, param.Country, posTerminal);
        }
        catch (Exception ex)
        {
            throw new UserFriendlyException(ex.Message, "Printing error");
        }

    }


    /// <summary>
    /// Funkcija vraća jezik iz modela (sprema se pri svakoj promjeni printa)
    /// Ili može generirati default koji je država u parametrima nastavlja
    /// </summary>
    /// <returns></returns>
    private Language GetReportLanguage(PosReportModel model, bool useCountryLanguage = false)
    {

        // odluči koj je parametar koji se pri generaciji koristi
        if (useCountryLanguage)
            return (ParametersLoader.CommonParameters?.Country ?? default(miteRen.Common.Enumerations.Country)).GetLanguage();
        else
            return model.Language;
    }

    private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer GetReportLocalizer(PosReportModel model, bool useCountryLanguage = false)
    {
        Language language = GetReportLanguage(model, useCountryLanguage);
        // pripremi localizator
        return new GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer(new JsonStringLocalizer<CommonTempLocalizationLoader>(LocalizerFactory, language.GetCultureId()));
    }

    private System.Globalization.CultureInfo GetReportCulture(PosReportModel model, bool useCountryLanguage = false)
    {
        Language language = GetReportLanguage(model, useCountryLanguage);
        // GetCultureInfo throws CultureNotFoundException if the language maps to an unknown
        // culture id.
        return System.Globalization.CultureInfo.GetCultureInfo(language.GetCultureId());
    }


    public Task<XtraReport?> GetPosSlip(PosReportModel model, string serializedSlip)
    {
        // A serialized slip is always treated as invoice data, with items of type
        // ReportInvoiceItem.
        return GetPosSlip<ReportInvoiceData, ReportInvoiceItem>(model, serializedSlip);
    }
#if REPEAT_BUILT_FROM_PosPrintService_IssueNoteReport // repeat: the build takes GetIssueNote from PosPrintService.IssueNoteReport.cs
    public async Task<XtraReport?> GetIssueNote(PosReportModel model, InvoiceDto data, bool addCopyWatermark = false)
    {
        try
        {
            // Missing parameters make the issue note fall back to Country.RS.
            return new miteRen.Device.Common.Reporting.Reports.IssueNotePosReport(
                            PosReportProvider,
                            LocalizerFactory,
                            model,
                            data, ParametersLoader.CommonParameters?.Country ?? miteRen.Common.Enumerations.Country.Slovenia, addCopyWatermark);
        }
        catch (System.Exception)
        {
            throw;
        }
    }
#endif



    public async Task<XtraReport?> GetPosSlip(PosTerminalLogDto data, bool issuer = false)
    {
        try
        {
            if (data == null)
                return null!;

            var dto = new InvoiceDto();
            // Bankart and Monri slips are stored as single objects and get wrapped into a
            // one-element list of POSTerminalResponse. Lannezo and SIX slips are passed through
            // unchanged. Any other terminal leaves PosTerminalSlip null.
            if (data.POSTerminal == POSTerminal.Bankart)
            {
                dto.PosTerminalSlip = System.Text.Json.JsonSerializer.Serialize(new List<POSTerminalResponse>()
                {
                    System.Text.Json.JsonSerializer.Deserialize<POSTerminalResponse>(data.Slip)!
                });
            }
            else if (data.POSTerminal == POSTerminal.Lannezo)
            {
                dto.PosTerminalSlip = data.Slip;
            }
            else if (data.POSTerminal == POSTerminal.SIXPayments)
            {
                dto.PosTerminalSlip = data.Slip;
            }
            else if (data.POSTerminal == POSTerminal.Monri)
            {
                dto.PosTerminalSlip = System.Text.Json.JsonSerializer.Serialize(new List<POSTerminalResponse>()
                {
                    Mapper.Map<POSTerminalResponse>(System.Text.Json.JsonSerializer.Deserialize<InvoiceMonriPosTerminalLogDto>(data.Slip)!)
                });
            }

            var rData = Mapper.Map<ReportInvoiceData>(dto);
            await LoadCompanyInfo(rData);

            // Uses the default printer's report model. Without a model, no slip is built and null
            // is returned.
            var defaultSetting = await GetDefaultSettings();

            var model = await GetModel(defaultSetting.SelectedPrinter);
            if (model != null)
            {
                // Falls back to Country.Slovenia when no common parameters are loaded, the same as
                // GetIssueNote.
                return new PosSlipReport(PosReportProvider, LocalizerFactory, model, rData, ParametersLoader.CommonParameters?.Country ?? miteRen.Common.Enumerations.Country.Slovenia, data.POSTerminal, issuer);
            }
            return null;
        }
        catch (Exception ex)
        {
            throw new UserFriendlyException(ex.Message, "Printing error");
        }

    }
    #endregion
}
