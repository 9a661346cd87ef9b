/*
 * Builds typed gRPC clients of type T over a channel from GrpcChannelProvider. The client is
 * either wrapped in a MetadataInterceptor that adds headers from a query, or left bare for a plain
 * URL. Each PrepareClient call replaces Client and records the channel, and ConnectivityState
 * reports on that recorded channel.
 */
using System;
using Grpc.Core.Interceptors;
using Grpc.Core;
using Grpc.Net.Client;
using miteRen.gRPC.Client;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Interfaces;

namespace miteRen.Core.Application.Client.Features.RPC;

/// <summary>
/// Osnovni razred za gRPC kliente, ki si delijo skupen channel
/// </summary>
/// <typeparam name="T">Tip gRPC klienta</typeparam>
public class BaseRpcClient<T> where T : ClientBase<T>
{
    //Večina API klicev je na isto lokacijo, zato je lahko channel statičen
    private static GrpcChannel Channel;

    private GrpcChannelProvider ChannelProvider { get; set; }

    private IVersionService VersionService { get; set; }

    protected T Client{ get; private set; }

    public BaseRpcClient(GrpcChannelProvider channelProvider)
    {
        ChannelProvider = channelProvider;
    }

    public BaseRpcClient(GrpcChannelProvider channelProvider, IVersionService versionService)
    {
        ChannelProvider = channelProvider;
        VersionService = versionService;
    }

    public T PrepareClient(RpcBase query)
    {
        var channel = ChannelProvider.GetChannel(query.Url);
        // Channel is static in a generic class, so all instances with the same T share it, and the
        // last PrepareClient call of any of them decides what ConnectivityState reports.
        Channel = channel;

        CallInvoker invoker;
        // Passing the version service makes the interceptor also send a ClientVersion header.
        if (VersionService != null)
        {
            invoker = channel.Intercept(new MetadataInterceptor(query, VersionService));
        }
        else
        {
            invoker = channel.Intercept(new MetadataInterceptor(query));
        }
        // T needs a public constructor taking a CallInvoker, otherwise Activator throws
        // MissingMethodException.
        Client = (T)Activator.CreateInstance(typeof(T), invoker);

        return Client;
    }

    public T PrepareClient(string url)
    {
        var channel = ChannelProvider.GetChannel(url);
        Channel = channel;

        CallInvoker invoker;

        invoker = channel.CreateCallInvoker();
        Client = (T)Activator.CreateInstance(typeof(T), invoker);

        return Client;
    }

    public ConnectivityState ConnectivityState
    {
        get 
        {
            // Reports Shutdown before any client with this T has been prepared.
            return Channel?.State ?? ConnectivityState.Shutdown;
        }
    }
}
