/*
 * Sends five register and voucher queries, each backed by a fake service method that returns a
 * faulted task. Every query must come back from Send as a failed result whose only error is the
 * exception's message, without throwing. The test therefore covers the fault handling of every one
 * of these handlers at once.
 */
using DevExpress.XtraReports.UI;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Application.Client.Services;

namespace Application.Tests;

public class RegisterQueryFaultTests
{
    [Fact]
    public async Task Register_and_voucher_query_faults_fail_with_the_service_message()
    {
        var fault = new InvalidOperationException("server offline");
        // Each fake returns Task.FromException, so the fault surfaces only when the handler awaits
        // the task, not when it makes the call.
        var mediator = Mediator.Create(s => s
            .AddScoped(_ => Fake<IRegisterService>.With(new()
            {
                ["GetCashierReportPDF"] = _ => Task.FromException<XtraReport>(fault),
                ["GetRegisterReportData"] = _ => Task.FromException<RegisterReportDataListDto>(fault),
                ["GetRegisterBalance"] = _ => Task.FromException<RegisterBalanceDto>(fault),
                ["GetRegisterEntries"] = _ => Task.FromException<List<RegisterEntryDto>>(fault),
            }))
            .AddScoped(_ => Fake<IVoucherService>.With(new()
            {
                ["GetVouchers"] = _ => Task.FromException<List<ItemDto>>(fault),
            })));

        // Collecting the answers as IResult lets a single Assert.All check results that carry
        // different data types; any Send that threw would end the test before that check.
        IResult[] results =
        [
            await mediator.Send(new GetCashierReportPDFQuery()),
            await mediator.Send(new GetRegisterReportDataQuery()),
            await mediator.Send(new GetRegisterBalanceQuery()),
            await mediator.Send(new GetRegisterEntriesListQuery()),
            await mediator.Send(new GetVoucherListQuery()),
        ];

        Assert.All(results, r =>
        {
            Assert.False(r.Succeeded);
            Assert.Equal("server offline", Assert.Single(r.Errors).Error);
        });
    }
}
