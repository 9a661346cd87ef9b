/*
 * Tracks two observable connection flags. One follows general internet access reported by MAUI
 * Connectivity. The other follows whether the current POS device's server reports Serving on a
 * gRPC health Watch stream. The constructor seeds the internet flag, starts the health loop
 * without awaiting it and subscribes to connectivity changes. The health loop re-subscribes every
 * ten seconds after a stream ends or fails.
 */
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Services;
using miteRen.Common.Interfaces;
using miteRen.gRPC.Client;
using Grpc.Health.V1;
using Grpc.Core;
using Microsoft.Maui.Networking;

namespace miteRen.Presentation.Client.Services;

public class NetworkConnectionState : BaseRpcClient<Health.HealthClient>, INetworkConnectionState
{
    private ReactiveBoolProperty _connected = new(false);
    private ReactiveBoolProperty _adminConnected = new(false);
    private bool RunAdminCheck { get; set; } = true;

    public bool HasConnection => _connected.Value;
    public bool HasAdminConnection => _adminConnected.Value;

    public IObservable<bool> Connected => _connected.AsObservable();
    public IObservable<bool> IsAdminAccessible => _adminConnected.AsObservable();
    private IPosAppContext AppContext { get; set; }

    public NetworkConnectionState(GrpcChannelProvider channelProvider, IVersionService versionService, IPosAppContext appContext) : base(channelProvider, versionService)
    {
        AppContext = appContext;
        GetInternetConnection();
        // Not awaited, so the constructor returns while the loop keeps running. Its task is not
        // stored anywhere.
        StartHealthWatch();
        Microsoft.Maui.Networking.Connectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
    }

    private void Current_ConnectivityChanged(object? sender, Microsoft.Maui.Networking.ConnectivityChangedEventArgs e)
    {
        // Any access level other than Internet, such as ConstrainedInternet or Local, counts as
        // disconnected.
        _connected.Value = e.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet;
    }

    private bool GetInternetConnection()
    {
        // check for internet connection
        var connection = Microsoft.Maui.Networking.Connectivity.Current.NetworkAccess;
        _connected.Value = connection == Microsoft.Maui.Networking.NetworkAccess.Internet;

        return _connected.Value;
    }

    private async Task StartHealthWatch()
    {
        while (RunAdminCheck)
        {
            // Without a device URL, the loop only waits and checks again, leaving the admin flag
            // at its last value.
            if (!string.IsNullOrEmpty(AppContext.CurrentPosDevice?.Url))
            {
                var healthClient = PrepareClient(AppContext.CurrentPosDevice.Url);

                // Start server streaming call
                var call = healthClient.Watch(new HealthCheckRequest());

                try
                {
                    // Read messages continuously (CheckAsync only retrieves first response, Watch allows for a continuous response)
                    while (await call.ResponseStream.MoveNext())
                    {
                        var response = call.ResponseStream.Current;
                        // Every streamed status updates the flag, so NotServing, Unknown or
                        // ServiceUnknown all set it to false.
                        _adminConnected.Value = response.Status == HealthCheckResponse.Types.ServingStatus.Serving;
                    }

                }
                catch (RpcException ex) when (ex.StatusCode == StatusCode.Cancelled) { _adminConnected.Value = false; }
                catch (RpcException)
                {
                    // Any RPC failure marks the admin server as unreachable, whatever its status
                    // code. A normal end of the stream leaves the last received value.
                    _adminConnected.Value = false;
                }
            }
            // Ten-second pause before reconnecting, taken after each stream ends and on each pass
            // without a URL.
            await Task.Delay(10000);
        }
    }
}
