/*
 * Recognises the built-in printer by a fixed name and forces a stored printer entity into that
 * printer's fixed configuration. The IsInnerPrinter overloads accept a raw name, a DTO or the
 * domain entity. The two device overloads also require the Printer device type, and they match
 * when either the printer name or the device name equals the fixed name. Apply reads the entity's
 * JSON settings and overwrites the line width, lines before cut and paper type. It then writes the
 * fixed name, interface, driver, type and re-serialized settings back, and reports whether
 * anything differed.
 */
using System.Text.Json;
using miteRen.Common.Enumerations.Report;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common;
using miteRen.Device.Common.Enums;

namespace miteRen.Core.Application.Client.Features.PosHardware;

public static class InnerPrinterConfiguration
{
    public const string Name = "InnerPrinter";
    public const int LinesBeforeCut = 6;

    /// <summary>
    /// The comparison ignores case, so "innerprinter" matches, while a null name never matches.
    /// </summary>
    public static bool IsInnerPrinter(string? name) =>
        string.Equals(name, Name, StringComparison.OrdinalIgnoreCase);

    public static bool IsInnerPrinter(PosHardwareDto device) =>
        device.DeviceType == PosDeviceType.Printer &&
        (IsInnerPrinter(device.PrinterName) || IsInnerPrinter(device.DeviceName));

    public static bool IsInnerPrinter(miteRen.Core.Domain.Client.Entities.PosHardware device) =>
        device.DeviceType == (int)PosDeviceType.Printer &&
        (IsInnerPrinter(device.PrinterName) || IsInnerPrinter(device.DeviceName));

    public static bool Apply(miteRen.Core.Domain.Client.Entities.PosHardware printer)
    {
        Device.Common.Model.PosHardwarePrinterSettings settings;
        try
        {
            // Blank settings, a JSON null literal or malformed JSON (through the catch below) all
            // fall back to default settings instead of stopping Apply.
            settings = string.IsNullOrWhiteSpace(printer.Settings)
                ? new Device.Common.Model.PosHardwarePrinterSettings()
                : JsonSerializer.Deserialize<Device.Common.Model.PosHardwarePrinterSettings>(printer.Settings!)
                    ?? new Device.Common.Model.PosHardwarePrinterSettings();
        }
        catch (JsonException)
        {
            settings = new Device.Common.Model.PosHardwarePrinterSettings();
        }

        settings.LineCharCount = 32;
        settings.LinesBeforeCut = LinesBeforeCut;
        settings.PrintType = PaperType.A4;

        var serialized = JsonSerializer.Serialize(settings);
        // The check runs before the assignments, so the result tells whether any field differed
        // from the forced values. Settings is compared as text, so equivalent JSON with different
        // formatting or property order still counts as a change.
        var changed =
            printer.DeviceName != Name ||
            printer.PrinterName != Name ||
            printer.DeviceInterface != (int)PosDeviceInterface.internal_device ||
            printer.PrinterDriverId != (int)PrinterDriver.DirectIO ||
            printer.TypeId != "EPSONESC" ||
            printer.Settings != serialized;

        printer.DeviceName = Name;
        printer.PrinterName = Name;
        printer.DeviceInterface = (int)PosDeviceInterface.internal_device;
        printer.PrinterDriverId = (int)PrinterDriver.DirectIO;
        printer.TypeId = "EPSONESC";
        printer.Settings = serialized;

        return changed;
    }
}
