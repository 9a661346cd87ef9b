namespace miteRen.Common.Collections
{
    /// <summary>
    /// Pre-cached EventArgs instances to avoid allocations in collection change notifications.
    /// These are immutable and safe to share across all collection instances.
    /// </summary>
    internal static class EventArgsCache
    {
        internal static readonly System.ComponentModel.PropertyChangedEventArgs CountPropertyChanged = new("Count");
        /// <summary>
        /// Item[] is the conventional indexer name used by ObservableCollection notifications.
        /// </summary>
        internal static readonly System.ComponentModel.PropertyChangedEventArgs IndexerPropertyChanged = new("Item[]");
        /// <summary>
        /// Reset args carry no item lists, so one instance fits every reset notification.
        /// </summary>
        internal static readonly System.Collections.Specialized.NotifyCollectionChangedEventArgs ResetCollectionChanged = new(System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
    }
}
