using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;

namespace miteRen.Common.UI.Services.Dialog;

/// <summary>
///     The dialog service, it provides API for opening dialogs
/// </summary>
public partial class SDialogService : ISDialogService {
    /// <summary>
    /// The hotkey context is shared with other users of it, so message boxes push and pop on the
    /// same stack.
    /// </summary>
    public SDialogService(CommonLocalizer localizer, IActionContainerProvider actionContainerProvider, IHotKeyContext hotKeyContext) {
        ActionContainerProvider = actionContainerProvider;
        HotKeyContext = hotKeyContext;
        Localizer = localizer;
    }

    public IActionContainerProvider ActionContainerProvider { get; set; }
    public IHotKeyContext HotKeyContext { get; set; }

    public CommonLocalizer Localizer { get; }

    /// <summary>
    ///     Show dialog with default dialog options
    /// </summary>
    /// <typeparam name="T">Blazor component</typeparam>
    /// <returns>Created dialog</returns>
    public ISDialogReference Show<T>() where T : ComponentBase {
        // Empty parameter and option delegates leave all defaults in place, including the default
        // footer button.
        return Show<T>(string.Empty, p => { }, o => { });
    }

    /// <summary>
    ///     Show dialog with default dialog options with dialog title
    /// </summary>
    /// <typeparam name="T">Blazor component</typeparam>
    /// <param name="title">Dialog title</param>
    /// <returns>Created dialog</returns>
    public ISDialogReference Show<T>(string title) where T : ComponentBase {
        return Show<T>(title, p => { }, o => { });
    }

    /// <summary>
    ///     Show dialog with default dialog options and custom dialog options
    /// </summary>
    /// <typeparam name="T">Blazor component</typeparam>
    /// <param name="title">Dialog title</param>
    /// <param name="options">Dialog options</param>
    /// <returns>Created dialog</returns>
    public ISDialogReference Show<T>(string title, Action<SDialogOptions> options) where T : ComponentBase {
        return Show<T>(title, p => { }, options);
    }

    public ISDialogReference Show<T>(string title, Action<SDialogParameters> parameters)
        where T : ComponentBase {
        return Show<T>(title, parameters, o => { });
    }

    /// <summary>
    /// Generic overloads all end in the Type based Show below.
    /// </summary>
    public ISDialogReference Show<T>(string title,
        Action<SDialogParameters>? parameters = null,
        Action<SDialogOptions>? options = null)
        where T : ComponentBase {
        return Show(typeof(T), title, parameters, options);
    }

    /// <summary>
    ///     Show dialog by component type, without parameters and options
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <returns>Created dialog</returns>
    public ISDialogReference Show(Type contentComponent) {
        return Show(contentComponent, string.Empty, p => { }, o => { });
    }

    /// <summary>
    ///     Show dialog by component type with title, without parameters and options
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <param name="title">Dialog title</param>
    /// <returns>Created dialog</returns>
    public ISDialogReference Show(Type contentComponent, string title) {
        return Show(contentComponent, title, p => { }, o => { });
    }

    /// <summary>
    ///     Show dialog by component type with title and options
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <param name="title">Dialog title</param>
    /// <param name="options">Dialog options</param>
    /// <returns>Created dialog</returns>
    public ISDialogReference Show(Type contentComponent, string title, Action<SDialogOptions> options) {
        return Show(contentComponent, title, p => { }, options);
    }

    /// <summary>
    ///     Show dialog by component type with title and dialog parameters
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <param name="title">Dialog title</param>
    /// <param name="parameters">Dialog parameters</param>
    /// <returns>Created dialog</returns>
    public ISDialogReference Show(Type contentComponent, string title, Action<SDialogParameters> parameters) {
        return Show(contentComponent, title, parameters, o => { });
    }

    /// <summary>
    ///     Show dialog by component type with title, dialog parameters and options
    /// </summary>
    /// <param name="contentComponent">Component Type (must inherited from DialogContentBase) </param>
    /// <param name="title">Dialog title</param>
    /// <param name="parameters">Dialog parameters</param>
    /// <param name="options">Dialog options</param>
    /// <returns>Created dialog</returns>
    public ISDialogReference Show(Type contentComponent,
        string title,
        Action<SDialogParameters>? parameters = null,
        Action<SDialogOptions>? options = null) {
        // Rejects types that are not Blazor components, since they cannot be rendered as dialog
        // content.
        if (!typeof(ComponentBase).IsAssignableFrom(contentComponent)) {
            throw new ArgumentException(
                $"{contentComponent.FullName} must be a Blazor Component (inherited from DialogContentBase)");
        }

        // Parameters and options are built once here; the render fragments below capture them and
        // reuse them on every render.
        SDialogParameters dialogParameters = new();
        parameters?.Invoke(dialogParameters);

        // Options are created with the localizer so default button captions can be localized.
        SDialogOptions dialogOptions = new(Localizer) {
            Title = title
        };

        // Runs after Title is set, so an options delegate can replace the title.
        options?.Invoke(dialogOptions);

        // generate a reference to gain control to the dialog
        var dialogReference = CreateReference();

        // create the dialog content renderFragment to later inject into SDialogInstance renderFragment
        RenderFragment dialogContent = builder => {
            // Sequence numbers restart at zero each render so Blazor can match frames between
            // renders.
            int seq = 0;

            builder.OpenComponent(seq++, contentComponent);

            // inject parameters, if any 
            if (dialogParameters != null) {
                // add parameters only once only if dialog is not reopened
                if (!dialogReference.AreParametersRendered) {
                    // Parameters are added only on the first render, so later renders do not push
                    // the initial values back into the component.
                    foreach (var param in dialogParameters) {
                        builder.AddAttribute(seq++, param.Key, param.Value);
                    }

                    dialogReference.AreParametersRendered = true;
                }
                else {
                    // Skipping the same count keeps the reference capture at the same sequence
                    // number as on the first render.
                    seq += dialogParameters.Count;
                }
            }

            // register Blazor component referenceCapture callback
            builder.AddComponentReferenceCapture(seq++, inst => {
                // Called each time Blazor sets the component reference, so OnShow can run more
                // than once.
                dialogReference.InjectDialogContentInstance(inst);
                // notify via callback, if any (use to layout positioning)
                dialogReference?.OnShow?.Invoke();
            });

            builder.CloseComponent();
        };

        // A dialog with no footer buttons gets the default button; any button added by the options
        // delegate prevents this.
        if (dialogOptions != null && !dialogOptions.FooterButtons.Any()) {
            dialogOptions.InitializeDefaultButton();
        }

        // Create renderFragment that will create SDialogInstance based on options and dialogContent
        RenderFragment renderFragment = builder => {
            builder.OpenComponent<SDialogInstance>(0);

            // Keyed by the dialog id so Blazor keeps each dialog instance separate when dialogs
            // are added or removed.
            builder.SetKey(dialogReference.Id);
            builder.AddAttribute(1, "Options", dialogOptions);
            builder.AddAttribute(2, "Content", dialogContent);
            builder.AddAttribute(3, "Id", dialogReference.Id);
            builder.AddAttribute(4, "OnDialogDispose", new Func<Task>(() => Task.CompletedTask));
            // FinalClass is only passed when set, keeping sequence 5 unused otherwise.
            if (!string.IsNullOrEmpty(dialogOptions?.FinalClass)) {
                builder.AddAttribute(5, "FinalClass", dialogOptions.FinalClass);
            }

            // register returned SDialogInstance component referenceCapture callback
            builder.AddComponentReferenceCapture(6, inst => {
                dialogReference.InjectDialogInstance(inst);
                // Showing happens once Blazor hands back the instance, so the dialog opens only
                // after it has been rendered.
                dialogReference.DialogInstance?.Show();
            });

            builder.CloseComponent();
        };

        dialogReference.InjectRenderFragment(renderFragment);

        // Subscribers are expected to render the fragment; with no subscriber the dialog never
        // appears and its result is never completed.
        OnDialogInstanceAdded?.Invoke(dialogReference);

        return dialogReference;
    }

    /// <summary>
    /// Not initialised here, so both events are null until something subscribes.
    /// </summary>
    public event Action<ISDialogReference> OnDialogInstanceAdded;
    public event Action<ISDialogReference, SDialogResult> OnDialogCloseRequested;
}
