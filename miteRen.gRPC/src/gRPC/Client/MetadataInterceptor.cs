/*
 * Intercepts each kind of client call and swaps its options for a copy whose headers come from the
 * query's Headers dictionary, plus a client version when a version service is given. The
 * constructor fixes the header source and whether the query counts as authorized. Each call then
 * rebuilds its context with the same method and host through AppendHeaders, which runs GetMetadata
 * afresh, so changes made to the query's dictionary after construction appear on later calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Grpc.Core;
using Grpc.Core.Interceptors;
using miteRen.Common.Interfaces;
using miteRen.Common.Models.Grpc;

namespace miteRen.gRPC.Client;

public class MetadataInterceptor : Interceptor
{
    private Dictionary<string, string> Headers { get; set; }
    private readonly bool AuthorizedQuery;
    private readonly IVersionService VersionService;

    public MetadataInterceptor(RpcBase query)
    {
        // IsSubclassOf is false for AuthorizedRpcBase itself, so only queries whose type derives
        // from it send Authorization and Cashier headers.
        AuthorizedQuery = query.GetType().IsSubclassOf(typeof(AuthorizedRpcBase));
        Headers = query.Headers;
    }

    public MetadataInterceptor(RpcBase query, IVersionService versionService)
    {
        AuthorizedQuery = query.GetType().IsSubclassOf(typeof(AuthorizedRpcBase));
        Headers = query.Headers;
        VersionService = versionService;
    }

    public override AsyncClientStreamingCall<TRequest, TResponse> AsyncClientStreamingCall<TRequest, TResponse>(
        ClientInterceptorContext<TRequest, TResponse> context, 
        AsyncClientStreamingCallContinuation<TRequest, TResponse> continuation
    ) 
    {
        // ClientInterceptorContext has read-only properties, so a new one is built around the
        // replaced options; the other four overrides do the same for their call kind.
        context = new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, 
            AppendHeaders(context.Options)
        );
        return base.AsyncClientStreamingCall(context, continuation);
    }

    public override AsyncDuplexStreamingCall<TRequest, TResponse> AsyncDuplexStreamingCall<TRequest, TResponse>(
        ClientInterceptorContext<TRequest, TResponse> context, 
        AsyncDuplexStreamingCallContinuation<TRequest, TResponse> continuation
    ) 
    {
        context = new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, 
            AppendHeaders(context.Options)
        );
        return base.AsyncDuplexStreamingCall(context, continuation);
    }

    public override AsyncServerStreamingCall<TResponse> AsyncServerStreamingCall<TRequest, TResponse>(
        TRequest request, 
        ClientInterceptorContext<TRequest, TResponse> context, 
        AsyncServerStreamingCallContinuation<TRequest, TResponse> continuation
    ) 
    {
        context = new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, 
            AppendHeaders(context.Options)
        );
        return base.AsyncServerStreamingCall(request, context, continuation);
    }

    public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(
        TRequest request, 
        ClientInterceptorContext<TRequest, TResponse> context, 
        AsyncUnaryCallContinuation<TRequest, TResponse> continuation
    )
    {
        context = new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, 
            AppendHeaders(context.Options)
        );
        return base.AsyncUnaryCall(request, context, continuation);
    }

    public override TResponse BlockingUnaryCall<TRequest, TResponse>(
        TRequest request, 
        ClientInterceptorContext<TRequest, TResponse> context, 
        BlockingUnaryCallContinuation<TRequest, TResponse> continuation
    )
    {
        context = new ClientInterceptorContext<TRequest, TResponse>(context.Method, context.Host, 
            AppendHeaders(context.Options)
        );
        return base.BlockingUnaryCall(request, context, continuation);
    }

    /// <summary>
    /// Starts from new options, so any headers already set on the call are replaced, not merged.
    /// </summary>
    private CallOptions AppendHeaders(CallOptions options)
    {
        // Deadline, cancellation token and wait-for-ready are copied here; credentials,
        // propagation token and write options are copied below only when they are set.
        var headers = new CallOptions(deadline: options.Deadline, cancellationToken: options.CancellationToken)
            .WithHeaders(GetMetadata())
            .WithWaitForReady(options.IsWaitForReady);

        if (options.Credentials != null)
            headers = headers.WithCredentials(options.Credentials);

        if (options.PropagationToken != null)
            headers = headers.WithPropagationToken(options.PropagationToken);

        if (options.WriteOptions != null)
            headers = headers.WithWriteOptions(options.WriteOptions);

        return headers;
    }

    private Metadata GetMetadata()
    {
        var metadata = new Metadata();
        // Lookups go through the query's dictionary and its key comparer; a missing key just
        // leaves that header out.
        var authorizationExist = Headers.TryGetValue("Authorization", out var authorizationValue);
        var localizationExist = Headers.TryGetValue("Localization", out var localizationValue);
        var cashierExist = Headers.TryGetValue("Cashier", out var cashierValue);

        // A present key with a null value is sent as an empty string, and Authorization is dropped
        // for unauthorized queries even when present.
        if (authorizationExist && AuthorizedQuery) metadata.Add("Authorization", authorizationValue?.Normalize(NormalizationForm.FormC) ?? string.Empty);
        // Localization is sent whether or not the query is authorized.
        if (localizationExist) metadata.Add("Localization", localizationValue?.Normalize(NormalizationForm.FormC) ?? string.Empty);

        if (VersionService != null) {
            // ClientVersion carries the string form of whatever GetCurrentVersion returns.
            var version = VersionService.GetCurrentVersion().ToString();
            metadata.Add("ClientVersion", version.Normalize(NormalizationForm.FormC));
        }
        
        // Č, Š and Ž in either case become C, S and Z before normalizing, so "Čaša" is sent as
        // "Casa"; all other characters pass through unchanged.
        if (cashierExist && AuthorizedQuery)
            metadata.Add("Cashier", cashierValue?
                .Replace('Č', 'C').Replace('č', 'c')
                .Replace('Š', 'S').Replace('š', 's')
                .Replace('Ž', 'Z').Replace('ž', 'z')
                .Normalize(NormalizationForm.FormC) ?? string.Empty
            );

        return metadata;
    }
}
