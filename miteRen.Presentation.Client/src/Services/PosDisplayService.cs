/*
 * Drives a POS customer display: every display method first publishes the intended text as a
 * BasicPosDisplayFrame to the state service, whether or not hardware is ready. Only once the
 * hardware has been initialized does it build a byte list, a command prefix from the parameterless
 * InitializeDisplay() followed by the encoded text lines, and hand it to SendToDisplay.
 * InitializeDisplay(PosHardwareDto?) must run first; it loads the device settings from the
 * hardware record, or from the first POSDisplay device returned by a MediatR query, and turns the
 * configured command strings into byte arrays. Items pushed into the Display subject are rendered
 * through DisplayItem, and ShowDefaultView starts initialization on its own the first time it
 * runs.
 */
using miteRen.Common;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Extensions;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Infrastructure.Client.Services;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using System.Reactive.Subjects;
using System.Text;
using System.Text.Json;
using MediatR;
using miteRen.Presentation.Client.Services.CustomerDisplay;

namespace miteRen.Presentation.Client.Services;

public class PosDisplayService : IPosDisplayService, IDisposable
{
    private readonly IEscPosDisplay PosDisplay;
    private readonly IMediator Mediator;
    private readonly ClientLocalizer Localizer;
    private readonly ICommonParametersLoader ParameterLoader;
    private readonly BasicPosDisplayStateService _basicDisplayState;

    private IZenmerexStringLocalizerFactory LocalizerFactory { get; set; }

    /// <summary>
    /// Public entry point; it creates its own BasicPosDisplayStateService, while the internal
    /// overload lets a caller supply one to share.
    /// </summary>
    public PosDisplayService(
        IEscPosDisplay posDisplay,
        IMediator mediator,
        IZenmerexStringLocalizerFactory localizerFactory,
        ICommonParametersLoader parameterLoader)
        : this(posDisplay, mediator, localizerFactory, parameterLoader, new BasicPosDisplayStateService())
    {
    }

    internal PosDisplayService(
        IEscPosDisplay posDisplay,
        IMediator mediator,
        IZenmerexStringLocalizerFactory localizerFactory,
        ICommonParametersLoader parameterLoader,
        BasicPosDisplayStateService basicDisplayState)
    {
        PosDisplay = posDisplay;
        // Registering the code pages provider is what lets GetEncoding(858) here and
        // GetEncoding(852) in DisplayInLine resolve on .NET Core, where those code pages are not
        // built in.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // ibm858 is equivalent of codepage 858 and includes euro sign
        Encoder = Encoding.GetEncoding(858);
        Mediator = mediator;
        ParameterLoader = parameterLoader;
        _basicDisplayState = basicDisplayState;
        LocalizerFactory = localizerFactory;
        // The localizer language comes from the configured country and falls back to the default
        // Country value when no common parameters are loaded.
        JsonStringLocalizer<ClientTempLocalizationLoader> result = new (LocalizerFactory, (ParameterLoader.CommonParameters?.Country ?? default(Country)).GetLanguage().GetCultureId());
        Localizer = new ClientLocalizer(result);
        // The handler is async void, so the subject cannot observe its failures; any exception
        // from DisplayItem is caught inside it, and the OnError handler ignores errors.
        DisplaySubscription = Display.Subscribe(async void (display) =>
        {
            if (display.ItemDto is null)
            {
                return;
            }

            try
            {
                // A missing total is shown as 0.00.
                await DisplayItem(display.ItemDto, display.TotalAmount.GetValueOrDefault());
            }
            catch (Exception)
            {
            }
        }, _ => { });
    }

    private Encoding Encoder { get; set; }
    private PosHardwareDisplaySettings Settings { get; set; }
    /// <summary>
    /// Each command array is set by InitializeDisplay from the settings and is an empty array,
    /// never null, once a device has been initialized.
    /// </summary>
    private byte[] EnableCursorCommand { get; set; }
    private byte[] DisableCursorCommand { get; set; }
    private byte[] ClearDisplayCommand { get; set; }
    private byte[] CodepageCommand { get; set; }
    private byte[] CharSetCommand { get; set; }
    private byte[] InitializeCommand { get; set; }
    private byte[] SetTimeCommand { get; set; }

    /// <summary>
    /// Display line width in chars.
    /// </summary>
    public int CharsInLine { get; set; }

    /// <summary>
    /// Each item pushed here is drawn by the subscription created in the constructor until Dispose.
    /// </summary>
    public ISubject<PosDisplayItem> Display { get; set; } = new Subject<PosDisplayItem>();

    public int Rows { get; set; } = 2;
    public bool EnableDiacritics { get; set; } = true;
    /// <summary>
    /// Copies of the common parameter texts taken at initialization; ShowDefaultView compares them
    /// rather than rereading the parameters.
    /// </summary>
    private string Line1String { get; set; } = string.Empty;
    private string Line2String { get; set; } = string.Empty;

    public bool IsInitialized { get { return isInitialized; } }

    private bool isInitialized = false;

    /// <summary>
    /// Set at the start of every initialization attempt, so ShowDefaultView triggers lazy
    /// initialization only once until Deinitialize clears it.
    /// </summary>
    private bool TriedInitialize { get; set; } = false;

    public async Task<bool> InitializeDisplay(PosHardwareDto? display, CancellationToken cancellationToken = default)
    {
        // Cleared first so that a failed attempt leaves the service reporting not initialized even
        // if an earlier attempt succeeded.
        isInitialized = false; // has to be reset on every initialize call
        TriedInitialize = true;
        try
        {

            if (display is null)
            {
                var query = new GetHardwareListQuery();
                var result = await Mediator.Send(query, cancellationToken);

                // fallback device
                if (result.Succeeded && result.Data is not null && result.Data.Any())
                {
                    // With no device passed in, the first hardware entry typed POSDisplay is used;
                    // if none exists, display stays null and the method returns false.
                    display = result.Data.FirstOrDefault(w => w.DeviceType is PosDeviceType.POSDisplay);
                }
            }

            if (display is not null && display.DeviceType is PosDeviceType.POSDisplay)
            {
                // Settings JSON that deserializes to null falls back to a default settings object.
                Settings = JsonSerializer.Deserialize<PosHardwareDisplaySettings>(display.Settings) ?? new PosHardwareDisplaySettings();

                PosDisplay.InitDisplay(display.SerialPort, "");

                if (Settings is not null)
                {
                    // Missing or empty command strings become empty arrays, so later null checks
                    // pass and the prefix simply omits those commands.
                    EnableCursorCommand = ConvertToByteArray(Settings.EnableCursorCommand) ?? Array.Empty<byte>();
                    DisableCursorCommand = ConvertToByteArray(Settings.DisableCursorCommand) ?? Array.Empty<byte>();
                    ClearDisplayCommand = ConvertToByteArray(Settings.ClearDisplayCommand) ?? Array.Empty<byte>();
                    CodepageCommand = ConvertToByteArray(Settings.CodepageCommand) ?? Array.Empty<byte>();
                    CharSetCommand = ConvertToByteArray(Settings.CharSetCommand) ?? Array.Empty<byte>();
                    InitializeCommand = ConvertToByteArray(Settings.InitializeCommand) ?? Array.Empty<byte>();
                    SetTimeCommand = ConvertToByteArray(Settings.SetTimeCommand) ?? Array.Empty<byte>();
                    
                    CharsInLine = Settings.LineDigitCount;
                    Rows = Settings.Rows;
                    EnableDiacritics = Settings.EnableDiacritics;
                }
                Line1String = ParameterLoader.CommonParameters?.POSDisplayText1 ?? string.Empty;
                Line2String = ParameterLoader.CommonParameters?.POSDisplayText2 ?? string.Empty;

                // Must be true before ShowDefaultView, which sends nothing otherwise; since
                // TriedInitialize is already true, that nested call does not start initialization
                // again.
                isInitialized = true;
                await ShowDefaultView();
            }
            else
                isInitialized = false;

        }
        catch (Exception ex)
        {
            // Any failure, including a bad settings JSON or a port error from InitDisplay, ends
            // with false.
            isInitialized = false;
            // Fail to initialize display
        }

        return isInitialized;

    }

    /// <summary>
    /// Shows default view.
    /// </summary>
    public async Task ShowDefaultView()
    {
        string text1 = string.IsNullOrEmpty(Settings?.DefaultText1) ? ParameterLoader.CommonParameters?.POSDisplayText1 ?? string.Empty : Settings.DefaultText1;
        string text2 = string.IsNullOrEmpty(Settings?.DefaultText2) ? ParameterLoader.CommonParameters?.POSDisplayText2 ?? string.Empty : Settings.DefaultText2;

        if (string.IsNullOrEmpty(text1)) text1 = Localizer.GetPosHardwarePOSDisplayWelcomeMessage();
        _basicDisplayState.Publish(new BasicPosDisplayFrame(text1, null, text2, null));

        if (!TriedInitialize)
        {
            // First call only; a successful InitializeDisplay also calls back into this method.
            await InitializeDisplay(null);
        }

        if (isInitialized)
        {
            List<byte> posActions = new List<byte>();

            posActions.AddRange(InitializeDisplay());

            bool setTime = false;
            // The clock command is used only when no second-line text comes from settings or
            // parameters and a SetTimeCommand is configured; at 14:05 it is combined with the
            // bytes 14 and 5.
            if (string.IsNullOrEmpty(Settings?.DefaultText2) && string.IsNullOrEmpty(Line2String) && SetTimeCommand is { Length: > 0 })
            {
                Util.AddRange(posActions, SetTimeCommand, new byte[] { (byte)DateTime.Now.Hour, (byte)DateTime.Now.Minute });
                setTime = true;
            }

            if (!string.IsNullOrEmpty(Settings?.DefaultText1))
            {
                string line1 = Settings.DefaultText1;

                if (!(Settings?.EnableDiacritics ?? true))
                {
                    line1 = line1.RemoveDiacritics().PadRight(!setTime ? CharsInLine : 0);
                }
                else
                {
                    line1 = line1.PadRight(!setTime ? CharsInLine : 0);
                }

                posActions.AddRange(EncodeString(line1));
            }
            else if (!string.IsNullOrEmpty(Line1String))
            {
                string line1 = Line1String;

                if (!(Settings?.EnableDiacritics ?? true))
                {
                    line1 = line1.RemoveDiacritics().PadRight(!setTime ? CharsInLine : 0);
                }
                else
                {
                    line1 = line1.PadRight(!setTime ? CharsInLine : 0);
                }

                posActions.AddRange(EncodeString(line1));
            }
            else
            {
                string line1 = Localizer.GetPosHardwarePOSDisplayWelcomeMessage();

                if (!(Settings?.EnableDiacritics ?? true))
                {
                    line1 = line1.RemoveDiacritics().PadRight(!setTime ? CharsInLine : 0);
                }
                else
                {
                    line1 = line1.PadRight(!setTime ? CharsInLine : 0);
                }

                posActions.AddRange(EncodeString(line1));
            }

            if (!string.IsNullOrEmpty(Settings?.DefaultText2))
            {
                string line2 = Settings.DefaultText2;

                if (!(Settings?.EnableDiacritics ?? true))
                {
                    line2 = line2.RemoveDiacritics().PadRight(CharsInLine);
                }
                else
                {
                    line2 = line2.PadRight(CharsInLine);
                }

                posActions.AddRange(EncodeString(line2));
            }
            else if (!string.IsNullOrEmpty(Line2String))
            {
                string line2 = Line2String;

                if (!(Settings?.EnableDiacritics ?? true))
                {
                    line2 = line2.RemoveDiacritics().PadRight(CharsInLine);
                }
                else
                {
                    line2 = line2.PadRight(CharsInLine);
                }

                posActions.AddRange(EncodeString(line2));
            }

            // SendToDisplay skips the write entirely when the list is empty.
            await SendToDisplay(posActions);
        }
    }

    /// <summary>
    /// Bytes are written to the device first, then the configured AfterSendDelay is awaited, and
    /// only then is Send called.
    /// </summary>
    private async Task SendToDisplay(List<byte> bytes)
    {
        if (bytes.Count > 0)
        {
            PosDisplay.Write(bytes.ToArray());
            await Task.Delay(PosDisplay.AfterSendDelay);
            await PosDisplay.Send();
        }
    }

    /// <summary>
    /// Builds the command prefix in a fixed order: initialize, character set, code page, one cursor
    /// command chosen by Settings.Cursor, then clear.
    /// </summary>
    private byte[] InitializeDisplay()
    {
        List<byte> result = new List<byte>();

        if (InitializeCommand is not null)
        {
            result.AddRange(InitializeCommand);
        }

        if (CharSetCommand is not null)
        {
            result.AddRange(CharSetCommand);
        }

        if (CodepageCommand is not null)
        {
            result.AddRange(CodepageCommand);
        }

        // No cursor command is added when Settings is null or Cursor is neither true nor false.
        if (Settings is not null && Settings.Cursor == false && DisableCursorCommand is not null)
        {
            result.AddRange(DisableCursorCommand);
        }

        if (Settings is not null && Settings.Cursor == true && EnableCursorCommand is not null)
        {
            result.AddRange(EnableCursorCommand);
        }

        if (ClearDisplayCommand is not null)
        {
            result.AddRange(ClearDisplayCommand);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Splits the configured string on ';', skips empty pieces, passes each piece to
    /// Util.HEXStringToByteArray and concatenates the results; a string with no ';' is converted
    /// whole. When nothing is produced, as for an empty string, it returns null and callers
    /// substitute an empty array.
    /// </summary>
    private static byte[]? ConvertToByteArray(string value)
    {
        List<byte> result = new List<byte>();

        if (value.Contains(';'))
        {
            foreach (string helper in value.Split(";"))
            {
                if (!string.IsNullOrEmpty(helper))
                {
                    result.AddRange(Util.HEXStringToByteArray(helper));
                }
            }
        }
        else if (!string.IsNullOrEmpty(value))
        {
            result.AddRange(Util.HEXStringToByteArray(value));
        }

        if (result.Count > 0)
        {
            return result.ToArray();
        }

        return null;
    }

    /// <summary>
    /// The empty frame is published even when the device is not initialized.
    /// </summary>
    public async Task ClearDisplay(bool send = false)
    {
        _basicDisplayState.Publish(BasicPosDisplayFrame.Empty);
        if (ClearDisplayCommand is not null)
        {
            PosDisplay.Write(ClearDisplayCommand);

            // Without send, the clear bytes stay written until some later Send, such as the flush
            // at the start of DisplayInLine.
            if (send)
            {
                await PosDisplay.Send();
            }
        }
    }

    /// <summary>
    /// Lines longer than CharsInLine are padded but not truncated here.
    /// </summary>
    public async Task DisplayInLine(string line1 = "", string line2 = "", Encoding encoding = null)
    {
        _basicDisplayState.Publish(new BasicPosDisplayFrame(line1, null, line2, null));

        if (isInitialized)
        {
            if (encoding == null)
            {
                // CP852 Latin-2 (Central Europe)
                encoding = Encoding.GetEncoding(852);
            }

            // Sends whatever is already written, for example a clear from ClearDisplay(false),
            // before the new content is built.
            await PosDisplay.Send();

            List<byte> posActions = new List<byte>();

            if (ClearDisplayCommand is not null)
            {
                // The prefix already ends with the clear command, so the clear bytes appear twice
                // in a row.
                posActions.AddRange(InitializeDisplay());
                posActions.AddRange(ClearDisplayCommand);

                if (!EnableDiacritics)
                {
                    line1 = line1.RemoveDiacritics();
                    line2 = line2.RemoveDiacritics();
                }

                posActions.AddRange(EncodeString(line1.PadRight(CharsInLine)));
                posActions.AddRange(EncodeString(line2.PadRight(CharsInLine)));

                await SendToDisplay(posActions);
            }
        }
    }

    /// <summary>
    /// The listed characters are each written as one fixed byte; every other character is encoded
    /// with code page 858 through Encoder.
    /// </summary>
    private byte[] EncodeString(string text)
    {
        List<byte> resultBytes = new List<byte>();

        foreach (var c in text)
        {
            switch (c)
            {
                case 'Č': resultBytes.Add(0x5E); break;
                case 'č': resultBytes.Add(0x7E); break;
                case 'ć': resultBytes.Add(0x7D); break;
                case 'Ć': resultBytes.Add(0x5D); break;
                case 'Ž': resultBytes.Add(0x40); break;
                case 'Š': resultBytes.Add(0x5B); break;
                case 'Đ': resultBytes.Add(0x5C); break;
                case 'ž': resultBytes.Add(0x60); break;
                case 'š': resultBytes.Add(0x7B); break;
                case 'đ': resultBytes.Add(0x7C); break;
                case '€': resultBytes.Add(0xD5); break;
                default: resultBytes.AddRange(Encoder.GetBytes(c.ToString())); break;
            }
        }

        return resultBytes.ToArray();
    }

    private IDisposable DisplaySubscription { get; set; }

    public async Task DisplayItem(InvoiceItemDto item, decimal totalAmount)
    {
        // Prices use the "0.00" format of the current culture followed by a euro sign.
        _basicDisplayState.Publish(new BasicPosDisplayFrame(
            item.Name,
            $"{item.Price.GetValueOrDefault():0.00}€",
            Localizer.GetPosHardwarePOSDisplayTotal(),
            $"{totalAmount:0.00}€"));

        if (isInitialized)
        {
            // The name is truncated or padded to exactly CharsInLine characters before the price
            // is spliced in.
            string line1Temp = item.Name.Length > CharsInLine ? item.Name.Substring(0, CharsInLine) : item.Name.PadRight(CharsInLine);

            string priceTemp1 = $" {item.Price.GetValueOrDefault():0.00}€";

            // Override last characters with price.
            line1Temp = line1Temp[..^priceTemp1.Length] + priceTemp1;

            string line2Temp = Localizer.GetPosHardwarePOSDisplayTotal().PadRight(CharsInLine);

            if (!EnableDiacritics)
            {
                line2Temp = line2Temp.RemoveDiacritics();
            }

            string priceTemp2 = $" {totalAmount:0.00}€";

            // Override last characters with price.
            line2Temp = line2Temp[..^priceTemp2.Length] + priceTemp2;

            if (!EnableDiacritics)
            {
                line1Temp = line1Temp.RemoveDiacritics();
                line2Temp = line2Temp.RemoveDiacritics();
            }

            List<byte> posActions = new List<byte>();

            posActions.AddRange(InitializeDisplay());
            posActions.AddRange(EncodeString(line1Temp));
            posActions.AddRange(EncodeString(line2Temp));

            await SendToDisplay(posActions);
        }
    }

    /// <summary>
    /// Clearing TriedInitialize lets the next ShowDefaultView look up and initialize a device
    /// again; the returned task is the device's Dispose.
    /// </summary>
    public Task Deinitialize()
    {
        isInitialized = false;
        TriedInitialize = false;
        return PosDisplay.Dispose();
    }

    public void Dispose()
    {
        // Stops rendering items pushed into Display; the device itself is released only by
        // Deinitialize.
        DisplaySubscription?.Dispose();
        GC.SuppressFinalize(this);
    }
}
