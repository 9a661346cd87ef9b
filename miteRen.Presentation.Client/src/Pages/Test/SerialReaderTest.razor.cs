/*
 * Blazor test page that opens the serial port named by its Port parameter. It appends every chunk
 * the injected reader delivers to Data, then re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Presentation.Client.Pages.Test
{
    public partial class SerialReaderTest
    {

        [Inject]
        private ISerialPortReader serialReader { get; set; }

        ///<summary>
        ///Serial port connection (required)
        /// </summary>
        [Parameter]
        public string Port { get; set; } = string.Empty;

        public string Data { get; set; } = string.Empty;



        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // With an empty port, nothing is opened and no handler is attached.
            if (!string.IsNullOrEmpty(Port))
            {
                serialReader.Open(Port);

                serialReader.OnDataReceived = async (d) =>
                {
                    Data += d;

                    // InvokeAsync runs the re-render on the component's dispatcher, because the
                    // callback may arrive on another thread.
                    await InvokeAsync(() =>
                    {
                        StateHasChanged();
                    });
                };
            }
        }
    }
}
