/*
 * Checks that data can be sent to support twice in a row for a company whose folder holds empty
 * main and code table database files. The test passes if neither call throws.
 */
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;

namespace Infrastructure.Tests;

public class SupportServiceTests
{
    [Fact]
    public async Task DataIsSentToSupportASecondTime()
    {
        // A fresh company id for each run keeps this folder apart from any other; the finally
        // block removes it.
        var device = new PosDeviceConfigurationItemDto { CompanyID = "support-" + Guid.NewGuid().ToString("N") };
        var folder = Path.Combine("Data", "companies", device.CompanyID);
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "miteRen.db"), "");
        File.WriteAllText(Path.Combine(folder, "miteRen_codetable.db"), "");
        try
        {
            var service = new SupportService(Fake<IPosAppContext>.With(new() { ["get_CurrentPosDevice"] = _ => device }));

            await service.SendDataToSupport();
            await service.SendDataToSupport();
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
