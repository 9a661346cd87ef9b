/*
 * Looks up one cashier by any of Id, PIN, RFID or password and returns it wrapped in a Result. The
 * Set...ComputeHash helpers store a SHA-256 string of the raw input, so the query carries only the
 * hashed form to ICashierService, while Id is kept as given. Handle resolves that service in a
 * scope created for each call and turns any exception into a failed Result holding the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Cashier.Queries
{
    public class GetCashierQuery : IRequest<Result<CashierDto>>
    {
        public string? Id { get; set; }
        public string? Pin { get; set; }
        public string? Rfid { get; set; }
        public string? Password { get; set; }

        /// <summary>
        /// Run once the cashier has logged in, with that cashier.
        /// </summary>
        public Func<CashierDto, Task>? AfterLoginAction { get; set; }

        /// <summary>
        /// Overwrites Pin with the hash of pinValue; assigning Pin directly would skip hashing and
        /// pass the raw value along.
        /// </summary>
        public void SetPinComputeHash(string pinValue) {
            Pin = HasherHelper.ComputeSha256HashToString(pinValue);
        }

        public void SetPasswordComputeHash(string passwordValue)
        {
            Password = HasherHelper.ComputeSha256HashToString(passwordValue);
        }

        public void SetRfidComputeHash(string rfidValue)
        {
            Rfid = HasherHelper.ComputeSha256HashToString(rfidValue);
        }

        /// <summary>
        /// True when at least one of the four filters is non-null, and an empty string counts as
        /// set. Example: calling only SetRfidComputeHash leaves Rfid non-null, so the result is
        /// true; a new query gives false.
        /// </summary>
        public bool AnyFilter() {
            return (Id != null || Pin != null || Rfid != null || Password != null);
        }
    }

    public class GetCashierQueryHandler : IRequestHandler<GetCashierQuery, Result<CashierDto>>
    {
        public GetCashierQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<CashierDto>> Handle(GetCashierQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<ICashierService>();
                CashierDto data = await service.GetCashier(request, cancellationToken);
                return await Result<CashierDto>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<CashierDto>.FailureAsync(ex.Message);
            }

        }
    }
}
