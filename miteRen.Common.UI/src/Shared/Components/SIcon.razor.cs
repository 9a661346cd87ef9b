/*
 * Fetches an SVG file over HTTP and renders its text as raw markup, fetching again each time
 * parameters are set. Every fetch gets its own CancellationTokenSource, so a newer parameter set
 * or Dispose can abandon a request still in flight.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Shared.Components;

public partial class SIcon : ComponentBase
{
    [Inject] private HttpClient Http { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Parameter, EditorRequired] public string Src { get; set; } = default!;
    [Parameter] public string CssClass { get; set; }
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes { get; set; }

    private MarkupString? _svgContent;
    private CancellationTokenSource? _cts;

    protected override async Task OnParametersSetAsync()
    {
        // Cancelling the previous fetch makes its await throw OperationCanceledException, so only
        // the newest call writes _svgContent.
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = new CancellationTokenSource();

        try
        {
            // A relative Src is resolved against the app's base URI before the request.
            var url = Nav.ToAbsoluteUri(Src);
            var raw = await Http.GetStringAsync(url, _cts.Token);
            // A cancelled fetch leaves _svgContent at its previous value; only an
            // HttpRequestException clears it.
            _svgContent = new MarkupString(raw);
        }
        catch (OperationCanceledException)
        {
            // src changed before the fetch completed — safe to ignore
        }
        catch (HttpRequestException)
        {
            // icon could not be loaded — render nothing
            _svgContent = null;
        }
    }

    /// <summary>
    /// Releases resources owned by the icon component.
    /// </summary>
    public void Dispose()
    {
        _cts?.Cancel();
        _cts?.Dispose();
    }
}
