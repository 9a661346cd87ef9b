namespace miteRen.Presentation.Client.Services.CustomerDisplay;

/// <summary>
/// What the pole display shows: two lines, each with a left text and an optional right-aligned
/// text (e.g. a price).
/// </summary>
public sealed record BasicPosDisplayFrame(string? Line1, string? Line1Right, string? Line2, string? Line2Right)
{
    public static BasicPosDisplayFrame Empty { get; } = new(null, null, null, null);
}

/// <summary>
/// Mirrors the pole display's text so the screen can show it too, also when no display hardware
/// is attached. PosDisplayService publishes every frame it sends.
/// </summary>
public sealed class BasicPosDisplayStateService
{
    private BasicPosDisplayFrame _current = BasicPosDisplayFrame.Empty;

    public event EventHandler<BasicPosDisplayFrame>? Changed;

    public BasicPosDisplayFrame Current => Volatile.Read(ref _current);

    public void Publish(BasicPosDisplayFrame frame)
    {
        Volatile.Write(ref _current, frame);
        Changed?.Invoke(this, frame);
    }
}
