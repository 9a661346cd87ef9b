/*
 * Parameter keys under which BaseRpcHandler stores a caught exception's name and message.
 */
namespace miteRen.Core.Application.Client.Features.RPC;

public interface IBaseRpcHandler
{
    public static string CurrentExceptionNameKey = "CurrentExceptionName";
    public static string CurrentExceptionMessageKey = "CurrentExceptionMessage";
}
