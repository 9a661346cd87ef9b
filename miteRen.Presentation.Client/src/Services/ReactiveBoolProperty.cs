using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace miteRen.Presentation.Client.Services;

/// <summary>
/// A bool value that observers follow: they get the current value on subscribing and each change
/// after it (setting the same value again tells no one).
/// </summary>
public sealed class ReactiveBoolProperty
{
    private readonly BehaviorSubject<bool> _subject;

    public ReactiveBoolProperty(bool initialValue) => _subject = new BehaviorSubject<bool>(initialValue);

    public bool Value
    {
        get => _subject.Value;
        set
        {
            if (_subject.Value != value)
                _subject.OnNext(value);
        }
    }

    public IObservable<bool> AsObservable() => _subject.AsObservable();
}
