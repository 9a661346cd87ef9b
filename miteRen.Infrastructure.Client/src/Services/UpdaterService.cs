/*
 * Handles client updates. It downloads the installer over HTTP or as a gRPC stream into the temp
 * folder, launches it, and asks the server through the version RPC client whether this client's
 * version is compatible. Download methods report failure as false instead of throwing.
 * OpenInstaller starts whatever file sits at that temp location, so a download must have completed
 * first.
 */
using AutoMapper;
using Grpc.Core;
using MediatR;
using miteRen.Common.DTOs.Version;
using miteRen.Common.Interfaces;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.Time.Queries;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using Google.Protobuf;
using Microsoft.EntityFrameworkCore;
using miteRen.Infrastructure.Client.Persistence.App;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services;

public class UpdaterService : BaseRpcClient<VersionRpc.VersionRpcClient>, IUpdaterService
{
    private readonly IPosAppContext AppContext;
    private readonly IVersionService VersionService;
    private readonly IMapper Mapper;
    private readonly IPosDbContextFactory PosDbContextFactory;

    /// <summary>
    /// Base address handed to Helpers.FiscalAddressSettings.Download, whose result prefixes the
    /// public installer file name.
    /// </summary>
    private const string DownloadUrl = "https://downloads.example/datoteke/";

    public UpdaterService(IPosAppContext appContext, IVersionService versionService,
        GrpcChannelProvider channelProvider, IMapper mapper, IPosDbContextFactory posDbContextFactory)
        : base(channelProvider, versionService)
    {
        AppContext = appContext;
        VersionService = versionService;
        Mapper = mapper;
        PosDbContextFactory = posDbContextFactory;
    }

    /// <summary>
    /// Fetches {URL}/GetVersion/{CompanyID}/{FileName} into the temp folder. It returns true even
    /// when no current device is set and nothing was downloaded, and false on any exception.
    /// </summary>
    public async Task<bool> DownloadLastVersion(string URL = "https://localhost:8090", 
        string FileName = "miteRen.exe")
    {
        try
        {
            if (AppContext.CurrentPosDevice != null)
            {
                using (HttpClient cl = new())
                {
                    string fileURL = $"{URL}/GetVersion/{AppContext.CurrentPosDevice.CompanyID}/{FileName}";

                    using (var s = await cl.GetStreamAsync(fileURL))
                    {
                        // Path.GetTempPath ends with a directory separator, so plain concatenation
                        // forms a valid path, and FileMode.Create overwrites any earlier download.
                        using (var fs = new FileStream(Path.GetTempPath() + FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            await s.CopyToAsync(fs);
                        }
                    }
                }
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Sends an empty InstallerRequest and streams the reply into temp miteRen.exe. Any exception,
    /// including cancellation, yields false, and the finally block still closes the file.
    /// </summary>
    public async Task<bool> DownloadLastVersion(GetInstallerQuery request, CancellationToken cancellationToken)
    {
        try
        {
            miteRen.gRPC.Protos.VersionRpc.VersionRpcClient client = PrepareClient(request);
            var installerRequest = new InstallerRequest();

            var call = client.GetInstaller(installerRequest, cancellationToken: cancellationToken);
            var fs = new FileStream(Path.GetTempPath() + "miteRen.exe", FileMode.Create, 
                FileAccess.Write, FileShare.None);
            try
            {
                while (await call.ResponseStream.MoveNext().ConfigureAwait(false))
                {
                    var installerResponse = call.ResponseStream.Current;
                        
                    var data = installerResponse.Data;
                    // Messages without Data are skipped even when their Eof flag is set, and the
                    // loop then ends only when the server closes the stream.
                    if (data is null)
                    {
                        continue;
                    }

                    // A message marked Eof stops the loop before its own Buffer is written.
                    if (installerResponse.Eof)
                    {
                        break;
                    }

                    await fs.WriteAsync(data.Buffer.ToByteArray(), cancellationToken);
                }
            }
            finally
            {
                fs.Close();
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    public Task OpenInstaller(string FileName = "miteRen.exe")
    {
        // The "/SILENT" argument is passed to the installer as is, and the task completes once the
        // process starts, without waiting for it.
        Process.Start(Path.GetTempPath() + FileName, "/SILENT");
        return Task.CompletedTask;
    }

    public async Task<VersionCompatibilityDto> IsClientCompatible(IsClientCompatibleQuery request, CancellationToken cancellationToken = default)
    {
        // A request without a version is filled in with the running client's version before it is
        // mapped to the RPC request.
        request.Version ??= VersionService.GetCurrentVersion();
        var client = PrepareClient(request);

        var compatibilityRequest = Mapper.Map<VersionCompatibilityRequest>(request);

        var response = await client.IsVersionCompatibleAsync(
                request: compatibilityRequest,
                cancellationToken: cancellationToken);

        return new()
        {
            IsCompatible = response.Compatible,
            UpdateExists = response.UpdateExists,
            ServerVersion = new VersionDto()
            {
                Year = response.Year,
                Month = response.Month,
                Day = response.Day,
                Sequence = response.Sequence
            }
        };
    }

    public async Task<bool> DownloadPublicInstallerAsync(GetPublicInstallerQuery request, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await PosDbContextFactory.CreateDbContextAsync(cancellationToken);
        // The UpdateChannel parameter selects the installer variant, and a missing row becomes an
        // empty string. This lookup sits outside the try block, so database errors propagate
        // instead of returning false.
        var channel = await dbContext.Parameter
            .Where(f => f.Name.Equals("UpdateChannel"))
            .Select(s => s.Value)
            .FirstOrDefaultAsync(cancellationToken) ?? string.Empty;

        var destinationPath = Path.Combine(Path.GetTempPath(), "miteRen.exe");
        // Example: channel "Beta" gives "miteRenBeta.exe" after the base address, and an empty
        // channel gives "miteRen.exe". The file is always saved as temp miteRen.exe.
        var downloadUrl = Helpers.FiscalAddressSettings.Download(DownloadUrl) + "miteRen" + channel + ".exe";

        try
        {
            using var httpClient = new HttpClient();
            // ResponseHeadersRead lets the body stream to disk without buffering.
            // EnsureSuccessStatusCode turns a non-success status into the exception that makes the
            // method return false.
            using var response = await httpClient.GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();
            await using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
            await using var httpStream = await response.Content.ReadAsStreamAsync(cancellationToken);
            await httpStream.CopyToAsync(fileStream, cancellationToken);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
