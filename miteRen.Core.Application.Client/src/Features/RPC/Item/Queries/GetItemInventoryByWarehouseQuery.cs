/*
 * Defines a request for one item's inventory per warehouse, answered as a Result wrapping an async
 * stream of entries that may be null.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs.Inventory;

namespace miteRen.Core.Application.Client.Features.RPC.Item.Queries;

        public class GetItemInventoryByWarehouseQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InventoryDto?>>>
        {
            /// <summary>
            /// Defaults to an empty string, so an unset request sends "" rather than null.
            /// </summary>
            public string ItemId { get; set; } = string.Empty;

        }
