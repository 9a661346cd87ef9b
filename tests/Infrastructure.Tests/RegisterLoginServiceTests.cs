/*
 * Checks the cashier login cycle of the register login service. A login succeeds only when no
 * cashier is logged in; it sets the current cashier and runs the query's after-login action. A
 * logout succeeds once.
 */
using System.Reflection;
using MediatR;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;

namespace Infrastructure.Tests;

public class RegisterLoginServiceTests
{
    /// <summary>Finds the cashier "C1" for any cashier query.</summary>
    public class CashierFound : DispatchProxy
    {
        public static readonly CashierDto Cashier = new() { Id = "C1" };

        /// <summary>
        /// Answers any request whose first argument is a GetCashierQuery with the shared cashier
        /// C1, so the test can check identity with Assert.Same.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            => args?[0] is GetCashierQuery
                ? Task.FromResult(Result<CashierDto>.Success(Cashier))
                : throw new NotSupportedException(targetMethod!.Name);
    }

    [Fact]
    public async Task CashierLogsInOnlyWhileTheRegisterWaitsForOne_AndLogsOutOnce()
    {
        var service = new RegisterLoginService(DispatchProxy.Create<IMediator, CashierFound>(),
            Empty.Of<IPosAppContext>(), Empty.Of<IVersionService>(), null!, null!);
        // The static logout runs first, so the test starts with no cashier and the first Logout
        // returns false.
        RegisterLoginService.GlobalLogout();
        Assert.False(service.Logout());

        CashierDto? afterLogin = null;
        var query = new GetCashierQuery { AfterLoginAction = c => { afterLogin = c; return Task.CompletedTask; } };
        query.SetPinComputeHash("1234");

        Assert.True(await service.Login(query));
        Assert.Same(CashierFound.Cashier, service.CurrentCashier);
        Assert.Same(CashierFound.Cashier, afterLogin);
        // A second login while C1 is still logged in is refused.
        Assert.False(await service.Login(query));

        Assert.True(service.Logout());
        Assert.Null(service.CurrentCashier);
        Assert.False(service.Logout());
    }
}
