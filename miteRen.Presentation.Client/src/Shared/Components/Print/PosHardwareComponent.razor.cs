/*
 * Shows the configured POS hardware (printers, barcode readers, displays and payment terminals) in
 * a grid that is kept grouped by device type, and lets the user add, edit, test, delete and
 * reconnect devices and pick the default printer. On initialization the component reads the
 * default printer, checks the terminal connection and Bluetooth permission, and loads the hardware
 * list through MediatR into GridData, which backs the grid. The dialogs edit a PosHardwareDto.
 * SaveAddHardwareItem then copies its InterfaceValue into the matching device fields, sends an add
 * or update command and reloads the list. Shared state is GridData, PrinterDefault,
 * HasPosTerminalConnected, and the grid and terminal container references captured during
 * rendering.
 */
using System.Net;
using System.Text.Json;

using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;

using MediatR;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.PosHardware.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Pages;
using miteRen.Presentation.Client.Services;

using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Print;

public class PosHardwareComponent : ComponentBase
{
	/// <summary>
	/// CSS emitted after the main div. A cell that holds an element marked invalid-device gets a
	/// red background through the :has selector, and the buttons inside that element are colored to
	/// match. The grid height leaves 35px of the container free.
	/// </summary>
	private const string StyleMarkup =
		"<style>\n" +
		"    .gridClass {\n" +
		"        height: calc(100% - 35px);\n" +
		"        margin: auto;\n" +
		"    }\n\n" +
		"    .testBttn {\n" +
		"        margin-right: 10px !important;\n" +
		"    }\n\n" +
		"    .bold {\n" +
		"        font-weight: 600;\n" +
		"    }\n\n" +
		"    td:has(.invalid-device) {\n" +
		"        background-color: #fa8787;\n" +
		"        color: white;\n" +
		"    }\n\n" +
		"    .invalid-device button {\n" +
		"        background-color: #fa8787 !important;\n" +
		"    }\n\n" +
		"    .pos-hardware-button-spacer {\n" +
		"        width: 10px;\n" +
		"    }\n" +
		"</style>";

	/// <summary>
	/// Its CommonParameters supply the payment-provider flags for the hardware query. While it or
	/// they are null, LoadData does nothing and the grid keeps its current data.
	/// </summary>
	[Inject]
	private ICommonParametersLoader ParameterLoader { get; set; }

	/// <summary>
	/// Supplies the SimulatePOS flag, the initial connection check, SetPOSTerminal after an add,
	/// and Reconnect for terminals that are not of the System type.
	/// </summary>
	[Inject]
	private IPosTerminalService PosTerminalService { get; set; }

	[Inject]
	private IPosDisplayService DisplayService { get; set; }

	[Inject]
	private IPosPrintService PrintService { get; set; }

	[Inject]
	private ISDialogService DialogService { get; set; }

	[Inject]
	private CommonLocalizer CommonLoc { get; set; }

	[Inject]
	private ClientLocalizer Loc { get; set; }

	[Inject]
	private NavigationManager navigation { get; set; }

	[Inject]
	private IBluetoothPermissionsService Permissions { get; set; }

	[Inject]
	private IMediator Mediator { get; set; }

	[Inject]
	private IPlatformInfo Platform { get; set; }

	/// <summary>
	/// Raised after a printer has been added or updated successfully, once the list has been
	/// reloaded.
	/// </summary>
	[Parameter]
    public EventCallback OnPrinterSet { get; set; }

    /// <summary>
    /// Filled by RefreshDropDownData. It stays as it was, an empty list at first, when the query
    /// returns no data.
    /// </summary>
    private List<PosHardwarePrinterTypeDto> PrinterTypes = [];

	/// <summary>
	/// Captured when the grid renders, so it is null before the first render. LoadData therefore
	/// calls Rebind through a null check.
	/// </summary>
	private TelerikGrid<PosHardwareDto> grid;

	/// <summary>
	/// The delete and test handlers do nothing while this cascading value is null, even though
	/// their dialogs go through DialogService.
	/// </summary>
	[CascadingParameter]
	public DialogFactory? Dialogs { get; set; }

	/// <summary>
	/// Reference to the TerminalPaymentContainer rendered under the grid. The terminal test and the
	/// System-type reconnect go through it.
	/// </summary>
	private TerminalPaymentContainer paymentLoader;

	/// <summary>
	/// Set once, at the end of OnInitializedAsync, from the connection check. It decides which
	/// connection note the terminal rows show in the name cell.
	/// </summary>
	private bool HasPosTerminalConnected { get; set; } = false;

	/// <summary>
	/// Replaced as a whole by LoadData rather than edited. The printer count taken from it decides
	/// whether a printer can be deleted and whether a new printer becomes the default.
	/// </summary>
	List<PosHardwareDto> GridData = [];

	private string paymentMessage { get; set; } = "";

	/// <summary>
	/// Id of the default printer, read at initialization. It stays null if reading the settings
	/// fails, and then no row shows the default note.
	/// </summary>
	private string PrinterDefault { get; set; }

	/// <summary>
	/// Builds the tree by hand with fixed sequence numbers so that Blazor's diff matches frames
	/// across renders. The style block is added after the outer div closes, as a sibling of it.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "style", "height:100%;width:100%;padding:15px");
		builder.AddMarkupContent(2, "<div style=\"margin-bottom:10px;\"></div>");

		// The two state handlers keep the rows grouped by DeviceType, and a row click offers to
		// make that row's printer the default.
		builder.OpenComponent<TelerikGrid<PosHardwareDto>>(3);
		builder.AddComponentParameter(4, "Data", GridData);
		builder.AddComponentParameter(5, "Class", "gridClass");
		builder.AddComponentParameter(6, "Pageable", false);
		builder.AddComponentParameter(7, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<PosHardwareDto>>(this, OnStateInitHandler));
		builder.AddComponentParameter(8, "OnStateChanged", EventCallback.Factory.Create<GridStateEventArgs<PosHardwareDto>>(this, OnStateChangedHandler));
		builder.AddComponentParameter(9, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnSetDefaultDevice));
		builder.AddComponentParameter(10, "GridToolBarTemplate", (RenderFragment)RenderToolBar);
		builder.AddComponentParameter(11, "GridColumns", (RenderFragment)RenderColumns);
		builder.AddComponentReferenceCapture(12, value => grid = (TelerikGrid<PosHardwareDto>)value);
		builder.CloseComponent();

		// Rendered with no parameters. It exists only so that its reference can be captured for
		// terminal tests and reconnects.
		builder.OpenComponent<TerminalPaymentContainer>(13);
		builder.AddComponentReferenceCapture(14, value => paymentLoader = (TerminalPaymentContainer)value);
		builder.CloseComponent();

		builder.CloseElement();

		builder.AddMarkupContent(15, StyleMarkup);
	}

	private void RenderToolBar(RenderTreeBuilder builder)
	{
		builder.OpenComponent<SWhiteButton>(0);
		builder.AddComponentParameter(1, "Icon", FontIcon.Plus);
		builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAddPrinterDialog));
		builder.AddComponentParameter(3, "Class", "first-grid-button");
		builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, Loc.GetPosHardwareAddPrinter())));
		builder.CloseComponent();

		builder.OpenComponent<SWhiteButton>(5);
		builder.AddComponentParameter(6, "Icon", FontIcon.Plus);
		builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAddHardwareDialog));
		builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, Loc.GetPosHardwareAdd())));
		builder.CloseComponent();
	}

	/// <summary>
	/// Each column's sequence numbers start at a multiple of ten, so leaving out the type column on
	/// mobile does not shift the frames of the later columns. The DeviceType grouping is set by the
	/// state handlers even when that column is absent.
	/// </summary>
	private void RenderColumns(RenderTreeBuilder builder)
	{
		builder.OpenComponent<GridColumn>(0);
		builder.AddComponentParameter(1, "Field", nameof(PosHardwareDto.DeviceName));
		builder.AddComponentParameter(2, "Title", Loc.GetPosHardwareName());
		builder.AddComponentParameter(3, "MinResizableWidth", 150m);
		builder.AddComponentParameter(4, "Groupable", false);
		// Grid templates receive the row as object, so each template casts it back to
		// PosHardwareDto before rendering the cell.
		builder.AddComponentParameter(5, "Template", (RenderFragment<object>)(context => cell => RenderNameTemplate(cell, (PosHardwareDto)context)));
		builder.CloseComponent();

		if (!MobileHelper.IsMobile)
		{
			builder.OpenComponent<GridColumn>(10);
			builder.AddComponentParameter(11, "Field", nameof(PosHardwareDto.DeviceType));
			builder.AddComponentParameter(12, "Title", Loc.GetPosHardwareType());
			builder.AddComponentParameter(13, "MaxResizableWidth", 250m);
			builder.AddComponentParameter(14, "GroupHeaderTemplate", (RenderFragment<GridGroupHeaderTemplateContext>)(context => header => RenderTypeGroupHeader(header, context)));
			builder.AddComponentParameter(15, "Template", (RenderFragment<object>)(context => cell => RenderTypeTemplate(cell, (PosHardwareDto)context)));
			builder.CloseComponent();
		}

		builder.OpenComponent<GridColumn>(20);
		builder.AddComponentParameter(21, "Field", nameof(PosHardwareDto.DeviceInterface));
		builder.AddComponentParameter(22, "Title", Loc.GetPosHardwareInterface());
		builder.AddComponentParameter(23, "Groupable", false);
		builder.AddComponentParameter(24, "Template", (RenderFragment<object>)(context => cell => RenderInterfaceTemplate(cell, (PosHardwareDto)context)));
		builder.CloseComponent();

		// No template here: the driver column shows the raw TypeId string.
		builder.OpenComponent<GridColumn>(30);
		builder.AddComponentParameter(31, "Field", nameof(PosHardwareDto.TypeId));
		builder.AddComponentParameter(32, "Title", Loc.GetPosHardwareDriver());
		builder.AddComponentParameter(33, "Groupable", false);
		builder.CloseComponent();

		builder.OpenComponent<GridCommandColumn>(40);
		builder.AddComponentParameter(41, "ChildContent", (RenderFragment<object>)(context => cell => RenderCommandButtons(cell, (PosHardwareDto)context)));
		builder.CloseComponent();
	}

	/// <summary>
	/// Renders the device name followed by optional bold notes. For example, a printer whose Id
	/// equals PrinterDefault renders as "name (default text)", and a terminal while SimulatePOS is
	/// on renders as "name (connected text - DEBUG)".
	/// </summary>
	private void RenderNameTemplate(RenderTreeBuilder builder, PosHardwareDto device)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", !device.IsValid ? "invalid-device" : string.Empty);
		builder.OpenElement(2, "span");
		builder.AddContent(3, device.DeviceName);

		if (PrinterDefault == device.Id)
		{
			AddBoldNote(builder, 10, Loc.GetPosHardwareDefault(), ")");
		}

		if (device.DeviceType == PosDeviceType.POSTerminal)
		{
			if (PosTerminalService.SimulatePOS)
			{
				AddBoldNote(builder, 20, Loc.GetPosHardwarePosTerminalConnected(), " - DEBUG)");
			}
			else
			{
				// An InvalidOperationException raised inside this block makes the cell show the
				// unknown-state note instead of the connected or not-connected note.
				try
				{
					if (HasPosTerminalConnected)
					{
						AddBoldNote(builder, 30, Loc.GetPosHardwarePosTerminalConnected(), ")");
					}
					else
					{
						AddBoldNote(builder, 40, Loc.GetPosHardwarePosTerminalNotConnected(), ")");
					}
				}
				catch (InvalidOperationException)
				{
					AddBoldNote(builder, 50, Loc.GetPosHardwarePosTerminalUnknown(), ")");
				}
			}
		}

		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Uses the five sequence numbers from sequence to sequence+4, so callers space their calls by
	/// ten. The output is " (" followed by the text and then the suffix, inside a bold span.
	/// </summary>
	private static void AddBoldNote(RenderTreeBuilder builder, int sequence, string text, string suffix)
	{
		builder.OpenElement(sequence, "span");
		builder.AddAttribute(sequence + 1, "class", "bold");
		builder.AddContent(sequence + 2, " (");
		builder.AddContent(sequence + 3, text);
		builder.AddContent(sequence + 4, suffix);
		builder.CloseElement();
	}

	/// <summary>
	/// Uses two sequence numbers, sequence and sequence+1. The content is an object, so an enum
	/// value renders as its name.
	/// </summary>
	private static void AddSpan(RenderTreeBuilder builder, int sequence, object? content)
	{
		builder.OpenElement(sequence, "span");
		builder.AddContent(sequence + 1, content);
		builder.CloseElement();
	}

	/// <summary>
	/// The group value is cast to PosDeviceType. Any value outside the four handled types renders
	/// an empty header.
	/// </summary>
	private void RenderTypeGroupHeader(RenderTreeBuilder builder, GridGroupHeaderTemplateContext context)
	{
		switch ((PosDeviceType)context.Value)
		{
		case PosDeviceType.Printer:
			AddSpan(builder, 0, Loc.GetPosHardwarePrinters());
			break;
		case PosDeviceType.BarcodeReader:
			AddSpan(builder, 10, Loc.GetPosHardwareBarcodeReaders());
			break;
		case PosDeviceType.POSDisplay:
			AddSpan(builder, 20, Loc.GetPosHardwarePOSDisplays());
			break;
		case PosDeviceType.POSTerminal:
			AddSpan(builder, 30, Loc.GetPosHardwarePOSTerminals());
			break;
		default:
			break;
		}
	}

	private void RenderTypeTemplate(RenderTreeBuilder builder, PosHardwareDto device)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", !device.IsValid ? "invalid-device" : string.Empty);

		switch (device.DeviceType)
		{
		case PosDeviceType.Printer:
			AddSpan(builder, 10, Loc.GetPosHardwarePrinter());
			break;
		case PosDeviceType.BarcodeReader:
			AddSpan(builder, 20, Loc.GetPosHardwareBarcodeReader());
			break;
		case PosDeviceType.POSDisplay:
			AddSpan(builder, 30, Loc.GetPosHardwarePOSDisplay());
			break;
		case PosDeviceType.POSTerminal:
			AddSpan(builder, 40, Loc.GetPosHardwarePOSTerminal());
			break;
		default:
			break;
		}

		builder.CloseElement();
	}

	private void RenderInterfaceTemplate(RenderTreeBuilder builder, PosHardwareDto device)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", !device.IsValid ? "invalid-device" : string.Empty);

		switch (device.DeviceInterface)
		{
		case PosDeviceInterface.Serial:
			builder.OpenElement(10, "span");
			builder.AddContent(11, Loc.GetPosHardwareSerial());
			builder.AddContent(12, " (");
			builder.AddContent(13, device.SerialPort);
			builder.AddContent(14, ")");
			builder.CloseElement();
			break;
		case PosDeviceInterface.RawPrinter:
			builder.OpenElement(20, "span");
			builder.AddContent(21, Loc.GetPosHardwareWindows());
			builder.AddContent(22, " ");
			builder.AddContent(23, Loc.GetPosHardwarePrinter());
			builder.AddContent(24, " (");
			builder.AddContent(25, device.PrinterName);
			builder.AddContent(26, ")");
			builder.CloseElement();
			break;
		case PosDeviceInterface.Network:
			builder.OpenElement(30, "span");
			builder.AddContent(31, Loc.GetPosHardwareNetwork());
			builder.AddContent(32, " (IP: ");
			builder.AddContent(33, device.IPAddress);
			builder.AddContent(34, ")");
			builder.CloseElement();
			break;
		case PosDeviceInterface.Bluetooth:
			AddSpan(builder, 40, PosDeviceInterface.Bluetooth);
			break;
		default:
			break;
		}

		builder.CloseElement();
	}

	/// <summary>
	/// Picks the buttons for each row. Edit appears unless the device is read-only. Test appears
	/// unless the TypeId is the Simulator name. Reconnect appears only for terminals. Delete
	/// appears for editable devices, except that a printer gets it only while more than one printer
	/// exists, so the last printer cannot be deleted from the grid.
	/// </summary>
	private void RenderCommandButtons(RenderTreeBuilder builder, PosHardwareDto device)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", !device.IsValid ? "invalid-device" : string.Empty);

		if (!device.IsReadOnly)
		{
			AddCommandButton(builder, 10, "TestCommand", Loc.GetPosHardwareEditDeviceCommand(), ShowUpdateHardwareDialog, "hover.svg");
		}

		if (!device.TypeId.Equals(POSTerminal.Simulator.ToString()))
		{
			AddCommandButton(builder, 20, "TestCommand", Loc.GetPosHardwareTestDeviceCommand(), TestDeviceCommandHandler, "print-test.svg");
		}

		if (device.DeviceType == PosDeviceType.POSTerminal)
		{
			AddCommandButton(builder, 30, "Refresh conenction", Loc.GetPosHardwareReconnect(), RetryConnCommandHandler, "refresh.svg");
		}

		if (!device.IsReadOnly)
		{
			if (device.DeviceType != PosDeviceType.Printer
				|| GridData.Count(f => f.DeviceType == PosDeviceType.Printer) > 1)
			{
				AddCommandButton(builder, 40, "Refresh conenction", Loc.GetPosHardwareDeleteDeviceCommand(), DeleteCommandHandler, "delete-red.svg");
			}
		}

		builder.CloseElement();
	}

	/// <summary>
	/// Uses the seven sequence numbers from sequence to sequence+6, which fits within the spacing
	/// of ten used by RenderCommandButtons. The command string is only a label, because the action
	/// runs through the OnClick callback.
	/// </summary>
	private void AddCommandButton(RenderTreeBuilder builder, int sequence, string command, string title, Func<GridCommandEventArgs, Task> onClick, string icon)
	{
		builder.OpenComponent<GridCommandButton>(sequence);
		builder.AddComponentParameter(sequence + 1, "Command", command);
		builder.AddComponentParameter(sequence + 2, "Class", "testBttn");
		builder.AddComponentParameter(sequence + 3, "Title", title);
		builder.AddComponentParameter(sequence + 4, "ShowInEdit", false);
		builder.AddComponentParameter(sequence + 5, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, onClick));
		builder.AddComponentParameter(sequence + 6, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, $"<img src=\"_content/miteRen.Common.UI/ico/{icon}\">")));
		builder.CloseComponent();
	}

	/// <summary>
	/// Supplies the grid's starting state, grouped by DeviceType, after a short delay.
	/// </summary>
	private async Task OnStateInitHandler(GridStateEventArgs<PosHardwareDto> args)
	{
		await Task.Delay(5);

		var state = new GridState<PosHardwareDto>();
		state.GroupDescriptors = new List<GroupDescriptor>
		{
			new()
			{
				Member = nameof(PosHardwareDto.DeviceType),
				MemberType = typeof(PosDeviceType)
			}
		};
		args.GridState = state;
	}

	/// <summary>
	/// Public so that a parent can reload the printer types. Null data leaves the previous list in
	/// place.
	/// </summary>
	public async Task RefreshDropDownData()
	{
		GetHardwarePrinterTypeListQuery printerTypesQuery = new();
		var result = await Mediator.Send(printerTypesQuery);
		if (result.Data != null)
		{
			PrinterTypes = result.Data.ToList();
		}
	}

	/// <summary>
	/// When the grouping changes and the DeviceType group is missing, this puts it back. For
	/// example, if the user removes the DeviceType group, the descriptors go from [] to
	/// [DeviceType].
	/// </summary>
	private async void OnStateChangedHandler(GridStateEventArgs<PosHardwareDto> args)
	{
		await Task.Delay(5);

		if (args.PropertyName == nameof(GridState<PosHardwareDto>.GroupDescriptors))
		{
			bool hasTypeGroup = false;

			foreach(GroupDescriptor item in args.GridState.GroupDescriptors)
			{
				if (item.Member == nameof(PosHardwareDto.DeviceType))
				{
					hasTypeGroup = true;
				}
			}

			if(hasTypeGroup == false)
			{
                var groupDescriptors = new List<GroupDescriptor>
                {
                    new()
                    {
                        Member = nameof(PosHardwareDto.DeviceType),
                        MemberType = typeof(PosDeviceType)
                    }
                };
                // The existing descriptors are appended after DeviceType, so DeviceType stays the
                // outermost group.
                groupDescriptors.AddRange(args.GridState.GroupDescriptors);
                args.GridState.GroupDescriptors = groupDescriptors;

                // If applying the state raises another change, DeviceType is already present, so
                // the handler stops there without re-applying.
                await grid.SetStateAsync(args.GridState);
            }
		}
	}

	/// <summary>
	/// Acts only on printer rows that are not already the default. After a yes answer, it saves
	/// settings that carry only SelectedPrinter.
	/// </summary>
	protected async Task OnSetDefaultDevice(GridRowClickEventArgs args)
	{
		PosHardwareDto? device = args.Item as PosHardwareDto;
		string oldPrinter = PrinterDefault;

		if(device == null || device.Id == oldPrinter)
		{
			return;
		}

		if(device.DeviceType == PosDeviceType.Printer)
		{
            var answer = await DialogService.ShowYesNoMessageBox(Loc.GetPosHardwareDefaultDeviceSet(), $"{Loc.GetPosHardwareDefaultPrinterSet()} {device.DeviceName} {Loc.GetPosHardwareAsDefaultPrinter()}?");

			if (answer != null && answer == true)
			{
				var settings = new PrintSettingsDto();
				settings.SelectedPrinter = device.Id;
				await PrintService.SetDefaultSettings(settings);
            }
		}
    }

    /// <summary>
    /// Loads the current report choices, opens the print dialog with printer selection and
    /// save-to-context hidden, and saves the returned settings only on Confirm.
    /// </summary>
    protected async Task ShowDefaultReportDialog()
    {
        if (DialogService == null)
        {
			return;
        }

        string selectedReport = (await PrintService.GetDefaultSettings("")).SelectedReport;
        string selectedA4Report = (await PrintService.GetDefaultSettings("")).SelectedA4Report;

        var choice = await DialogService.Show<PrintDialogContent>(Loc.GetPosHardwareShowDefaultReport(), p =>
        {
            p.Add("SelectedReport", selectedReport);
            p.Add("SelectedReportA4", selectedA4Report);
            p.Add("showPrinterSelect", false);
            p.Add("showSaveToContext", false);
        }, d =>
        {
            d.AddConfirmCancelButton();
        }).Result;

        if (choice != null
            && choice.Data is PrintSettingsDto settings
            && choice.Cancelled is false
            && choice.BtnId?.ButtonId == SDialogButtonId.Confirm)
        {
            await PrintService.SetDefaultSettings(settings);
        }
    }

    /// <summary>
    /// The terminal connection check is started without awaiting it, so it runs while the
    /// permission prompt and the data loads proceed. It is awaited last, and until then
    /// HasPosTerminalConnected stays false.
    /// </summary>
    protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();

        // A failure while reading the print settings is swallowed, which leaves PrinterDefault
        // null.
        try
        {
            PrinterDefault = (await PrintService.GetDefaultSettings("")).SelectedPrinter;
        }
        catch
        {
            //ignored
        }

        var posTerminalConnection = PosTerminalService.PosTerminalConnected();

        // A denied Bluetooth permission shows a message but does not stop the loading.
        var bluetoothPermission = await Permissions.CheckAndRequestBluetoothPermission();
		if (!bluetoothPermission && DialogService is not null)
		{
			await DialogService.ShowMessageBox(Loc.GetPosHardwareBluetoothPermission(), Loc.GetPosHardwareBluetoothPrompt());
		}

		await RefreshDropDownData();
		await LoadData();

		var conn = await posTerminalConnection;
		HasPosTerminalConnected = conn;
	}

	/// <summary>
	/// Sends the provider flags with the hardware query. A failed result, null data or an empty
	/// list all produce an empty GridData, and the grid is rebound afterwards.
	/// </summary>
	private async Task LoadData()
	{
		if (ParameterLoader != null && ParameterLoader.CommonParameters != null)
		{
			GetHardwareListQuery query = new()
			{
				PosTerminalEnabled = ParameterLoader.CommonParameters.PosTerminalEnabled,
				BankartEnabled = ParameterLoader.CommonParameters.BankartEnabled,
				SIXPaymentsEnabled = ParameterLoader.CommonParameters.SIXPaymentsEnabled,
				LannezoEnabled = ParameterLoader.CommonParameters.LannezoEnabled,
				MonriEnabled = ParameterLoader.CommonParameters.MonriEnabled
			};

			var hardwareList = await Mediator.Send(query);

			if (hardwareList.Succeeded && hardwareList.Data != null && hardwareList.Data.Any() == true)
			{
				GridData = hardwareList.Data.ToList();
			}
			else
			{
				GridData = new List<PosHardwareDto>();
			}

			grid?.Rebind();
		}
	}

	private async Task DeleteCommandHandler(GridCommandEventArgs args)
	{
		var posDevice = args.Item as PosHardwareDto;
		// Read-only devices return here. A null item falls through and is stopped by the null
		// check below.
		if(posDevice?.IsReadOnly ?? false) 
		{
			return;
		}

        if (Dialogs != null && posDevice != null)
		{
            var result = await DialogService.ShowConfirmCancelMessageBox(Loc.GetPosHardwareDeleteDevicePrompt(), $"{Loc.GetPosHardwareDeleteDevicePrompt()} {posDevice.DeviceName}?");

			if (result == true)
			{
				DeletePosHardwareCommand command = new()
				{
					ItemToDelete = posDevice
				};

				// The list is reloaded whatever the delete command returns.
				await Mediator.Send(command);
				
				await this.LoadData();
			}
		}
	}

	/// <summary>
	/// After confirmation, the test depends on the device type. A printer is tested through a
	/// MediatR command, a reader or display through a dialog, and a terminal through the payment
	/// container. Other types do nothing.
	/// </summary>
	private async Task TestDeviceCommandHandler(GridCommandEventArgs args)
	{
		var posDevice = args.Item as PosHardwareDto;
		if (Dialogs != null && posDevice != null)
		{
            var result = await DialogService.ShowConfirmCancelMessageBox(Loc.GetPosHardwareTestDevicePrompt(), $"{Loc.GetPosHardwareTestDevicePrompt()} {posDevice.DeviceName}?");

            if (result == true)
			{
				if (posDevice.DeviceType == PosDeviceType.Printer)
				{
					TestPrinterHardwareCommand command = new TestPrinterHardwareCommand
					{
						Printer = posDevice
					};

					await Mediator.Send(command);

				}
				else if (posDevice.DeviceType == PosDeviceType.BarcodeReader)
				{
					if (DialogService != null)
					{
						// The reader test dialog receives the device's serial port and has only a
						// cancel button, and its result is not used.
						var res = await DialogService.Show<SerialReaderContainer>(Loc.GetPosHardwareScannerTest(), p =>
						{
							p.Add("Port", posDevice.SerialPort);
						}, d =>
						{
							d.AddCancelButton();
						}).Result;
					}
				}
				else if (posDevice.DeviceType == PosDeviceType.POSDisplay)
				{
					if(DialogService != null)
					{
						var res = await DialogService.Show<SerialDisplayContainer>(Loc.GetPosHardwareScannerTest(), p =>
						{
							p.Add("View", true);
						}, d =>
						{
							d.AddCancelButton();
						}).Result;
					}
				}
				else if (posDevice.DeviceType == PosDeviceType.POSTerminal)
				{
					// The terminal test needs the captured container reference, which exists only
					// after the first render.
					if (DialogService != null && paymentLoader != null)
					{
						await paymentLoader.ExecuteTest();
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads the stored settings for the device and shows them for editing. They are saved only
	/// when the dialog returns non-null data through the Confirm button.
	/// </summary>
	private async Task DeviceSettingsCommandHandler(GridCommandEventArgs args)
	{
		var posDevice = args.Item as PosHardwareDto;
		if (posDevice != null && DialogService != null)
		{
			var result = await Mediator.Send(new GetHardwareSettingsQuery() { DeviceId = posDevice.Id });

			if (result.Data != null)
			{
				var dialogResult = await DialogService.Show<PosHardwareSettingsDialogContent>(Loc.GetPosHardwareDeviceSettings()
					, p => { p.Add("Model", result.Data ?? new PosHardwareSettingsDto()); }
					, d => { d.AddConfirmCancelButton(); }).Result;

				if (dialogResult != null && !dialogResult.Cancelled && (PosHardwareSettingsDto?)dialogResult.Data is not null and var dialogData
					&& dialogResult.BtnId?.ButtonId == SDialogButtonId.Confirm)
				{
					await SaveHardwareSettings(dialogData);
				}
			}
		}
	}

	/// <summary>
	/// Reloads the list only when the update command's data is true.
	/// </summary>
	public async Task SaveHardwareSettings(PosHardwareSettingsDto settings)
	{
		UpdateHardwareSettingsCommand command = new()
		{
			DeviceId = settings.DeviceId,
			SettingsToUpdate = settings
		};

		var res = await Mediator.Send(command);

		if (res.Data == true)
		{
			await LoadData();
		}
	}

	/// <summary>
	/// The new DTO gets a fresh UUID and is passed to the dialog as Model. After the dialog closes,
	/// the code reads the same object, so the values it saves are whatever the dialog set on it.
	/// Nothing is saved when the dialog is cancelled or returns null.
	/// </summary>
	public async Task ShowAddHardwareDialog(MouseEventArgs args)
	{
		if (DialogService == null)
		{
			return;
		}

		var itemToAdd = new PosHardwareDto() { Id = GuidHelper.GetUUID() };
		var dialogResult = await DialogService.Show<PosHardwareDialogContent>(Loc.GetPosHardwareAddDevice()
			, p => { p.Add("Model", itemToAdd); p.Add("ExistingHardware", GridData); }
			, d =>
			{
				d.AddConfirmCancelButton();
			}).Result;

		if (dialogResult == null || dialogResult.Cancelled)
		{
			return;
		}

		if (dialogResult.BtnId?.ButtonId == SDialogButtonId.Confirm)
		{
			// Printers, displays and terminals need a settings JSON; if the dialog left it empty,
			// a printer gets default printer settings (as the printer dialog stores them), and
			// default display settings are serialized for both other types.
			if(string.IsNullOrEmpty(itemToAdd.Settings))
			{
				if(itemToAdd.DeviceType == PosDeviceType.Printer)
				{
					itemToAdd.Settings = JsonSerializer.Serialize(new PosHardwarePrinterSettings());
				}

				if(itemToAdd.DeviceType == PosDeviceType.POSDisplay)
				{
					itemToAdd.Settings = JsonSerializer.Serialize(new PosHardwareDisplaySettings());
				}

                if (itemToAdd.DeviceType == PosDeviceType.POSTerminal)
                {
                    itemToAdd.Settings = JsonSerializer.Serialize(new PosHardwareDisplaySettings());
                }
            }

            // Saving and setting up the terminal run on the UI thread behind a loader, and the
            // loader is closed in every case.
            var loaderDialog = DialogService.ShowLoader();
			await InvokeAsync(async () =>
			{
				try
				{
					await SaveAddHardwareItem(itemToAdd, true);
					// The terminal service is set up again after every add made through this
					// dialog, whatever the device type.
					await PosTerminalService.SetPOSTerminal();
				}
				finally
				{
					await InvokeAsync(() =>
					{
						loaderDialog.Close();
					});
				}
			});
		}
	}

	/// <summary>
	/// The dialog reference is declared before Show is called so that the More button's callback
	/// can reach the dialog content. On mobile, More stays open and unsubmitted, calls
	/// OnMoreClicked, and then removes itself from the footer, so it works only once.
	/// </summary>
	public async Task ShowAddPrinterDialog(MouseEventArgs args)
	{
		if (DialogService == null)
		{
			return;
		}

		PosHardwareDto itemToAdd = new(Device.Common.Enums.PosDeviceType.Printer) { Id = GuidHelper.GetUUID() };

		ISDialogReference? dialog = null;
		dialog = DialogService.Show<PosPrinterDialogContent>(Loc.GetPosHardwareAddDevice()
		, p => { p.Add("Model", itemToAdd); p.Add("isInserting", true); }
		, d =>
		{
			d.AddConfirmButton();
			if (MobileHelper.IsMobile)
			{
				d.AddCustomFooterButton(btn =>
				{
					btn.Text = CommonLoc.GetCommonTextMore();
					btn.ButtonId = SDialogButtonId.Custom;
					btn.CustomAction = () => Task.CompletedTask;
					btn.PreventSubmit = true;
					btn.PreventClose = true;
					btn.Submit = false;
					btn.BeforeResultCustomAction = () =>
					{
						if (dialog is not null
							&& dialog.DialogContentInstance is PosPrinterDialogContent content)
						{
							content.OnMoreClicked();

							var btnMore = dialog.DialogInstance?.DialogButtons.FirstOrDefault(f => f.ButtonId == SDialogButtonId.Custom);
							if (btnMore is not null)
							{
								dialog.DialogInstance?.DialogButtons.Remove(btnMore);
							}
						}

						return Task.CompletedTask;
					};
				});
			}

			d.AddCancelButton();
		});

		var dialogResult = await dialog.Result;
		if (dialogResult == null || dialogResult.Cancelled)
		{
			return;
		}

		if (dialogResult.BtnId?.ButtonId == SDialogButtonId.Confirm)
		{
			// Saves as an insert. Unlike the general add dialog, this one does not set up the
			// terminal service again.
			await SaveAddHardwareItem(itemToAdd, true);
		}
	}

	/// <summary>
	/// Read-only devices are not edited. Printers use the printer dialog, with the same one-shot
	/// mobile More button, and every other type uses the general hardware dialog. Both save as an
	/// update on Confirm.
	/// </summary>
	public async Task ShowUpdateHardwareDialog(GridCommandEventArgs args)
	{
		if (DialogService == null)
		{
			return;
		}

		var itemToUpdate = args.Item as PosHardwareDto;
		if (itemToUpdate?.IsReadOnly is true)
		{
			return;
		}

		if (itemToUpdate?.DeviceType == PosDeviceType.Printer)
		{
			ISDialogReference? dialog = null;
			dialog = DialogService.Show<PosPrinterDialogContent>(Loc.GetPosHardwareEditDevice()
				, p => { p.Add("Model", itemToUpdate); }
				, d =>
				{
					d.AddConfirmButton();
					if (MobileHelper.IsMobile)
					{
						d.AddCustomFooterButton(btn =>
						{
							btn.Text = CommonLoc.GetCommonTextMore();
							btn.ButtonId = SDialogButtonId.Custom;
							btn.CustomAction = () => Task.CompletedTask;
							btn.PreventSubmit = true;
							btn.PreventClose = true;
							btn.Submit = false;
							btn.BeforeResultCustomAction = () =>
							{
								if (dialog is not null
									&& dialog.DialogContentInstance is PosPrinterDialogContent content)
								{
									content.OnMoreClicked();

									var btnMore = dialog.DialogInstance?.DialogButtons.FirstOrDefault(f => f.ButtonId == SDialogButtonId.Custom);
									if (btnMore is not null)
									{
										dialog.DialogInstance?.DialogButtons.Remove(btnMore);
									}
								}

								return Task.CompletedTask;
							};
						});
					}

					d.AddCancelButton();
				});

			var dialogResult = await dialog.Result;

			if (dialogResult == null || dialogResult.Cancelled)
			{
				return;
			}

			if (dialogResult.BtnId?.ButtonId == SDialogButtonId.Confirm)
			{
				await SaveAddHardwareItem(itemToUpdate);
			}
		}
		else
		{
			var dialogResult = await DialogService.Show<PosHardwareDialogContent>(Loc.GetPosHardwareEditDevice()
			, p => { p.Add("Model", itemToUpdate); }
			, d =>
			{
				d.AddConfirmCancelButton();
			}).Result;

			if (dialogResult == null || dialogResult.Cancelled)
			{
				return;
			}

			if (dialogResult.BtnId?.ButtonId == SDialogButtonId.Confirm)
			{
				await SaveAddHardwareItem(itemToUpdate);
			}
		}
	}

	public async Task SaveAddHardwareItem(PosHardwareDto device, bool insert = false)
	{
		bool result = false;
		// interface values to device values
		switch(device.DeviceInterface)
		{
		case PosDeviceInterface.Serial:
			device.SerialPort = device.InterfaceValue;
			break;
		case PosDeviceInterface.RawPrinter:
			device.PrinterName = device.InterfaceValue;
			break;
		case PosDeviceInterface.Network:
			if (device.InterfaceValue.Contains(':'))
			{
				device.IP = device.InterfaceValue.Split(':')[0];
				if (int.TryParse(device.InterfaceValue.Split(':')[1], out int port))
				{
					device.Port = port;
				}
			}
			else
			{
				device.IP = device.InterfaceValue;
			}
			break;
		case PosDeviceInterface.App:
			device.PrinterName = device.InterfaceValue;
			break;
		default:
			break;
		}

		// Delete printer type on other devices
		if (device.DeviceType != PosDeviceType.Printer
			&& device.DeviceType != PosDeviceType.POSTerminal)
		{
			device.TypeId = string.Empty;
		}
        if (device.DeviceType == PosDeviceType.POSTerminal)
        {
            // A simulator terminal has its port cleared to null.
            if (device.TypeId == POSTerminal.Simulator.ToString())
            {
                device.Port = null;
            }
        }

        if (insert)
		{
			AddPosHardwareCommand command = new()
			{
				HardwareToAdd = device
			};

			result = (await Mediator.Send(command)).Data;
		}
		else
		{
			UpdatePosHardwareCommand updateCommand = new()
			{
				HardwareToUpdate = device
			};

			result = (await Mediator.Send(updateCommand)).Data;
		}

		// Everything below runs only when the add or update command returned true.
		if (result)
		{
			await LoadData();

			if (insert)
			{
				//first printer ever created
				if(GridData.Count(w => w.DeviceType == PosDeviceType.Printer) == 1
					&& string.IsNullOrEmpty(PrinterDefault))
				{
                    if (device.DeviceType == PosDeviceType.Printer)
					{
						string report = "";
                        if (((List<PosReport>)(await PrintService.GetReportModels(null))).Count == 1)
                        {
                            var rList = await PrintService.GetReportModels(null);
							report = rList.First().Id;
                        }

                        var settings = new PrintSettingsDto();
						settings.SelectedPrinter = device.Id;
						settings.SelectedReport = report;
                        await PrintService.SetDefaultSettings(settings);
                    }
                }
			}

			//refresh display
			if(device.DeviceType == PosDeviceType.POSDisplay)
			{
				// After a display is saved, the display service is deinitialized.
				await DisplayService.Deinitialize();
            }

			//notify that a printer was set
            if (device.DeviceType == PosDeviceType.Printer)
            {
                await OnPrinterSet.InvokeAsync();
            }
        }
	}
	/// <summary>
	/// A terminal with the System TypeId refreshes its connection through the payment container and
	/// then rebinds the grid. Any other TypeId, including a null item, calls the terminal service's
	/// Reconnect. A null item cannot pass the first check, so the inner null check always holds.
	/// </summary>
	public async Task RetryConnCommandHandler(GridCommandEventArgs args)
	{
        var posDevice = args.Item as PosHardwareDto;
		if(posDevice?.TypeId == POSTerminal.System.ToString())
		{
            if (posDevice != null)
			{
				await paymentLoader.RefreshConnection();
				grid.Rebind();
			}
		}
		else
		{
            await PosTerminalService.Reconnect();
		}
    }
}
