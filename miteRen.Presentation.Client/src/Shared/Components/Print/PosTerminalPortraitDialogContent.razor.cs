/*
 * Edits a POS terminal device record in a dialog. On initialization, the settings JSON stored on
 * the model becomes a typed settings object, and the selectable terminal types are built from
 * license flags and the configured country. Choosing a type applies its default port and printing
 * rules. IP and port are edited together in InterfaceValue, except for app terminals, whose
 * InterfaceValue is left alone. GetComponentData splits that field back into IP and port and
 * writes the settings back to the model as JSON.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Model.Toast;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Print;

public partial class PosTerminalPortraitDialogContent : IComponentDataProvider, IComponentDataValidator
{
    /// <summary>
    /// Default ports set by ApplyTerminalDefaults, which overwrites any port already entered when
    /// one of these types is chosen.
    /// </summary>
    private const int BankartDefaultPort = 1500;
    private const int LannezoDefaultPort = 7500;
    private const int MonriDefaultPort = 6666;

    [Parameter]
    public PosHardwareDto Model { get; set; } = new(PosDeviceType.POSTerminal);

    private PosHardwarePosTerminalSettings Settings { get; set; } = new();

    private List<string> PosTerminalTypes { get; set; } = [];

    [Inject] private IToastService ToastService { get; set; }

    [Inject] private ICommonParametersLoader ParameterLoader { get; set; }

    [Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

    [Parameter] public bool isInserting { get; set; } = false;

    /// <summary>
    /// SIXPayments gets a label without a port, matching FormatAddress and ApplyAddress, which both
    /// drop the port for that type.
    /// </summary>
    private string IpAddressLabel => Settings.POSTerminalType == nameof(POSTerminal.SIXPayments)
        ? Loc.GetPosHardwareIpNoPort()
        : Loc.GetPosHardwareIp();

    private bool IsAppTerminal => Model.DeviceInterface == PosDeviceInterface.App;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        Model.DeviceType = PosDeviceType.POSTerminal;

        if (!string.IsNullOrWhiteSpace(Model.Settings))
            Settings = JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(Model.Settings!) ?? new PosHardwarePosTerminalSettings();

        LoadTerminalTypes();

        // With no stored type and exactly one available, that type is preselected and its defaults
        // applied, so the user has nothing to choose.
        if (string.IsNullOrWhiteSpace(Settings.POSTerminalType) && PosTerminalTypes.Count == 1)
        {
            Settings.POSTerminalType = PosTerminalTypes[0];
            ApplyTerminalDefaults();
        }

        // Editing shows the stored IP and port in one field. Inserting, or an app terminal, keeps
        // whatever InterfaceValue was passed in.
        if (!isInserting && !IsAppTerminal)
        {
            Model.InterfaceValue = FormatAddress();
        }

    }

    private void LoadTerminalTypes()
    {
        if (IsAppTerminal)
        {
            // App terminals can't switch type, so the list holds only the stored one.
            PosTerminalTypes = [Settings.POSTerminalType];
            return;
        }

        // With terminals disabled, the list stays empty, and IsValid rejects the dialog unless a
        // type was already stored.
        if (ParameterLoader.CommonParameters?.PosTerminalEnabled != true)
            return;

        var country = ParameterLoader.CommonParameters.Country;

        // Skips the first enum value, then keeps the types that are both licensed and allowed in
        // the current country. Names are kept as strings to match Settings.POSTerminalType.
        PosTerminalTypes = [.. EnumHelper<POSTerminal>
           .GetValues()
           .Skip(1)
           .Where(type => IsTerminalTypeEnabled(type, country))
           .Select(type => type.ToString())];
    }

    private bool IsTerminalTypeEnabled(POSTerminal type, Country country)
    {
        // A type is offered only with its license flag set and a CountryAttribute listing the
        // country. A type outside this switch, or without the attribute, is excluded.
        var hasLicense = type switch
        {
            POSTerminal.Bankart => ParameterLoader.CommonParameters?.BankartEnabled == true,
            POSTerminal.SIXPayments => ParameterLoader.CommonParameters?.SIXPaymentsEnabled == true,
            POSTerminal.Lannezo => ParameterLoader.CommonParameters?.LannezoEnabled == true,
            POSTerminal.Monri => ParameterLoader.CommonParameters?.MonriEnabled == true,
            _ => false
        };

        if (!hasLicense) return false;

        return type.GetAttribute<miteRen.Common.Attributes.CountryAttribute>()?
            .Countries.Contains(country) == true;
    }

    private void TerminalTypeChanged()
    {
        ApplyTerminalDefaults();
    }

    private void ApplyTerminalDefaults()
    {
        // Switching to Monri sets Port to 6666, SIXPayments clears it, and an unrecognized type
        // keeps the current port.
        Model.Port = Settings.POSTerminalType switch
        {
            "Bankart" => BankartDefaultPort,
            "Lannezo" => LannezoDefaultPort,
            "Monri" => MonriDefaultPort,
            "SIXPayments" => default,
            _ => Model.Port
        };

        // SIXPayments, and Lannezo on an app terminal, force printing on. Neither layout shows
        // that switch, so it can't be turned off again.
        if (Settings.POSTerminalType == nameof(POSTerminal.SIXPayments))
        {
            Settings.PrintWithMiteRen = true;
        }
        else if (IsAppTerminal)
        {
            if (Settings.POSTerminalType == nameof(POSTerminal.Lannezo))
            {
                Settings.PrintWithMiteRen = true;
            }
        }

    }

    public Task<bool> IsValid()
    {
        // Removes toasts from earlier attempts so only the current failure shows.
        ToastService.Clear();

        if (string.IsNullOrWhiteSpace(Model.DeviceName))
        {
            ToastService.Error(Loc.GetPosHardwareNameValidation(), options =>
            {
                options.Duration = TimeSpan.Zero;
            });

            return Task.FromResult(false);
        }

        if (string.IsNullOrWhiteSpace(Settings.POSTerminalType))
        {
            ToastService.Error(Loc.GetPosHardwareTypeValidation(), options =>
            {
                options.Duration = TimeSpan.Zero;
            });

            return Task.FromResult(false);
        }

        // IP and port may stay blank

        return Task.FromResult(true);
    }

    public Task<object> GetComponentData()
    {
        // Runs first so IP and Port reflect the edited field before the model is returned.
        ApplyAddress();

        Model.TypeId = Settings.POSTerminalType;
        // Null settings properties are left out of the stored JSON.
        Model.Settings = JsonSerializer.Serialize(Settings, new JsonSerializerOptions
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        });

        return Task.FromResult<object>(Model);
    }

    private void ApplyAddress()
    {
        if (IsAppTerminal)
        {
            return;
        }

        var parts = Model.InterfaceValue.Split(':', 2, StringSplitOptions.TrimEntries);
        Model.IP = parts[0];

        if (Settings.POSTerminalType == nameof(POSTerminal.SIXPayments))
        {
            // SIXPayments never stores a port, even one typed after a colon.
            Model.Port = default;
            return;
        }

        if (parts.Length > 1 && int.TryParse(parts[1], out var port))
            Model.Port = port;
    }

    private string FormatAddress()
    {
        if (string.IsNullOrWhiteSpace(Model.IP))
            return string.Empty;

        // Inverse of ApplyAddress: an empty IP gives an empty field, and the port is appended only
        // when present and the type isn't SIXPayments.
        if (!Model.Port.HasValue || Settings.POSTerminalType == nameof(POSTerminal.SIXPayments))
            return Model.IP;

        return $"{Model.IP}:{Model.Port}";
    }
}
