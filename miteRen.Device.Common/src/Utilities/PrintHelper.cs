/*
 * Produces printer command bytes for a separator line whose width comes from the printer settings,
 * using the supplied command emitter.
 */
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model;

namespace miteRen.Device.Common.Utilities
{
    public class PrintHelper
    {
        public PrintHelper(PosHardwarePrinterSettings settings, ICommandEmitter emitter)
        {
            Settings = settings;
            Emitter = emitter;
        }

        private PosHardwarePrinterSettings Settings { get; }
        private ICommandEmitter Emitter { get; }

        public byte[] CharLine(char character = '-')
        {
            if (Emitter == null || Settings.LineCharCount == 0)
            {
                return [];
            }

            // With LineCharCount 32 and '-', the padded string is 32 dashes; with no emitter or a
            // zero width, an empty array is returned instead.
            return Emitter.PrintLine("".PadLeft(Settings.LineCharCount, character), false, 1, 1, null, true);
        }
    }
}
