/*
 * Adds no members; its only work is passing the settings to the base constructor.
 */
using miteRen.Device.Common.Model;

namespace miteRen.Device.Common.Emitters
{
    public class EpsonESCCommandEmmiter : BaseEpsonESCCommandEmitter, ICommandEmitter
    {
        public EpsonESCCommandEmmiter(PosHardwarePrinterSettings settings) : base(settings)
        {
        }
    }
}
