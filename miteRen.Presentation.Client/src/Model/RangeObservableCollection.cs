/*
 * Adds a bulk replace to ObservableCollection, so a bound list is rebuilt after a single change
 * notification.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace miteRen.Presentation.Client.Model;

/// <summary>
/// Observable collection whose range replacement raises one Reset notification instead of one per item.
/// </summary>
public class RangeObservableCollection<T> : ObservableCollection<T>
{
    public RangeObservableCollection() { }

    public RangeObservableCollection(IEnumerable<T> items) : base(items) { }

    public void ReplaceRange(IEnumerable<T> items)
    {
        // Throws if a CollectionChanged handler is already changing the collection.
        CheckReentrancy();
        // Writing to the inner Items list raises no events, so the three notifications below are
        // the only ones.
        Items.Clear();
        foreach (var item in items)
            Items.Add(item);
        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Count)));
        // "Item[]" is the indexer property name that bindings watch.
        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
