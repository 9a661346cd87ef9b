/*
 * Backs a dialog for adding or editing one POS hardware entry. On initialization it restores the
 * display or terminal settings from the model's JSON Settings string, builds the device type list
 * and the allowed terminal types, and preselects a value wherever only one choice remains. The
 * change handlers re-query the dropdown data and reset dependent fields in order: the device type
 * drives the interface list, and the interface drives the list of printers or serial ports.
 * IsValid flags empty required fields, and GetComponentData writes the typed settings back as JSON
 * into the same Model it returns.
 */
#nullable disable
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Attributes;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Device.Common;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Services;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Pages
{
    public partial class PosHardwareDialogContent : IComponentDataProvider, IComponentDataValidator
    {
        [Inject] private ICommonParametersLoader ParameterLoader { get; set; }
        [Inject] private ISDialogService DialogService { get; set; }
        [Inject] private MediatR.IMediator Mediator { get; set; }
        [Inject] private IPlatformInfo Platform { get; set; }
        [Inject] private EnumLocalizer EnumLoc { get; set; }
        [Inject] private ClientLocalizer Loc { get; set; }

        /// <summary>
        /// Dropdown sources: DeviceTypes is cleared and refilled in place, while DeviceInterfaces,
        /// PrinterTypes and InterfaceValues are replaced as whole lists.
        /// </summary>
        private List<PosDeviceTypeDto> DeviceTypes = [];
        private List<PosDeviceInterfaceDto> DeviceInterfaces = [];
        private List<PosDeviceInterfaceValueDto> InterfaceValues = [];
        private List<PosHardwarePrinterTypeDto> PrinterTypes = [];
        private List<PosDeviceDriverDto> PrinterDrivers = [];



        /// <summary>
        /// Prompt label for the interface value picker, set by RefreshInterfaceData to match the
        /// kind of value being listed; it stays empty until one of its listing branches runs.
        /// </summary>
        private string InterfaceValueText = string.Empty;
        /// <summary>
        /// Names of the POSTerminal members the dialog may offer; this is filled only when
        /// terminals are enabled in the common parameters.
        /// </summary>
        private List<string> POSTerminalTypes { get; set; } = [];
        /// <summary>
        /// Hardware already configured; RefreshDropDownData leaves POSTerminal out of the type list
        /// when any entry here is already a terminal.
        /// </summary>
        [Parameter] public List<PosHardwareDto> ExistingHardware { get; set; } = [];


        /// <summary>
        /// Entry being edited; it must be set before initialization, since every handler reads and
        /// writes it directly.
        /// </summary>
        [Parameter] public PosHardwareDto Model { get; set; }

        /// <summary>
        /// Typed forms of Model.Settings for the two device types that carry extra settings;
        /// GetComponentData serializes the matching one back into Model.Settings.
        /// </summary>
        public PosHardwareDisplaySettings DisplaySettings { get; set; } = new();
        public PosHardwarePosTerminalSettings PosTerminalSettings { get; set; } = new();
        /// <summary>
        /// When false, RefreshDropDownData rebuilds Model.InterfaceValue from the stored printer
        /// name, serial port or IP and port.
        /// </summary>
        [Parameter] public bool isInserting { get; set; }

        /// <summary>
        /// Per-field validity flags, reset and set by IsValid; they start true so nothing shows as
        /// invalid before the first validation.
        /// </summary>
        private bool IsNameOk { get; set; } = true;
        private bool IsDeviceTypeOk { get; set; } = true;
        private bool IsDeviceInterfaceOk { get; set; } = true;
        private string ErrorMessage { get; set; } = string.Empty;


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Settings is parsed only for the type it belongs to, so a display keeps default
            // terminal settings and the reverse; a JSON null literal deserializes to null and
            // falls back to a new instance.
            if (Model.DeviceType == PosDeviceType.POSDisplay && !string.IsNullOrEmpty(Model.Settings))
            {
                DisplaySettings = JsonSerializer.Deserialize<PosHardwareDisplaySettings>(Model.Settings) ?? new();
            }

            if (Model.DeviceType == PosDeviceType.POSTerminal && !string.IsNullOrEmpty(Model.Settings))
            {
                PosTerminalSettings = JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(Model.Settings) ?? new();
            }

            // The lists are built after the settings are restored because RefreshDropDownData
            // reads PosTerminalSettings.POSTerminalType when it forms a network InterfaceValue.
            await RefreshDropDownData();
            if (ParameterLoader.CommonParameters?.PosTerminalEnabled ?? false)
            {
                var country = ParameterLoader.CommonParameters.Country;
                // Skip(1) drops the first value returned by EnumHelper; each provider below is
                // then removed unless its feature flag is on and its CountryAttribute lists the
                // configured country.
                POSTerminalTypes = EnumHelper<POSTerminal>.GetValues().Select(s => s.ToString()).Skip(1).ToList();
                // Comparing with != true treats a missing attribute, which yields null, the same
                // as a country that is not in the list, so such a provider is removed.
                if (!ParameterLoader.CommonParameters.BankartEnabled || POSTerminal.Bankart.GetAttribute<CountryAttribute>()?.Countries.Contains(country) != true)
                {
                    POSTerminalTypes.Remove(POSTerminal.Bankart.ToString());
                }

                if (!ParameterLoader.CommonParameters.SIXPaymentsEnabled || POSTerminal.SIXPayments.GetAttribute<CountryAttribute>()?.Countries.Contains(country) != true)
                {
                    POSTerminalTypes.Remove(POSTerminal.SIXPayments.ToString());
                }
                if (!ParameterLoader.CommonParameters.LannezoEnabled || POSTerminal.Lannezo.GetAttribute<CountryAttribute>()?.Countries.Contains(country) != true)
                {
                    POSTerminalTypes.Remove(POSTerminal.Lannezo.ToString());
                }
                
                if (!ParameterLoader.CommonParameters.MonriEnabled || POSTerminal.Monri.GetAttribute<CountryAttribute>()?.Countries.Contains(country) != true)
                {
                    POSTerminalTypes.Remove(POSTerminal.Monri.ToString());
                }

                // With a single provider left, it is preselected; for example, if only Monri
                // remains, POSTerminalType becomes "Monri" without any user input.
                if (POSTerminalTypes.Count() == 1)
                {
                    PosTerminalSettings.POSTerminalType = POSTerminalTypes.First();
                }
            }
        }

        /// <summary>
        /// This handler is wired to OnChange for both the device type and the terminal type. It
        /// returns a Task, so the event callback awaits the refresh and re-renders after it.
        /// </summary>
        private async Task InterfaceChanged()
        {
            // Each call rebuilds DeviceTypes from scratch, so the list stays free of duplicates.
            await RefreshDropDownData();
            // A previously chosen driver is cleared on every type or terminal change, so the user
            // has to pick it again.
            Model.PrinterDriverId = miteRen.Device.Common.PrinterDriver.NONE;

            // A sole interface is selected automatically; a null Id is cast as 0.
            if (DeviceInterfaces.Count() == 1)
            {
                Model.DeviceInterface = (PosDeviceInterface)(DeviceInterfaces.First().Id ?? 0);
            }

            // Terminals are set to Network, which overrides the auto-selection above. A known
            // provider then receives its default: Bankart sets Port 1500, Lannezo 7500 and Monri
            // 6666, while SIXPayments sets no port and turns on PrintWithMiteRen.
            if (Model.DeviceType == PosDeviceType.POSTerminal)
            {
                Model.DeviceInterface = PosDeviceInterface.Network;
                if (PosTerminalSettings.POSTerminalType == POSTerminal.Bankart.ToString())
                {
                    Model.Port = 1500;
                }

                else if (PosTerminalSettings.POSTerminalType == POSTerminal.Lannezo.ToString())
                {
                    Model.Port = 7500;
                }

                else if (PosTerminalSettings.POSTerminalType == POSTerminal.SIXPayments.ToString())
                {
                    PosTerminalSettings.PrintWithMiteRen = true;
                }
                
                else if (PosTerminalSettings.POSTerminalType == POSTerminal.Monri.ToString())
                {
                    Model.Port = 6666;
                }
            }
        }

        private async Task InterfaceValueChanged()
        {
            // The old value is cleared before re-listing so that a printer or port from the
            // previous interface cannot stay selected; a single result is then taken as the value.
            Model.InterfaceValue = string.Empty;
            await RefreshInterfaceData();
            if (InterfaceValues.Count() == 1)
            {
                Model.InterfaceValue = InterfaceValues.First().Id;
            }
        }

        public async Task RefreshDropDownData()
        {
            // POSCommon is never offered; POSTerminal is offered only when terminals are enabled
            // and ExistingHardware holds no terminal yet.
            var types = EnumLoc.GetLocalizedEnum<PosDeviceType>() ?? [];
            DeviceTypes.Clear();
            foreach (var deviceType in types.Where(f => f.Key != PosDeviceType.POSCommon))
            {
                if (deviceType.Key == PosDeviceType.POSTerminal)
                {
                    if (!(ParameterLoader.CommonParameters?.PosTerminalEnabled ?? false))
                    {
                        continue;
                    }

                    if (ExistingHardware.Any(f => f.DeviceType == PosDeviceType.POSTerminal))
                    {
                        continue;
                    }
                }

                DeviceTypes.Add(new PosDeviceTypeDto
                {
                    Type = deviceType.Key,
                    Name = deviceType.Value
                });
            }

            // A single remaining type is forced onto the model, with a null Type becoming 0.
            if (DeviceTypes.Count == 1)
            {
                Model.DeviceType = DeviceTypes.First().Type ?? 0;
            }

            // The interface list depends on both the current device type and the platform, so it
            // has to follow the device type selection above.
            DeviceInterfaces = PosDeviceInterfaceRepository.GetItems(Model.DeviceType, Platform.Id);

            var getHardwarePrinterTypeListQuery = new GetHardwarePrinterTypeListQuery();
            // PrinterTypes is replaced only when the query returns data; otherwise the previous
            // list stays.
            var queryResult = await Mediator.Send(getHardwarePrinterTypeListQuery);
            if (queryResult.Data is not null)
            {
                PrinterTypes = queryResult.Data.ToList();
            }

            // For an existing entry the picker value is rebuilt from stored fields. Bluetooth uses
            // PrinterName, Serial uses SerialPort, and Network joins IP and port, so IP A with
            // Port 1500 gives "A:1500", and a null IP gives ":1500". A SIXPayments terminal shows
            // only the IP. Other interfaces leave InterfaceValue unchanged.
            if (!isInserting)
            {
                switch (Model.DeviceInterface)
                {
                    case PosDeviceInterface.Bluetooth:
                        Model.InterfaceValue = Model.PrinterName;
                        break;
                    case PosDeviceInterface.Serial:
                        Model.InterfaceValue = Model.SerialPort;
                        break;
                    case PosDeviceInterface.Network:

                        Model.InterfaceValue = Model.DeviceType == PosDeviceType.POSTerminal && PosTerminalSettings.POSTerminalType == POSTerminal.SIXPayments.ToString() ? (Model.IP ?? "") : $"{Model.IP}:{Model.Port}";

                        break;
                }

                await RefreshInterfaceData();
            }
        }

        /// <summary>
        /// Lists selectable values only for Windows Bluetooth or Serial and for Android Serial; in
        /// every other case InterfaceValues and InterfaceValueText keep their previous contents.
        /// Each query also receives the current value as UpdateValue.
        /// </summary>
        public async Task RefreshInterfaceData()
        {
            if (Platform.Id == PlatformId.Windows)
            {
                switch (Model.DeviceInterface)
                {
                    case PosDeviceInterface.Bluetooth:
                        InterfaceValueText = Loc.GetPrintDialogPrinterValidation();
                        var printerQuery = new GetPrintersQuery()
                        {
                            UpdateValue = Model.InterfaceValue
                        };
                        var queryResult = await Mediator.Send(printerQuery);
                        if (queryResult.Data is not null)
                        {
                            // The result replaces the list only when data is returned, so a query
                            // without data leaves the earlier list in place.
                            InterfaceValues = queryResult.Data;
                        }

                        break;
                    case PosDeviceInterface.Serial:
                        InterfaceValueText = Loc.GetPosHardwareSelectSerialPort();
                        var serialPortQuery = new GetSerialPortsQuery()
                        {
                            UpdateValue = Model.InterfaceValue
                        };
                        var serialPortQueryResult = await Mediator.Send(serialPortQuery);
                        if (serialPortQueryResult.Data is not null)
                        {
                            InterfaceValues = serialPortQueryResult.Data;
                        }

                        break;
                }
            }
            else if (Platform.Id == PlatformId.Android && Model.DeviceInterface == PosDeviceInterface.Serial)
            {
                InterfaceValueText = Loc.GetPosHardwareSelectBluetooth();
                var blueToothQuery = new GetSerialPortsQuery()
                {
                    UpdateValue = Model.InterfaceValue
                };
                var blueToothQueryResult = await Mediator.Send(blueToothQuery);
                if (blueToothQueryResult.Data is not null)
                {
                    InterfaceValues = blueToothQueryResult.Data;
                }
            }
        }

        /// <summary>
        /// All three flags are reset first, so a field fixed since the last call no longer shows as
        /// invalid; each failing check adds one line to ErrorMessage, so several problems are
        /// reported together.
        /// </summary>
        public async Task<bool> IsValid()
        {
            IsNameOk = true;
            IsDeviceTypeOk = true;
            IsDeviceInterfaceOk = true;
            StringBuilder sb = new();
            if (string.IsNullOrEmpty(Model.DeviceName))
            {
                IsNameOk = false;
                sb.AppendLine(Loc.GetPosHardwareNameValidation());
            }

            if (Model.DeviceType == PosDeviceType.UNDEFINED)
            {
                IsDeviceTypeOk = false;
                sb.AppendLine(Loc.GetPosHardwareTypeValidation());
            }
            if (Model.DeviceInterface == PosDeviceInterface.UNDEFINED)
            {
                IsDeviceInterfaceOk = false;
                sb.AppendLine(Loc.GetPosHardwareInterfaceValidation());
            }

            ErrorMessage = sb.ToString();
            // The re-render goes through InvokeAsync so the flags and message update even when
            // this is called outside the component's own event handling.
            await InvokeAsync(StateHasChanged);
            return IsNameOk && IsDeviceTypeOk && IsDeviceInterfaceOk;
        }

        public async Task<object> GetComponentData()
        {
            // Null properties are left out of the stored JSON.
            var writeOptions = new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            };

            // Only the settings object of the current type is written; for any other type
            // Model.Settings keeps whatever was loaded. For a terminal, TypeId also takes the
            // chosen provider name.
            if (Model.DeviceType == PosDeviceType.POSDisplay)
            {
                Model.Settings = JsonSerializer.Serialize(DisplaySettings, writeOptions);
            }
            if (Model.DeviceType == PosDeviceType.POSTerminal)
            {
                Model.TypeId = PosTerminalSettings.POSTerminalType;
                Model.Settings = JsonSerializer.Serialize(PosTerminalSettings, writeOptions);
            }
            // The same Model instance is returned with its updates, so the caller sees the changes
            // made here.
            return await Task.FromResult(Model);
        }

        /// <summary>
        /// Opens the display commands dialog with DisplaySettings as its Model; DisplaySettings is
        /// reassigned only when the user confirms and the returned data is a
        /// PosHardwareDisplaySettings. The change reaches Model.Settings only once GetComponentData
        /// runs.
        /// </summary>
        public async Task OpenCommands(MouseEventArgs args)
        {
            var result = await DialogService.Show<PosDisplayCommandsDialogContent>(Loc.GetPosHardwareAddDevice(), parameters =>
            {
                parameters.Add("Model", DisplaySettings);
            }, options =>
            {
                options.AddConfirmCancelButton();

            }).Result;

            if (result is not null && !result.Cancelled && result.BtnId?.ButtonId == SDialogButtonId.ConfirmButton)
            {
                if (result.Data is PosHardwareDisplaySettings dialogData)
                {
                    DisplaySettings = dialogData;
                }
            }


        }
    }
}
