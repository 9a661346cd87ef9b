/*
 * Contract for loading printer types from a string, either as a full list or as one type found by
 * id.
 */
using miteRen.Device.Common.Model;

namespace miteRen.Device.Common.Interfaces
{
    public interface IPosPrinterRescourceLoader
    {
        List<PosPrinterType> GetPosPrinterTypes(string jsonString, LoaderType loadFrom = LoaderType.JSON);
        /// <summary>
        /// Declared nullable, so callers must handle a missing match.
        /// </summary>
        PosPrinterType? GetPosPrinterType(string id, string jsonString, LoaderType loadFrom = LoaderType.JSON);
    }
}
