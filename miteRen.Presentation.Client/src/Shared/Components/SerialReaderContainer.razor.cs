/*
 * Finds the barcode reader's serial port through a MediatR hardware query, opens that port, and
 * passes each complete scan to the parent through OnScanned. It can also show the last raw scan in
 * a read-only text area. OnInitializedAsync fills Port, and Blazor runs it before OnParametersSet,
 * which opens the port and attaches the data handler whenever Port is non-empty. Dispose closes
 * the reader under the same non-empty condition.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Enums;

namespace miteRen.Presentation.Client.Shared.Components;
public class SerialReaderContainer : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (View)
        {
            // Without a port there is nothing to read, so a localized no-data message replaces the
            // text area.
            if (string.IsNullOrEmpty(Port))
            {
                __builder.OpenElement(0, "h6");
                __builder.AddContent(1, Loc.GetPosHardwareSerialPortContainerNoData());
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(2, "label");
                __builder.AddAttribute(3, "for", "sendInvitation");
                __builder.AddAttribute(4, "class", "k-label k-form-label");
                __builder.AddContent(5, Loc.GetPosHardwareSerialPortContainerData());
                __builder.CloseElement();

                __builder.AddMarkupContent(6, "\r\n        ");
                __builder.OpenComponent<global::Telerik.Blazor.Components.TelerikTextArea>(7);
                __builder.AddComponentParameter(8, "Class", "readerArea");
                __builder.AddComponentParameter(9, "Id", "readData");
                __builder.AddComponentParameter(10, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Display));
                // Enabled is false, which makes the area a read-only view of the last scan.
                __builder.AddComponentParameter(11, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder.CloseComponent();
            }
        }
        else
        {
            __builder.AddMarkupContent(12, "<div></div>");
        }

        __builder.AddMarkupContent(13, "<style>\r\n    .readerArea {\r\n        height: 100%;\r\n        width: 100%;\r\n    }\r\n</style>");
    }

    [Parameter]
    public string Port { get; set; } = string.Empty;

    [Parameter]
    public EventCallback<string> OnScanned { get; set; }

    /// <summary>
    /// View defaults to true here, so scans are shown unless the parent turns display off.
    /// </summary>
    [Parameter]
    public bool View { get; set; } = true;

    public string Data { get; set; } = string.Empty;

    public string Display { get; set; } = string.Empty;

    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    [Inject]
    private IMediator mediator { get; set; } = default!;

    [Inject]
    private ISerialPortReader serialReader { get; set; } = default!;

    public void Dispose()
    {
        // Uses the same non-empty check as OnParametersSet, so Close is only called when Open may
        // have been.
        if (!string.IsNullOrEmpty(Port)) serialReader.Close();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        GetHardwareListQuery request = new();
        var posHardwareList = await mediator.Send(request);
        // Port keeps its parameter value when the query fails, returns null or an empty list, or
        // lists no BarcodeReader. When several readers are listed, the first one wins.
        if (posHardwareList.Succeeded && posHardwareList.Data != null)
        {
            if (posHardwareList.Data.Any())
            {
                var posHardware = posHardwareList.Data.Where(w => w.DeviceType == PosDeviceType.BarcodeReader).FirstOrDefault();
                if (posHardware != null)
                {
                    Port = posHardware.SerialPort;
                }
            }
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        if (!string.IsNullOrEmpty(Port))
        {
            serialReader.Open(Port ?? "");
            // The handler is assigned rather than added, which replaces any handler earlier set
            // through this property.
            serialReader.OnDataReceived = async (d) =>
            {
                // Only received strings that contain a CR or LF are treated as scans. Anything
                // without a line terminator is dropped without further action.
                if (d.Contains('\n') || d.Contains('\r'))
                {
                    // InvokeAsync moves the parent callback and StateHasChanged onto the
                    // component's dispatcher, which the reader's data callback may not be running
                    // on.
                    await InvokeAsync(() =>
                    {
                        // Trim removes only leading and trailing CR and LF characters. For
                        // example, "ABC123\r\n" reaches OnScanned as "ABC123".
                        OnScanned.InvokeAsync(d.Trim(['\n', '\r']));
                        StateHasChanged();
                    });
                    if (View)
                    {
                        // Display keeps the untrimmed string, line terminators included.
                        Display = d;
                    }
                }
            };
        }
    }
}
