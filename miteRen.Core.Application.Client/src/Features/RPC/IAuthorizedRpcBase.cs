/*
 * Marker interface extending IRpcBase, adding no members.
 */
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.RPC;

public interface IAuthorizedRpcBase : IRpcBase
{
}
