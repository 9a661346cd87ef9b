/*
 * Edits one POS printer record in a Blazor component and hands it back to a hosting dialog through
 * IComponentDataProvider and IComponentDataValidator. On initialization it fills the dropdown
 * lists for interfaces, drivers, printer models and installed printers. It also reads the stored
 * default print settings to decide whether this printer is the default. The connection choice
 * lives in the single InterfaceValue string: RefreshDropDownData builds it from SerialPort,
 * IP/Port or PrinterName for an existing record, and ApplyInterfaceValue splits it back before
 * saving. GetComponentData writes the default printer, the interface fields and the
 * JSON-serialized Settings into Model and returns it.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Helpers;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Model.Toast;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Print
{
    public abstract class BasePosPrinterDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
    {
        #region Bindable

        [Inject] protected IPosPrintService PrintService { get; set; } = default!;
        [Inject] protected GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = default!;
        [Inject] protected IPlatformInfo Platform { get; set; } = default!;
        [Inject] protected MediatR.IMediator Mediator { get; set; } = default!;
        [Inject] protected IToastService ToastService { get; set; } = default!;

        /// <summary>
        /// The record being edited; GetComponentData writes into this same instance and returns it.
        /// </summary>
        [Parameter] public PosHardwareDto Model { get; set; } = new PosHardwareDto();
        [Parameter]
        public bool isInserting { get; set; }
        /// <summary>
        /// Printer options kept on Model.Settings as a JSON string; OnParametersSet reads them in
        /// and GetComponentData writes them back.
        /// </summary>
        public PosHardwarePrinterSettings Settings { get; protected set; } = new PosHardwarePrinterSettings();

        /// <summary>
        /// Paper types shown in the dialog, filled by LoadPrintTypes during initialization.
        /// </summary>
        public List<PrintType> PrintTypes { get; } = new List<PrintType>();

        protected bool EnableCommunicationType { get; set; }
        protected List<PosDeviceInterfaceDto> DeviceInterfaces { get; set; } = new List<PosDeviceInterfaceDto>();
        protected List<PosDeviceInterfaceValueDto> InterfaceValues { get; set; } = new List<PosDeviceInterfaceValueDto>();
        protected List<PosHardwarePrinterTypeDto> PrinterTypes { get; set; } = new List<PosHardwarePrinterTypeDto>();
        protected List<PosDeviceDriverDto> PrinterDrivers { get; set; } = new List<PosDeviceDriverDto>();

        /// <summary>
        /// When true at save time, GetComponentData stores this printer as the default.
        /// </summary>
        public bool isDefault { get; set; }
        protected bool ShowMore { get; private set; }
        protected string InterfaceValueText { get; set; } = string.Empty;

        /// <summary>
        /// Null until OnInitializedAsync has loaded it; GetComponentData compares against it to
        /// skip writing a default that is already this printer.
        /// </summary>
        private PrintSettingsDto? DefaultPrintSettings { get; set; }



        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Phone defaults for a new printer: Mopria driver, built-in interface and a
            // 32-character line width; an edited printer keeps its stored values. They are set
            // before RefreshDropDownData, which lists interfaces and printers for this interface.
            if (MobileHelper.IsMobile && isInserting)
            {
                Model.PrinterDriverId = PrinterDriver.WINDOWS;
                Model.DeviceInterface = PosDeviceInterface.internal_device;
                Settings.LineCharCount = 32;
            }

            LoadPrintTypes();

            await RefreshDropDownData();

            DefaultPrintSettings = await this.PrintService.GetDefaultSettings();

            // When no default printer is stored yet, the printer is marked as default whether it
            // is new or edited, so the first printer set up becomes the default unless unchecked.
            isDefault = DefaultPrintSettings.SelectedPrinter == Model.Id;
            if (DefaultPrintSettings.SelectedPrinter.IsNullOrEmpty())
            {
                isDefault = true;
            }

            // On phones a new printer gets the first printer model preselected, or an empty id when
            // the list is empty. This runs after RefreshDropDownData has loaded the list.
            if (MobileHelper.IsMobile && isInserting)
            {
                Model.TypeId = PrinterTypes?.FirstOrDefault()?.Id ?? string.Empty;
            }
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Runs on every parameter set, so for an existing record with stored JSON, Settings is
            // rebuilt from Model.Settings each time; a JSON null falls back to a fresh settings
            // object, and new records keep the defaults.
            if (isInserting == false
                && Model.Settings.HasValue())
            {
                Settings = System.Text.Json.JsonSerializer.Deserialize<PosHardwarePrinterSettings>(Model.Settings)
                    ?? new PosHardwarePrinterSettings();
            }
        }



        /// <summary>
        /// A value picked for the old interface does not fit the new one, so it is cleared before
        /// the value list is reloaded.
        /// </summary>
        protected Task InterfaceValueChanged()
        {
            this.Model.InterfaceValue = string.Empty;
            return this.RefreshInterfaceData();
        }

        protected void PrinterNameChanged()
        {
            // Names the device after the chosen connection value only when no name was entered,
            // e.g. picking printer "Kitchen" with an empty name gives DeviceName "Kitchen"; a
            // typed name is kept.
            if (Model.DeviceName.IsNullOrEmpty() && Model.InterfaceValue.IsNotNullOrEmpty())
            {
                Model.DeviceName = Model.InterfaceValue;
            }
        }

        public async Task RefreshDropDownData()
        {
            // The interface list depends on both the device type and the platform id of the
            // running client.
            DeviceInterfaces = PosDeviceInterfaceRepository.GetItems(Model.DeviceType, this.Platform.Id);

            PrinterDrivers = PosDeviceDriverRepository.GetItems();

            var response = await this.Mediator.Send(new GetHardwarePrinterTypeListQuery());

            // If the query returns no data, PrinterTypes keeps its previous contents, which is an
            // empty list on first load.
            if (response.Data is not null)
            {
                PrinterTypes = response.Data.Where(item => (PrinterType)item.Type != PrinterType.Undefined).ToList();
            }

            // Appends the localized ESC/POS label to the display names of the two ESC printer
            // types, changing the DTO names in place.
            foreach (var printerType in PrinterTypes)
            {
                if ((PrinterType)printerType.Type is PrinterType.EPSONESC or PrinterType.CUSTOMESC)
                {
                    printerType.Name += " (" + this.Loc.GetPosHardwareESCPOS() + ")";
                }
            }

            // For an existing record the single InterfaceValue is built from the
            // interface-specific field; e.g. IP "host" and Port 9100 give "host:9100", which
            // ApplyInterfaceValue splits back on save.
            if (isInserting == false)
            {
                Model.InterfaceValue = Model.DeviceInterface switch
                {
                    PosDeviceInterface.RawPrinter => Model.PrinterName,
                    PosDeviceInterface.Serial => Model.SerialPort,
                    PosDeviceInterface.Network => $"{Model.IP}:{Model.Port}",
                    PosDeviceInterface.internal_device => Model.PrinterName,
                    _ => Model.InterfaceValue
                };
            }

            await this.RefreshInterfaceData();
        }

        public async Task RefreshInterfaceData()
        {
            // Only RawPrinter and internal_device load selectable values; for other interfaces
            // InterfaceValues and InterfaceValueText keep whatever they held before.
            switch (Model.DeviceInterface)
            {
                case PosDeviceInterface.RawPrinter:
                case PosDeviceInterface.internal_device:
                    {
                        InterfaceValueText = Loc.GetPrintDialogPrinterValidation();

                        // The current value is passed along with the printer query as UpdateValue.
                        var response = await this.Mediator.Send(new GetPrintersQuery { UpdateValue = Model.InterfaceValue });
                        if (response.Data is not null)
                        {
                            InterfaceValues = response.Data;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Earlier toasts are cleared, then the checks run in order and stop at the first failure
        /// with one error toast; the driver check is skipped for the RollerblindStore device type.
        /// </summary>
        public Task<bool> IsValid()
        {
            ToastService.Clear();

            if (string.IsNullOrEmpty(Model.DeviceName))
            {
                ToastService.Error(Loc.GetPosHardwareNameValidation(), conf => { conf.Duration = TimeSpan.Zero; });
                return Task.FromResult(false);
            }

            if (Model.DeviceType == PosDeviceType.Undefined)
            {
                ToastService.Error(Loc.GetPosHardwareTypeValidation(), conf => { conf.Duration = TimeSpan.Zero; });
                return Task.FromResult(false);
            }

            if (Model.DeviceInterface == PosDeviceInterface.Undefined)
            {
                ToastService.Error(Loc.GetPosHardwareInterfaceValidation(), conf => { conf.Duration = TimeSpan.Zero; });
                return Task.FromResult(false);
            }

            if (Model.DeviceType != PosDeviceType.RollerblindStore &&
                Model.PrinterDriverId == PrinterDriver.NONE)
            {
                ToastService.Error(Loc.GetPosHardwareDriverValidation(), conf => { conf.Duration = TimeSpan.Zero; });
                return Task.FromResult(false);
            }
            return Task.FromResult(true);
        }

        public async Task<object> GetComponentData()
        {
            // The default is only written when checked and not already this printer; unchecking
            // never clears an existing default.
            if (isDefault)
            {
                if (DefaultPrintSettings?.SelectedPrinter != Model.Id)
                {
                    await PrintService.SetDefaultSettings(new PrintSettingsDto
                    {
                        SelectedPrinter = Model.Id
                    });
                }
            }

            // Interface fields are filled from InterfaceValue first, and Settings is serialized
            // last so the returned Model carries the current options.
            ApplyInterfaceValue();

            Model.Settings = System.Text.Json.JsonSerializer.Serialize(Settings);

            return Model;
        }

        /// <summary>
        /// StateHasChanged goes through InvokeAsync so the re-render that shows the extra options
        /// runs on the renderer's context.
        /// </summary>
        public Task OnMoreClicked()
        {
            ShowMore = true;
            return this.InvokeAsync(StateHasChanged);
        }



        /// <summary>
        /// Überträgt den vom Benutzer gewählten Anschlusswert (<c>InterfaceValue</c>)
        /// in die interface-spezifischen Eigenschaften (Port, IP oder PrinterName),
        /// je nach aktiver Schnittstelle.
        /// </summary>
        private void ApplyInterfaceValue()
        {
            switch (this.Model.DeviceInterface)
            {
                case PosDeviceInterface.Serial:
                    this.Model.SerialPort = this.Model.InterfaceValue;
                    break;
                case PosDeviceInterface.RawPrinter:
                case PosDeviceInterface.internal_device:
                    this.Model.PrinterName = this.Model.InterfaceValue;
                    break;
                case PosDeviceInterface.Network:
                    {
                        // Splits at the first colon only: "host:9100" gives IP "host" and Port
                        // 9100; with no colon or a non-numeric port, IP takes the first part and
                        // Port keeps its previous value.
                        var parts = this.Model.InterfaceValue.Split(':', 2);
                        this.Model.IP = parts[0];
                        if (parts.Length > 1 && int.TryParse(parts[1], out var port))
                        {
                            this.Model.Port = port;
                        }
                        break;
                    }
            }
        }



        private void LoadPrintTypes()
        {
            // A4 uses id 2 and roll paper id 1, with A4 listed first.
            this.PrintTypes.Add(new PrintType { Id = 2, Name = Loc.GetPaperTypeA4() });
            this.PrintTypes.Add(new PrintType { Id = 1, Name = Loc.GetPaperTypeRollPaper() });
        }

        /// <summary>
        /// Id and display name pair that feeds the paper type dropdown.
        /// </summary>
        public sealed class PrintType
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
        }

        #endregion
    }
}
