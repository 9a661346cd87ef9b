/*
 * Code-behind for a portrait settings view that lists POS printers and payment terminals and lets
 * the user add or edit them. LoadDevices sends a hardware query with provider flags taken from the
 * common parameters, splits the result into the two lists and then raises DevicesChanged. Each add
 * or edit handler opens a dialog on a model: a new DTO with a fresh id, or a JSON copy of the
 * existing device. On confirm, the handler sends an add or update command and reloads the lists
 * only if the command succeeded. Terminal changes also call SetPOSTerminal after the reload. The
 * display helpers show "-" for missing or unrecognised values.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common;
using miteRen.Device.Common.Enums;
using miteRen.Presentation.Client.Shared.Components.Print;
using Microsoft.AspNetCore.Components;
using System.Linq;
using MediatR;
using System.Text.Json;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public partial class SettingsPrintersAndScannersPortrait
    {
        [Inject] private IPosTerminalService PosTerminalService { get; set; }
        [Inject] private FlexibleDialogService DialogService { get; set; }
        [Inject] private ClientLocalizer Loc { get; set; }
        [Inject] private IMediator Mediator { get; set; }
        [Inject] private ICommonParametersLoader ParameterLoader { get; set; }
        /// <summary>
        /// Raised after each successful load, including the first one from initialisation, so the
        /// parent learns of the initial device set as well as later changes.
        /// </summary>
        [Parameter] public EventCallback DevicesChanged { get; set; }
        /// <summary>
        /// Both lists start empty so the markup can render before the query returns; they are
        /// replaced only when a load succeeds.
        /// </summary>
        private IReadOnlyList<PosHardwareDto> Printers { get; set; } = Array.Empty<PosHardwareDto>();
        private IReadOnlyList<PosHardwareDto> PosTerminals { get; set; } = Array.Empty<PosHardwareDto>();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await LoadDevices();
        }

        private async Task LoadDevices()
        {
            // CommonParameters may be null, and each flag then falls back to false. With no
            // parameters, the query is sent with every provider flag off.
            var commonParameters = ParameterLoader.CommonParameters;
            var result = await Mediator.Send(new GetHardwareListQuery
            {
                PosTerminalEnabled = commonParameters?.PosTerminalEnabled ?? false,
                BankartEnabled = commonParameters?.BankartEnabled ?? false,
                SIXPaymentsEnabled = commonParameters?.SIXPaymentsEnabled ?? false,
                LannezoEnabled = commonParameters?.LannezoEnabled ?? false,
                MonriEnabled = commonParameters?.MonriEnabled ?? false
            });

            // On a failed query or null data, the previous lists stay as they are and
            // DevicesChanged is not raised.
            if (!result.Succeeded || result.Data == null)
            {
                return;
            }

            // The result is materialised once so that both filters read the same snapshot. Devices
            // of any type other than Printer or POSTerminal end up in neither list.
            var devices = result.Data.ToList();
            Printers = devices.Where(device => device.DeviceType is PosDeviceType.Printer).ToList();
            PosTerminals = devices.Where(device => device.DeviceType is PosDeviceType.POSTerminal).ToList();
            await DevicesChanged.InvokeAsync();
        }

        private static string GetDeviceName(PosHardwareDto device)
        {
            // A name made only of whitespace counts as missing, so a name of "  " is shown as "-".
            if (!string.IsNullOrWhiteSpace(device.DeviceName))
            {
                return device.DeviceName;
            }
            return "-";
        }

        private static string GetPosTerminalType(PosHardwareDto posTerminal)
        {
            // Same rule as GetDeviceName: an empty or blank TypeId shows "-".
            if (!string.IsNullOrWhiteSpace(posTerminal.TypeId))
            {
                return posTerminal.TypeId;
            }
            return "-";
        }

        private string GetPrinterInterfaceName(PosHardwareDto printer)
        {
            // RawPrinter joins two localized words with a space. Bluetooth is a fixed string that
            // is not localized. Any other interface shows "-".
            return printer.DeviceInterface switch
            {
                PosDeviceInterface.Serial => Loc.GetPosHardwareSerial(),
                PosDeviceInterface.Network => Loc.GetPosHardwareNetwork(),
                PosDeviceInterface.RawPrinter => $"{Loc.GetPosHardwareWindows()} {Loc.GetPosHardwarePrinter()}",
                PosDeviceInterface.Bluetooth => "Bluetooth",
                _ => "-"
            };
        }

        private string GetPrinterDriverName(PosHardwareDto printer)
        {
            // Only ESCPOS and WINDOWS have labels; WINDOWS is shown with the localized "graphic"
            // text.
            return printer.PrinterDriverId switch
            {
                PrinterDriver.ESCPOS => Loc.GetPosHardwareESCPOS(),
                PrinterDriver.WINDOWS => Loc.GetPosHardwareGraphic(),
                _ => "-"
            };
        }

        private async Task OnAddPrinterClick()
        {
            // The id is assigned before the dialog opens, so the dialog and the add command carry
            // the same id.
            var newPrinter = new PosHardwareDto(PosDeviceType.Printer)
            {
                Id = GuidHelper.GetUUID()
            };
            var dialogResult = await DialogService.Show<PosPrinterPortraitDialogContent>(parameters =>
            {
                parameters.Add(nameof(PosPrinterPortraitDialogContent.Model), newPrinter);
                // isInserting tells the dialog it is creating a device rather than editing one.
                parameters.Add(nameof(PosPrinterPortraitDialogContent.isInserting), true);
            }, opt =>
            {
                opt.Title = Loc.GetPosHardwareAddPrinter();
                opt.MaxHeight = "90vh";
                opt.BackgroundColor = "#F5F5F5";
                opt.AddConfirmButton(button =>
                {
                    button.Class = "printer-portrait-confirm-button";
                });
            });

            // Both a confirmation and a PosHardwareDto result are required. Cancelling, or
            // returning any other data, does nothing.
            if (dialogResult?.HasConfirmed == true && dialogResult.Data is PosHardwareDto createdPrinter)
            {
                var insertResult = await Mediator.Send(new AddPosHardwareCommand
                {
                    HardwareToAdd = createdPrinter
                });
                // Data is a boolean outcome. The list reloads only when the call succeeded and
                // Data is true; otherwise nothing changes and nothing is reported to the user.
                if (insertResult.Succeeded && insertResult.Data)
                {
                    await LoadDevices();
                }
            }
        }

        private async Task OnEditPrinterClick(PosHardwareDto printer)
        {
            // Read-only devices cannot be opened for editing; the click is ignored.
            if (printer.IsReadOnly)
            {
                return;
            }

            // The dialog edits a copy, so cancelling leaves the instance shown in the list
            // untouched.
            var printerToEdit = CloneDevice(printer);
            var dialogResult = await DialogService.Show<PosPrinterPortraitDialogContent>(parameters =>
            {
                parameters.Add(nameof(PosPrinterPortraitDialogContent.Model), printerToEdit);
                parameters.Add(nameof(PosPrinterPortraitDialogContent.isInserting), false);
            }, options =>
            {
                options.Title = Loc.GetPosHardwareEditDevice();
                options.MaxHeight = "90vh";
                options.BackgroundColor = "#F5F5F5";
                options.AddConfirmButton(button =>
                {
                    button.Class = "printer-portrait-confirm-button";
                });
            });

            // A cancelled dialog or non-DTO data ends the edit without sending an update.
            if (dialogResult?.HasConfirmed != true || dialogResult.Data is not PosHardwareDto updatedPrinter)
            {
                return;
            }

            var updateResult = await Mediator.Send(new UpdatePosHardwareCommand
            {
                HardwareToUpdate = updatedPrinter
            });
            if (updateResult.Succeeded && updateResult.Data)
            {
                await LoadDevices();
            }
        }

        private async Task OnAddPosTerminalClick()
        {
            var newPosTerminal = new PosHardwareDto(PosDeviceType.POSTerminal)
            {
                Id = GuidHelper.GetUUID()
            };
            // Same flow as adding a printer, but with the terminal dialog and its own
            // confirm-button class.
            var dialogResult = await DialogService.Show<PosTerminalPortraitDialogContent>(parameters =>
            {
                parameters.Add(nameof(PosTerminalPortraitDialogContent.Model), newPosTerminal);
                parameters.Add(nameof(PosTerminalPortraitDialogContent.isInserting), true);
            }, options =>
            {
                options.Title = Loc.GetPosHardwarePOSTerminal();
                options.MaxHeight = "90vh";
                options.BackgroundColor = "#F5F5F5";
                options.AddConfirmButton(button =>
                {
                    button.Class = "pos-terminal-portrait-confirm-button";
                });
            });

            if (dialogResult?.HasConfirmed != true || dialogResult.Data is not PosHardwareDto createdPosTerminal)
            {
                return;
            }

            var insertResult = await Mediator.Send(new AddPosHardwareCommand
            {
                HardwareToAdd = createdPosTerminal
            });
            if (insertResult.Succeeded && insertResult.Data)
            {
                await LoadDevices();
                // Called after the reload and only on a successful insert, so the terminal service
                // is reset once the stored terminal list has changed.
                await PosTerminalService.SetPOSTerminal();
            }
        }

        private async Task OnEditPosTerminalClick(PosHardwareDto posTerminal)
        {
            // Read-only terminals are ignored, like read-only printers.
            if (posTerminal.IsReadOnly)
            {
                return;
            }

            var posTerminalToEdit = CloneDevice(posTerminal);
            var dialogResult = await DialogService.Show<PosTerminalPortraitDialogContent>(parameters =>
            {
                parameters.Add(nameof(PosTerminalPortraitDialogContent.Model), posTerminalToEdit);
                parameters.Add(nameof(PosTerminalPortraitDialogContent.isInserting), false);
            }, options =>
            {
                options.Title = Loc.GetPosHardwareEditDevice();
                options.MaxHeight = "90vh";
                options.BackgroundColor = "#F5F5F5";
                options.AddConfirmButton(button =>
                {
                    button.Class = "pos-terminal-portrait-confirm-button";
                });
            });

            if (dialogResult?.HasConfirmed != true || dialogResult.Data is not PosHardwareDto updatedPosTerminal)
            {
                return;
            }

            var updateResult = await Mediator.Send(new UpdatePosHardwareCommand
            {
                HardwareToUpdate = updatedPosTerminal
            });
            if (updateResult.Succeeded && updateResult.Data)
            {
                await LoadDevices();
                // As with adding, the terminal service is refreshed only after a successful update
                // and reload.
                await PosTerminalService.SetPOSTerminal();
            }
        }

        /// <summary>
        /// Copies the device by serialising it to JSON and reading it back, so the copy holds
        /// whatever System.Text.Json writes and restores for PosHardwareDto. If deserialisation
        /// returns null, an exception is thrown instead of opening the dialog with no model.
        /// </summary>
        private static PosHardwareDto CloneDevice(PosHardwareDto device)
        {
            var json = JsonSerializer.Serialize(device);
            return JsonSerializer.Deserialize<PosHardwareDto>(json)
                ?? throw new InvalidOperationException("Unable to copy POS hardware for editing.");
        }
    }
}
