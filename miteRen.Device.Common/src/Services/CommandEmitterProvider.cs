/*
 * Picks the ESC command emitter for a POS printer type. Epson types get the Epson emitter, built
 * from the settings alone. Custom types and any type not listed get the Custom emitter, which also
 * receives the type itself.
 */
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;

namespace miteRen.Device.Common.Services;

public class CommandEmitterProvider : ICommandEmitterProvider
{
    public ICommandEmitter GetCommandEmitter(PosPrinterType type, PosHardwarePrinterSettings settings)
    {
        ICommandEmitter emitter;
        switch (type.Type)
        {
            case PrinterType.EPSON:
            case PrinterType.EPSONESC:
                emitter = new EpsonESCCommandEmmiter(settings);
                break;
            case PrinterType.CUSTOM:
            case PrinterType.CUSTOMESC:
                emitter = new CustomESCCommandEmmiter(type, settings);
                break;
            default:
                emitter = new CustomESCCommandEmmiter(type, settings);
                break;
        }
        return emitter;
    }
}
