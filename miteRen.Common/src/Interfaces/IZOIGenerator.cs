using miteRen.Common.Models;

namespace miteRen.Common.Interfaces;

public interface IZOIGenerator
{
    /// <summary>
    /// synchronous method for ZOI
    /// </summary>
    /// <returns></returns>
    string GenerateZOI(ZOIGeneratorModel data);

    /// <summary>
    /// asynchronous method for ZOI
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    Task<string> GenerateZOIAsync(ZOIGeneratorModel data);

}
