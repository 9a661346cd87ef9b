using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model;

namespace miteRen.Device.Common.Interfaces
{
    /// <summary>
    /// Provides command emitter instances for printer operations.
    /// </summary>
    public interface ICommandEmitterProvider
    {
        /// <summary>
        /// Gets a command emitter for the specified printer type and settings.
        /// </summary>
        /// <param name="type">The type of printer to create an emitter for</param>
        /// <param name="printerSettings">Hardware printer settings used to determine emitter configuration</param>
        /// <returns>A command emitter instance configured for the specified printer type</returns>
        ICommandEmitter GetCommandEmitter(PosPrinterType type, PosHardwarePrinterSettings printerSettings);
    }
}
