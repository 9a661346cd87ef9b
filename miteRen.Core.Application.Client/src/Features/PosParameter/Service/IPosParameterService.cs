/*
 * Defines reading and saving string parameters by name, in two parallel sets, plain and common;
 * the save methods report success as a bool.
 */
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosParameter.Service
{
    public interface IPosParameterService
    {
        Task<string> GetParameter(string ParamName);
        Task<string> GetCommonParameter(string ParamName);
        Task<bool> SaveParameter(string ParamName, string Value);
        Task<bool> SaveCommonParameter(string ParamName, string Value);
    }
}
