/*
 * Checks that MetadataInterceptor, built from a request's headers, adds them to an outgoing unary
 * call while keeping the caller's deadline and cancellation token. RecordingInvoker sits at the
 * end of the intercepted chain and keeps the CallOptions it receives, so the test inspects exactly
 * what the interceptor passed on.
 */
using Grpc.Core;
using Grpc.Core.Interceptors;
using miteRen.Common.Models.Grpc;
using miteRen.gRPC.Client;

namespace Grpc.Tests;

public class MetadataInterceptorTests
{
    /// <summary>
    /// An empty subclass is enough to get a request with the Headers collection from
    /// AuthorizedRpcBase.
    /// </summary>
    private sealed class SignedInQuery : AuthorizedRpcBase;

    /// <summary>Records the options each call reaches the channel with.</summary>
    private sealed class RecordingInvoker : CallInvoker
    {
        public CallOptions Options { get; private set; }

        public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(Method<TRequest, TResponse> method, string? host, CallOptions options, TRequest request)
        {
            Options = options;
            // The call completes at once with a default response, empty trailers and success
            // status, since only the options matter here.
            return new AsyncUnaryCall<TResponse>(Task.FromResult(default(TResponse)!), Task.FromResult(new Metadata()), () => Status.DefaultSuccess, () => [], () => { });
        }

        /// <summary>
        /// Only the async unary path is used; the other call kinds throw if reached.
        /// </summary>
        public override TResponse BlockingUnaryCall<TRequest, TResponse>(Method<TRequest, TResponse> method, string? host, CallOptions options, TRequest request) => throw new NotSupportedException();
        public override AsyncServerStreamingCall<TResponse> AsyncServerStreamingCall<TRequest, TResponse>(Method<TRequest, TResponse> method, string? host, CallOptions options, TRequest request) => throw new NotSupportedException();
        public override AsyncClientStreamingCall<TRequest, TResponse> AsyncClientStreamingCall<TRequest, TResponse>(Method<TRequest, TResponse> method, string? host, CallOptions options) => throw new NotSupportedException();
        public override AsyncDuplexStreamingCall<TRequest, TResponse> AsyncDuplexStreamingCall<TRequest, TResponse>(Method<TRequest, TResponse> method, string? host, CallOptions options) => throw new NotSupportedException();
    }

    [Fact]
    public void Call_keeps_the_callers_deadline_and_cancellation_and_gets_the_sign_in_headers()
    {
        var recorder = new RecordingInvoker();
        var query = new SignedInQuery { Headers = { ["Authorization"] = "Bearer k1", ["Cashier"] = "Čebašek" } };
        var invoker = recorder.Intercept(new MetadataInterceptor(query));
        var method = new Method<string, string>(MethodType.Unary, "s", "m", Marshallers.StringMarshaller, Marshallers.StringMarshaller);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        using var cancellation = new CancellationTokenSource();

        invoker.AsyncUnaryCall(method, null, new CallOptions(deadline: deadline, cancellationToken: cancellation.Token), "x");

        Assert.Equal(deadline, recorder.Options.Deadline);
        Assert.Equal(cancellation.Token, recorder.Options.CancellationToken);
        // Header names are looked up in lowercase, since gRPC metadata keys are lowercase.
        Assert.Equal("Bearer k1", recorder.Options.Headers!.GetValue("authorization"));
        // The cashier name arrives without its diacritics, with Č becoming C and š becoming s.
        Assert.Equal("Cebasek", recorder.Options.Headers!.GetValue("cashier"));
    }
}
