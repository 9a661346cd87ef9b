using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;

namespace Application.Tests;

public class LicenseDateTests
{
    /// <summary>
    /// Device configuration kept in memory: the licence check stores the server's block date,
    /// clearing removes it.
    /// </summary>
    private sealed class Device
    {
        public DateTime? BlockDate;
        public Exception? Fault;

        public IPosDeviceConfigurationService Service => Fake<IPosDeviceConfigurationService>.With(new()
        {
            ["SetLicenseDate"] = _ =>
            {
                if (Fault != null) return Task.FromException<LicenseDto>(Fault);
                BlockDate = new DateTime(2027, 1, 31);
                return Task.FromResult(new LicenseDto { CheckLicenseTime = new DateTime(2026, 12, 13), BlockLicenseTime = BlockDate.Value });
            },
            ["ClearLicenseDate"] = _ =>
            {
                var had = BlockDate != null;
                BlockDate = null;
                return Task.FromResult(had);
            },
        });
    }

    [Fact]
    public async Task Licence_date_is_set_from_the_server_and_cleared_again()
    {
        var device = new Device();
        var mediator = Mediator.Create(s => s.AddScoped(_ => device.Service));

        var set = await mediator.Send(new SetLicenseDateCommand { CompanyID = "C1", BusinessPremiseID = "BP1", ElectronicDeviceID = "ED1" });
        Assert.True(set.Succeeded);
        Assert.Equal(new DateTime(2027, 1, 31), set.Data.BlockLicenseTime);

        var cleared = await mediator.Send(new ClearLicenseDateCommand());
        Assert.True(cleared.Succeeded);
        Assert.True(cleared.Data);
        Assert.Null(device.BlockDate);

        // Nothing left to clear is still a successful result, carrying false.
        var again = await mediator.Send(new ClearLicenseDateCommand());
        Assert.True(again.Succeeded);
        Assert.False(again.Data);
    }

    [Fact]
    public async Task Failed_licence_check_is_a_failed_result_with_the_message()
    {
        var device = new Device { Fault = new InvalidOperationException("licence server refused") };
        var mediator = Mediator.Create(s => s.AddScoped(_ => device.Service));

        var set = await mediator.Send(new SetLicenseDateCommand());

        Assert.False(set.Succeeded);
        Assert.Equal("licence server refused", Assert.Single(set.Errors).Error);
        Assert.Null(device.BlockDate);
    }
}
