/*
 * Base class for components that redraw when their container element changes width. After the
 * first render it asks the JavaScript resizeObserverInterop to watch the element named by
 * ContainerId and to call OnElementResized back. Widths flow through an Rx subject that debounces
 * and drops repeats, then ResizeUI runs on the captured synchronization context and the component
 * re-renders. RegisterLayoutService parameter changes are forwarded to OnLayoutParametersChanged.
 * Subclasses supply the id and both handlers; disposal detaches the event, the Rx pipeline and the
 * .NET reference, and DisposeAsync first stops the JavaScript observer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components
{
    public abstract class RegisterLayoutChangeAwareComponent : ComponentBase, IDisposable, IAsyncDisposable
    {
        [Inject]
        public RegisterLayoutService RegisterLayoutService { get; set; } = null!;

        [Inject]
        public IJSRuntime JS { get; set; } = null!;

        private readonly Subject<double> _resizeSubject = new();
        private IDisposable? _resizeSubscription;
        private DotNetObjectReference<RegisterLayoutChangeAwareComponent>? _dotNetRef;

        protected abstract string ContainerId { get; }
        protected abstract void OnLayoutParametersChanged(object? sender, RegisterLayoutServiceParamsChangedArgs e);
        protected abstract void ResizeUI(double width);

        protected override void OnInitialized()
        {
            base.OnInitialized();

            RegisterLayoutService.OnLayoutParamsChanged += RegisterLayoutService_OnLayoutParamsChanged;

            // Throttle passes a width only after 75 ms with no newer one, so widths 300, 310, 320
            // arriving 20 ms apart yield just 320; DistinctUntilChanged then drops a width equal
            // to the last one passed. ObserveOn needs a current synchronization context at
            // initialization.
            _resizeSubscription = _resizeSubject
                                    .Throttle(System.TimeSpan.FromMilliseconds(75))
                                    .DistinctUntilChanged()
                                    .ObserveOn(SynchronizationContext.Current!)
                                    .Subscribe(width =>
                                    {
                                        ResizeUI(width);                                                   
                                        InvokeAsync(StateHasChanged);
                                    });
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Any failure of the JavaScript call is swallowed, leaving the component working
                // without resize tracking.
                try
                {
                    // The reference must exist before the call so JavaScript has a handle for
                    // calling OnElementResized.
                    _dotNetRef = DotNetObjectReference.Create(this);
                    await JS.InvokeVoidAsync("resizeObserverInterop.observe", ContainerId, _dotNetRef);
                }
                catch
                {
                }
            }
        }

        private void RegisterLayoutService_OnLayoutParamsChanged(object? sender, RegisterLayoutServiceParamsChangedArgs e)
        {
            OnLayoutParametersChanged(sender, e);
        }

        [JSInvokable]
        public Task OnElementResized(JsonElement size)
        {
            // Expects a JSON object with a numeric width property; GetProperty and GetDouble throw
            // otherwise.
            var width = size.GetProperty("width").GetDouble();
            _resizeSubject.OnNext(width);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Overrides should call this base version so the event, subscription and reference are
        /// still released.
        /// </summary>
        protected virtual void OnDispose()
        {
            RegisterLayoutService.OnLayoutParamsChanged -= RegisterLayoutService_OnLayoutParamsChanged;
            _resizeSubscription?.Dispose();
            _dotNetRef?.Dispose();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            OnDispose();
        }

        /// <summary>
        /// Stops the JS observer, then releases the event, the subscription and the reference.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            try
            {
                GC.SuppressFinalize(this);
                await JS.InvokeVoidAsync("resizeObserverInterop.unobserve", ContainerId);
            }
            catch
            {
            }

            // Runs even when the JavaScript unobserve call failed.
            OnDispose();
        }
    }
}
