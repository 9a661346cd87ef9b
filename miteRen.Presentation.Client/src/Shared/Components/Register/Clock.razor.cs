using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    /// <summary>
    /// A Blazor component that displays the current time.
    /// </summary>
    public class Clock : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gets or sets the current time.
        /// </summary>
        private TimeOnly Time { get; set; } = TimeOnly.FromDateTime(DateTime.Now);

        /// <summary>
        /// Gets a string representation of the current time.
        /// </summary>
        private string TimeString => Time.ToLongTimeString();

        /// <summary>
        /// Created in OnInitialized and cancelled in Dispose; stays null if the component is
        /// disposed before initialization, hence the null-conditional calls.
        /// </summary>
        private CancellationTokenSource? _cts;

        /// <summary>
        /// Called when the component is initialized.
        /// Starts a background task that updates the clock every second.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            _cts = new CancellationTokenSource();
            // Fire-and-forget: the loop runs for the component's lifetime and stops only when this
            // token is cancelled.
            _ = UpdateClockAsync(_cts.Token);
        }

        /// <summary>
        /// A background task that updates the clock every second.
        /// </summary>
        /// <param name="token">A cancellation token.</param>
        private async Task UpdateClockAsync(CancellationToken token)
        {
            // Use PeriodicTimer instead of Task.Delay to ensure consistent 1-second intervals
            // even if the UI rendering takes time. Task.Delay starts counting after the work is done,
            // which causes drift. PeriodicTimer maintains a fixed rate.
            using var timer = new PeriodicTimer(TimeSpan.FromSeconds(1));
            try
            {
                // Cancellation surfaces as OperationCanceledException from the wait rather than a
                // false result, so the loop exits through the catch below.
                while (await timer.WaitForNextTickAsync(token))
                {
                    Time = TimeOnly.FromDateTime(DateTime.Now);
                    // The loop resumes off the renderer's synchronization context, so re-rendering
                    // must be marshalled through InvokeAsync.
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (OperationCanceledException)
            {
                // Task was canceled, ignore
            }
        }

        /// <summary>
        /// Releases the resources used by this component.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // Cancel before Dispose; disposing first would make Cancel throw
            // ObjectDisposedException.
            _cts?.Cancel();
            _cts?.Dispose();
        }

        /// <summary>
        /// Renders the time and the clock's styles.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "Clock");
            builder.AddContent(2, TimeString);
            builder.CloseElement();
            // Sequence numbers 0 to 4 must stay fixed and unique per position so the diff
            // algorithm matches elements between renders.
            builder.AddMarkupContent(3, "\r\n\r\n\r\n");
            // The .Clock rule is hidden when the register-status-row container is 400px wide or
            // less; the container declaration here makes that query work.
            builder.AddMarkupContent(4,
                "<style>\r\n" +
                "    .register-status-row {\r\n" +
                "        container: register-status-row / inline-size;\r\n" +
                "    }\r\n" +
                "\r\n" +
                "    .Clock {\r\n" +
                "        text-align: left;\r\n" +
                "        font: normal normal bold 25px/34px Open Sans;\r\n" +
                "        font-weight: 500;\r\n" +
                "        letter-spacing: 0px;\r\n" +
                "        color: #121212;\r\n" +
                "        opacity: 1;\r\n" +
                "        vertical-align: middle;\r\n" +
                "        float: right;\r\n" +
                "        white-space: nowrap;\r\n" +
                "    }\r\n" +
                "\r\n" +
                "    @container register-status-row (max-width: 400px) {\r\n" +
                "        .Clock {\r\n" +
                "            display: none;\r\n" +
                "        }\r\n" +
                "    }\r\n" +
                "</style>");
        }
    }
}
