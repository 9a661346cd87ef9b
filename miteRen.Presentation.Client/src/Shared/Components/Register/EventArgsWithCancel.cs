namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// Carries Data to a callback; the callback sets Canceled to stop what the sender does next.
/// </summary>
public class EventArgsWithCancel<T>
{
    public EventArgsWithCancel(T data)
    {
        Data = data;
    }

    public T Data { get; }

    public bool Canceled { get; set; }
}
