/*
 * Opens and at once disposes the current POS device's two company database files; with no device
 * set it does nothing and returns an already completed task.
 */
using miteRen.Core.Application.Client.Services;
using System;
using System.IO;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services;

public class SupportService : ISupportService
{
    private readonly IPosAppContext AppContext;
    public SupportService(IPosAppContext appContext)
    {
        AppContext = appContext;
    }

    public Task SendDataToSupport()
    {
        if (AppContext.CurrentPosDevice != null)
        {
            // A missing file makes FileMode.Open throw synchronously, since the method is not
            // async.
            File.Open("./Data/companies/" + AppContext.CurrentPosDevice.CompanyID + "/miteRen.db", FileMode.Open).Dispose();
            File.Open("./Data/companies/" + AppContext.CurrentPosDevice.CompanyID + "/miteRen_codetable.db", FileMode.Open).Dispose();
        }
        return Task.CompletedTask;
    }
}
