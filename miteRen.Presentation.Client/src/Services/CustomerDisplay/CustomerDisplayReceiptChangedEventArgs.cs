/*
 * Carries whether listeners should animate receipt items removed by this change.
 */
namespace miteRen.Presentation.Client.Services.CustomerDisplay;

public sealed class CustomerDisplayReceiptChangedEventArgs(bool animateRemovedItems) : EventArgs
{
    public bool AnimateRemovedItems { get; } = animateRemovedItems;
}
