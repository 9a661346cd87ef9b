/*
 * Gathers component types to show in a dialog, each paired with an optional delegate that fills
 * its SDialogParameters, kept in call order. Duplicates are kept, and a null delegate is stored as
 * null.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Services.Dialog.Model;

namespace miteRen.Common.UI.Services.Dialog;

public sealed class FlexibleDialogContentCollection
{
    private readonly List<FlexibleDialogContent> _contents = [];

    internal IReadOnlyList<FlexibleDialogContent> Contents => _contents;

    public void Add<TComponent>(
        Action<SDialogParameters>? parameters = null)
        where TComponent : IComponent
    {
        _contents.Add(
            new FlexibleDialogContent(
                typeof(TComponent),
                parameters
            )
        );
    }
}

internal sealed record FlexibleDialogContent(Type ComponentType, Action<SDialogParameters>? ParametersSetup);
