/*
 * Shows modal dialogs through one registered host component and gives each caller a task that
 * completes when its dialog closes. Every Show overload builds a FlexibleDialogContext whose Close
 * and SetResult delegates read component data, hide the dialog and complete the task. It then
 * wraps the content in a RenderFragmentWrapper and hands it to the host. Open contexts are kept in
 * a list whose last entry is the current dialog, next to a map from context to its pending task.
 * RegisterHost must run first: with no host, every Show returns a null result at once. The message
 * box helpers build on Show and turn the result into a yes/no answer.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Services.Dialog;

public class FlexibleDialogService
{
    /// <summary>
    /// Guards _host, _contexts and _dialogResults; every read or write of them happens under this
    /// lock.
    /// </summary>
    private readonly object _syncRoot = new();
    /// <summary>
    /// Taken around registering a context and starting its display so that concurrent Show calls
    /// cannot interleave between those two steps. It is always taken before _syncRoot, never after,
    /// so the nested locks keep one order.
    /// </summary>
    private readonly object _showSyncRoot = new();
    /// <summary>
    /// Pending result for each open dialog; an entry is removed exactly once, in CompleteDialog,
    /// which then completes the task.
    /// </summary>
    private readonly Dictionary<FlexibleDialogContext, TaskCompletionSource<SDialogResult?>> _dialogResults = new();
    /// <summary>
    /// Open dialogs in the order they were shown; the last entry is the topmost one that
    /// DialogContext and Cancel act on.
    /// </summary>
    private readonly List<FlexibleDialogContext> _contexts = [];
    /// <summary>
    /// Set by RegisterHost; while null, Show calls return a null result and Cancel does nothing.
    /// </summary>
    private SFlexibleDialog? _host;

    public FlexibleDialogService(CommonLocalizer localizer)
    {
        Localizer = localizer;
    }

    public CommonLocalizer Localizer { get; }

    /// <summary>
    /// Gets the context of the current dialog.
    /// </summary>
    public FlexibleDialogContext? DialogContext
    {
        get
        {
            lock (_syncRoot)
            {
                // The most recently shown dialog that has not completed yet, or null when none is
                // open.
                return _contexts.LastOrDefault();
            }
        }
    }

    /// <summary>
    /// Registers the host component.
    /// </summary>
    /// <param name="host">Host component that will be used to show dialogs</param>
    public void RegisterHost(SFlexibleDialog host)
    {
        lock (_syncRoot)
        {
            // A later call replaces the host; dialogs still open stay in _contexts and are hidden
            // through whichever host their Close delegate captured.
            _host = host;
        }
    }

    /// <summary>
    /// Shows a dialog with value selection. Blank value and text fields select the items
    /// themselves, as for a list of strings.
    /// </summary>
    public Task<SDialogResult?> ShowValueSelection<TItem, TValue>(
        string title,
        IEnumerable<TItem> data,
        TValue? selectedValue = default,
        string valueField = "",
        string textField = "",
        EventCallback<TValue> valueSelected = default,
        EventCallback<string> textSelected = default,
        Action<SDialogOptions>? options = null)
    {
        return Show<SValueSelectionDialog<TItem, TValue>>(parameters =>
        {
            // The sequence is materialized once here, so the dialog gets a fixed list even if the
            // source is lazy.
            parameters.Add(nameof(SValueSelectionDialog<TItem, TValue>.Data), data.ToList());
            // A null selected value is left out, so the component keeps its own default instead of
            // receiving null.
            if (selectedValue is not null)
            {
                parameters.Add(nameof(SValueSelectionDialog<TItem, TValue>.Value), selectedValue);
            }
            parameters.Add(nameof(SValueSelectionDialog<TItem, TValue>.ValueField), valueField);
            parameters.Add(nameof(SValueSelectionDialog<TItem, TValue>.TextField), textField);
            // Callbacks without a delegate are not passed, leaving the component's own default
            // EventCallback untouched.
            if (valueSelected.HasDelegate)
            {
                parameters.Add(nameof(SValueSelectionDialog<TItem, TValue>.ValueSelected), valueSelected);
            }
            if (textSelected.HasDelegate)
            {
                parameters.Add(nameof(SValueSelectionDialog<TItem, TValue>.TextSelected), textSelected);
            }
        }, dialogOptions =>
        {
            dialogOptions.Title = title;
            dialogOptions.HideDefaultFooterButtons = true;
            dialogOptions.FinalClass = "s-value-selection-dialog-content";
            // The caller's options run after the defaults above, so they can override the title,
            // footer or class.
            options?.Invoke(dialogOptions);
        });
    }

    /// <summary>
    /// Shows a dialog with the specified component <typeparamref name="TComponent"/> and options.
    /// </summary>
    /// <typeparam name="TComponent">Component type that will be shown as a dialog content</typeparam>
    /// <param name="parameters">Dialog parameters to pass to the component</param>
    /// <param name="options">Dialog options</param>
    public Task<SDialogResult?> Show<TComponent>(
        Action<SDialogParameters>? parameters = null,
        Action<SDialogOptions>? options = null)
        where TComponent : IComponent
    {
        // The host is read once and captured by the Close and SetResult delegates below, so a
        // later RegisterHost does not change which host hides this dialog.
        var host = GetHost();
        if (host is null)
        {
            return Task.FromResult<SDialogResult?>(null);
        }

        // RunContinuationsAsynchronously keeps the caller's await continuation from running inline
        // inside TrySetResult in CompleteDialog.
        var tcs = new TaskCompletionSource<SDialogResult?>(TaskCreationOptions.RunContinuationsAsynchronously);

        var dialogContext = new FlexibleDialogContext();
        // Data is read before Hide, so the content component is asked for its data while the
        // dialog is still shown. The task is completed last, after the dialog is hidden.
        dialogContext.Close = async () =>
        {
            var result = await BuildResult(dialogContext, null, false);
            await host.Hide(dialogContext);
            CompleteDialog(dialogContext, result);
        };
        dialogContext.SetResult = async button =>
        {
            var result = await BuildResult(dialogContext, button as SDialogButton, false);
            await host.Hide(dialogContext);
            CompleteDialog(dialogContext, result);
        };

        var fragment = new RenderFragment(builder =>
        {
            builder.OpenComponent<TComponent>(0);
            var dialogParameters = new SDialogParameters();
            // The parameter setup runs inside the fragment, so it runs again on every render of
            // this content, not just once.
            parameters?.Invoke(dialogParameters);
            // Only public properties marked with ParameterAttribute are set, and only when TryGet
            // finds a value of a matching type. Other entries in the parameter collection are
            // ignored.
            foreach (var prop in typeof(TComponent).GetProperties().Where(p => p.IsDefined(typeof(ParameterAttribute), inherit: true)))
            {
                if (dialogParameters.TryGet(prop.Name, prop.PropertyType, out var value))
                {
                    builder.AddAttribute(sequence: 1, name: prop.Name, value: value);
                }
            }
            // Stores the rendered instance both as ComponentInstance and as entry 0 of the
            // instance list; BuildResult looks in both for a data provider.
            builder.AddComponentReferenceCapture(2, instance =>
            {
                dialogContext.ComponentInstance = instance;
                dialogContext.SetComponentInstance(0, instance);
            });
            builder.CloseComponent();
        });

        lock (_showSyncRoot)
        {
            lock (_syncRoot)
            {
                // The context is registered before display starts, so DialogContext and Cancel
                // already see the dialog while the host is rendering it.
                _contexts.Add(dialogContext);
                _dialogResults[dialogContext] = tcs;
            }

            // The display task is discarded. The caller awaits tcs.Task, which completes only when
            // CompleteDialog runs, not when host.Show finishes.
            _ = ShowInternal(new RenderFragment(builder =>
            {
                builder.OpenComponent<RenderFragmentWrapper>(0);
                builder.AddAttribute(1, nameof(RenderFragmentWrapper.Content), fragment);
                // The raw setup delegates are also passed to the wrapper alongside the built
                // fragment.
                builder.AddAttribute(2, nameof(RenderFragmentWrapper.ParametersSetup), parameters);
                builder.AddAttribute(3, nameof(RenderFragmentWrapper.OptionsSetup), options);
                builder.AddAttribute(4, nameof(RenderFragmentWrapper.Context), dialogContext);
                builder.AddComponentReferenceCapture(5, instance =>
                {
                    // Keeps a reference to the wrapper on the context once it has rendered.
                    dialogContext.RenderFragmentWrapper = instance as RenderFragmentWrapper;
                });
                builder.CloseComponent();
            }), dialogContext);
        }

        return tcs.Task;
    }

    /// <summary>
    /// Shows several components stacked in one dialog, each in its own section. The data provider
    /// used for the result is the last section that implements IComponentDataProvider.
    /// </summary>
    public Task<SDialogResult?> Show(
        Action<FlexibleDialogContentCollection> contentsSetup,
        Action<SDialogOptions>? options = null)
    {
        var host = GetHost();
        if (host is null)
        {
            return Task.FromResult<SDialogResult?>(null);
        }

        var contents = new FlexibleDialogContentCollection();
        contentsSetup(contents);
        // A dialog without content is rejected before anything is registered, so no context or
        // pending task is left behind.
        if (contents.Contents.Count is 0)
        {
            throw new ArgumentException("At least one dialog content component is required.", nameof(contentsSetup));
        }

        var tcs = new TaskCompletionSource<SDialogResult?>(TaskCreationOptions.RunContinuationsAsynchronously);

        var dialogContext = new FlexibleDialogContext
        {
            UsesContentSections = true
        };
        dialogContext.Close = async () =>
        {
            var result = await BuildResult(dialogContext, null, false);
            await host.Hide(dialogContext);
            CompleteDialog(dialogContext, result);
        };
        dialogContext.SetResult = async button =>
        {
            var result = await BuildResult(dialogContext, button as SDialogButton, false);
            await host.Hide(dialogContext);
            CompleteDialog(dialogContext, result);
        };

        var fragment = new RenderFragment(builder =>
        {
            // The sequence counter keeps growing across loop iterations, so each section's div,
            // component and attributes get distinct sequence numbers. For example, two sections
            // with one parameter each use 0 to 4 and 5 to 9.
            var sequence = 0;
            for (var index = 0; index < contents.Contents.Count; index++)
            {
                var content = contents.Contents[index];
                // A per-iteration copy for the capture callback below. Capturing the shared
                // for-loop variable would make every callback see its final value, which equals
                // Count.
                var componentIndex = index;
                var parameters = new SDialogParameters();
                // Each section's setup is invoked on every render, into a fresh parameter
                // collection.
                content.ParametersSetup?.Invoke(parameters);

                builder.OpenElement(sequence++, "div");
                builder.AddAttribute(sequence++, "class", "flexible-dialog-content-section");
                builder.OpenComponent(sequence++, content.ComponentType);
                foreach (var prop in content.ComponentType.GetProperties().Where(property => property.IsDefined(typeof(ParameterAttribute), inherit: true)))
                {
                    if (parameters.TryGet(prop.Name, prop.PropertyType, out var value))
                    {
                        builder.AddAttribute(sequence++, prop.Name, value);
                    }
                }
                builder.AddComponentReferenceCapture(sequence++, instance =>
                {
                    // Records the instance under its section index; ComponentInstance is not set
                    // in this overload.
                    dialogContext.SetComponentInstance(componentIndex, instance);
                });
                builder.CloseComponent();
                builder.CloseElement();
            }
        });

        lock (_showSyncRoot)
        {
            lock (_syncRoot)
            {
                _contexts.Add(dialogContext);
                _dialogResults[dialogContext] = tcs;
            }

            _ = ShowInternal(new RenderFragment(builder =>
            {
                builder.OpenComponent<RenderFragmentWrapper>(0);
                builder.AddAttribute(1, nameof(RenderFragmentWrapper.Content), fragment);
                // No ParametersSetup is passed to the wrapper here, because parameters are set per
                // section above.
                builder.AddAttribute(2, nameof(RenderFragmentWrapper.OptionsSetup), options);
                builder.AddAttribute(3, nameof(RenderFragmentWrapper.Context), dialogContext);
                builder.AddComponentReferenceCapture(4, instance =>
                {
                    dialogContext.RenderFragmentWrapper = instance as RenderFragmentWrapper;
                });
                builder.CloseComponent();
            }), dialogContext);
        }

        return tcs.Task;
    }

    /// <summary>
    /// Shows a dialog with the specified component <typeparamref name="TComponent"/> and options for <typeparamref name="TViewModel"/>.
    /// </summary>
    /// <typeparam name="TComponent">Component type that will be shown as a dialog content</typeparam>
    /// <typeparam name="TViewModel">View model</typeparam>
    /// <param name="viewModel">View model</param>
    /// <param name="parameters">Dialog parameters to pass to the component</param>
    public Task<SDialogResult?> Show<TComponent, TViewModel>(
        TViewModel viewModel,
        Action<SDialogParameters>? parameters = null)
        where TComponent : IComponent
        where TViewModel : DialogViewModelBase
    {
        var host = GetHost();
        if (host is null)
        {
            return Task.FromResult<SDialogResult?>(null);
        }

        var tcs = new TaskCompletionSource<SDialogResult?>(TaskCreationOptions.RunContinuationsAsynchronously);

        var dialogContext = new FlexibleDialogContext
        {
            GetDialogStep = () => viewModel.Step,
            OnBackPressed = viewModel.Back
        };
        dialogContext.Close = async () =>
        {
            var result = await BuildResult(dialogContext, null, false);
            await host.Hide(dialogContext);
            CompleteDialog(dialogContext, result);
        };
        dialogContext.SetResult = async button =>
        {
            var result = await BuildResult(dialogContext, button as SDialogButton, false);
            await host.Hide(dialogContext);
            CompleteDialog(dialogContext, result);
        };

        var fragment = new RenderFragment(builder =>
        {
            builder.OpenComponent<TComponent>(0);
            var dialogParameters = new SDialogParameters();
            parameters?.Invoke(dialogParameters);
            // The view model is added after the caller's setup under the key "viewModel". It
            // reaches the component only if a parameter property matches that name under TryGet's
            // lookup.
            dialogParameters.Add("viewModel", viewModel);
            foreach (var prop in typeof(TComponent).GetProperties().Where(p => p.IsDefined(typeof(ParameterAttribute), inherit: true)))
            {
                if (dialogParameters.TryGet(prop.Name, prop.PropertyType, out var value))
                {
                    builder.AddAttribute(sequence: 1, name: prop.Name, value: value);
                }
            }
            builder.AddComponentReferenceCapture(2, instance =>
            {
                dialogContext.ComponentInstance = instance;
                dialogContext.SetComponentInstance(0, instance);
            });
            builder.CloseComponent();
        });

        lock (_showSyncRoot)
        {
            lock (_syncRoot)
            {
                _contexts.Add(dialogContext);
                _dialogResults[dialogContext] = tcs;
            }

            _ = ShowInternal(new RenderFragment(builder =>
            {
                builder.OpenComponent<RenderFragmentWrapper>(0);
                builder.AddAttribute(1, nameof(RenderFragmentWrapper.Content), fragment);
                // Only Content and Context are passed; this overload takes no dialog options, so
                // the wrapper gets no OptionsSetup.
                builder.AddAttribute(4, nameof(RenderFragmentWrapper.Context), dialogContext);
                builder.AddComponentReferenceCapture(5, instance =>
                {
                    dialogContext.RenderFragmentWrapper = instance as RenderFragmentWrapper;
                    // Binding happens when the wrapper instance is captured. Option changes pushed
                    // by the view model are forwarded to the context's UpdateOptions, and are
                    // dropped while that delegate is null.
                    viewModel.Bind(opts => dialogContext.UpdateOptions?.Invoke(opts));
                });
                builder.CloseComponent();
            }), dialogContext);
        }

        return tcs.Task;
    }

    /// <summary>
    /// Fills message box options from plain arguments. A null or empty button text removes that
    /// button instead of showing it blank. For example, noText null calls IgnoreNoButton and
    /// btnNoSetup is never invoked.
    /// </summary>
    private static void SetupMessageBoxOptions(
        string title,
        string? message,
        MarkupString? markupMessage,
        string? yesText,
        string? noText,
        string? cancelText,
        Action<SDialogButton>? btnYesSetup,
        Action<SDialogButton>? btnNoSetup,
        Action<SDialogButton>? btnCancelSetup,
        Action<SMessageBoxOptions>? messageBoxOptions,
        SMessageBoxOptions options)
    {
        options.Title = title;
        // Null text leaves any message already on the options as it is.
        if (message is not null)
        {
            options.Message = message;
        }
        if (markupMessage is not null)
        {
            options.MarkupMessage = markupMessage;
        }
        if (!string.IsNullOrEmpty(yesText))
        {
            options.SetupYesButton(btn =>
            {
                btn.Text = yesText;
                // The caller's button setup runs after the text is assigned, so it can also change
                // the text.
                btnYesSetup?.Invoke(btn);
            });
        }
        else
        {
            options.IgnoreYesButton();
        }
        if (!string.IsNullOrEmpty(noText))
        {
            options.SetupNoButton(btn =>
            {
                btn.Text = noText;
                btnNoSetup?.Invoke(btn);
            });
        }
        else
        {
            options.IgnoreNoButton();
        }
        if (!string.IsNullOrEmpty(cancelText))
        {
            options.SetupCancelButton(btn =>
            {
                btn.Text = cancelText;
                btnCancelSetup?.Invoke(btn);
            });
        }
        else
        {
            options.IgnoreCancelButton();
        }
        // Runs last, so the caller's message box setup can override the title, message and buttons
        // set above.
        messageBoxOptions?.Invoke(options);
    }

    /// <summary>
    /// Shows a message box dialog with specified texts for buttons <c>Yes</c>, <c>No</c> and <c>Cancel</c> buttons.
    /// </summary>
    /// <param name="title">Message box title.</param>
    /// <param name="message">Text message.</param>
    /// <param name="yesText">Text to be displayed on the <c>Yes</c> button. When <see langword="null" />, button <c>Yes</c> will not be displayed.</param>
    /// <param name="noText">Text to be displayed on the <c>No</c> button. When <see langword="null" />, button <c>No</c> will not be displayed.</param>
    /// <param name="cancelText">Text to be displayed on the <c>Cancel</c> button. When <see langword="null" />, button <c>Cancel</c> will not be displayed.</param>
    /// <param name="btnYesSetup"><c>Yes</c> button setup function.</param>
    /// <param name="btnNoSetup"><c>No</c> button setup function.</param>
    /// <param name="btnCancelSetup"><c>Cancel</c> button setup function.</param>
    /// <param name="messageBoxOptions">Message box options setup function.</param>
    /// <param name="dialogOptions">Dialog options setup function.</param>
    public async Task<bool?> ShowMessageBox(
        string title,
        string message,
        string yesText = "OK",
        string? noText = default,
        string? cancelText = default,
        Action<SDialogButton>? btnYesSetup = default,
        Action<SDialogButton>? btnNoSetup = default,
        Action<SDialogButton>? btnCancelSetup = default,
        Action<SMessageBoxOptions>? messageBoxOptions = default,
        Action<SDialogOptions>? dialogOptions = default)
    {
        // yesText defaults to "OK"; passing null or an empty string leaves the dialog without a
        // Yes button.
        var result = await ShowMessageBox(options =>
        {
            SetupMessageBoxOptions(
                title,
                message,
                markupMessage: default,
                yesText,
                noText,
                cancelText,
                btnYesSetup,
                btnNoSetup,
                btnCancelSetup,
                messageBoxOptions,
                options);
        }, dialogOptions);
        // True only when a Yes, Ok or Confirm button closed the dialog. Any other button, closing
        // without a button, or having no host gives false.
        return IsPositiveMessageBoxResult(result);
    }

    /// <inheritdoc cref="ShowMessageBox(string, string, string, string?, string?, Action{SDialogButton}?, Action{SDialogButton}?, Action{SDialogButton}?, Action{SMessageBoxOptions}?, Action{SDialogOptions}?)" />
    public async Task<bool?> ShowMessageBox(
        string title,
        MarkupString markupMessage,
        string yesText = "OK",
        string? noText = default,
        string? cancelText = default,
        Action<SDialogButton>? btnYesSetup = default,
        Action<SDialogButton>? btnNoSetup = default,
        Action<SDialogButton>? btnCancelSetup = default,
        Action<SMessageBoxOptions>? messageBoxOptions = default,
        Action<SDialogOptions>? dialogOptions = default)
    {
        var result = await ShowMessageBox(options =>
        {
            SetupMessageBoxOptions(
                title,
                message: null,
                markupMessage,
                yesText,
                noText,
                cancelText,
                btnYesSetup,
                btnNoSetup,
                btnCancelSetup,
                messageBoxOptions,
                options);
        }, dialogOptions);
        return IsPositiveMessageBoxResult(result);
    }

    /// <summary>
    /// Shows a message box dialog with <c>Yes</c> and <c>No</c> buttons.
    /// </summary>
    /// <inheritdoc cref="ShowMessageBox(string, string, string, string?, string?, Action{SDialogButton}?, Action{SDialogButton}?, Action{SDialogButton}?, Action{SMessageBoxOptions}?, Action{SDialogOptions}?)" />
    public async Task<bool?> ShowYesNoMessageBox(
        string title,
        string message,
        Action<SDialogButton>? btnYesSetup = default,
        Action<SDialogButton>? btnNoSetup = default,
        Action<SMessageBoxOptions>? messageBoxOptions = default,
        Action<SDialogOptions>? dialogOptions = default)
    {
        var result = await ShowMessageBox(options =>
        {
            SetupMessageBoxOptions(
                title,
                message,
                markupMessage: default,
                Localizer?.GetButtonsbtnYes() ?? "Da",
                Localizer?.GetButtonsbtnNo() ?? "Ne",
                cancelText: null,
                btnYesSetup,
                btnNoSetup,
                btnCancelSetup: null,
                messageBoxOptions,
                options);
        }, dialogOptions);
        return IsPositiveMessageBoxResult(result);
    }

    /// <inheritdoc cref="ShowYesNoMessageBox(string, string, Action{SDialogButton}?, Action{SDialogButton}?, Action{SMessageBoxOptions}?, Action{SDialogOptions}?)" />
    public async Task<bool?> ShowYesNoMessageBox(
        string title,
        MarkupString markupMessage,
        Action<SDialogButton>? btnYesSetup = default,
        Action<SDialogButton>? btnNoSetup = default,
        Action<SMessageBoxOptions>? messageBoxOptions = default,
        Action<SDialogOptions>? dialogOptions = default)
    {
        var result = await ShowMessageBox(options =>
        {
            SetupMessageBoxOptions(
                title,
                message: null,
                markupMessage,
                Localizer?.GetButtonsbtnYes() ?? "Da",
                Localizer?.GetButtonsbtnNo() ?? "Ne",
                cancelText: null,
                btnYesSetup,
                btnNoSetup,
                btnCancelSetup: null,
                messageBoxOptions,
                options);
        }, dialogOptions);
        return IsPositiveMessageBoxResult(result);
    }

    /// <summary>
    /// Shows a message box dialog with <c>Confirm</c> and <c>Cancel</c> buttons.
    /// </summary>
    /// <inheritdoc cref="ShowMessageBox(string, string, string, string?, string?, Action{SDialogButton}?, Action{SDialogButton}?, Action{SDialogButton}?, Action{SMessageBoxOptions}?, Action{SDialogOptions}?)" />
    public async Task<bool?> ShowConfirmCancelMessageBox(
        string title,
        string message,
        Action<SDialogButton>? btnYesSetup = default,
        Action<SDialogButton>? btnCancelSetup = default,
        Action<SMessageBoxOptions>? messageBoxOptions = default,
        Action<SDialogOptions>? dialogOptions = default)
    {
        var result = await ShowMessageBox(options =>
        {
            SetupMessageBoxOptions(
                title,
                message,
                markupMessage: default,
                Localizer?.GetButtonsbtnConfirm() ?? "Potrdi",
                noText: null,
                Localizer?.GetButtonsbtnCancel() ?? "Prekliči",
                btnYesSetup,
                btnNoSetup: null,
                btnCancelSetup,
                messageBoxOptions,
                options);
        }, dialogOptions);
        return IsPositiveMessageBoxResult(result);
    }

    /// <inheritdoc cref="ShowConfirmCancelMessageBox(string, string, Action{SDialogButton}?, Action{SDialogButton}?, Action{SMessageBoxOptions}?, Action{SDialogOptions}?)" />
    public async Task<bool?> ShowConfirmCancelMessageBox(
        string title,
        MarkupString markupMessage,
        Action<SDialogButton>? btnYesSetup = default,
        Action<SDialogButton>? btnCancelSetup = default,
        Action<SMessageBoxOptions>? messageBoxOptions = default,
        Action<SDialogOptions>? dialogOptions = default)
    {
        var result = await ShowMessageBox(options =>
        {
            SetupMessageBoxOptions(
                title,
                message: null,
                markupMessage,
                Localizer?.GetButtonsbtnConfirm() ?? "Potrdi",
                noText: null,
                Localizer?.GetButtonsbtnCancel() ?? "Prekliči",
                btnYesSetup,
                btnNoSetup: null,
                btnCancelSetup,
                messageBoxOptions,
                options);
        }, dialogOptions);
        return IsPositiveMessageBoxResult(result);
    }

    /// <summary>
    /// Shows a message box dialog options that allows setting up <c>Yes</c>, <c>No</c> and <c>Cancel</c> buttons and their actions according to the need.
    /// </summary>
    /// <param name="mboxOptionsSetup">Message box options setup function.</param>
    /// <param name="dialogOptionsSetup">Dialog options setup function.</param>
    public async Task<SDialogResult?> ShowMessageBox(Action<SMessageBoxOptions> mboxOptionsSetup, Action<SDialogOptions>? dialogOptionsSetup = default)
    {
        // The message box setup runs once, before the dialog is shown; the lambdas below only read
        // the finished options.
        var messageOptions = new SMessageBoxOptions();
        mboxOptionsSetup?.Invoke(messageOptions);
        var dialogResult = await Show<SMessageBoxContainer>(
            parameters =>
            {
                // Only non-empty content is passed to the container, so an empty message string is
                // treated like no message.
                if (!string.IsNullOrEmpty(messageOptions.Message))
                {
                    parameters.Add(nameof(SMessageBoxContainer.Message), messageOptions.Message);
                }
                if (messageOptions.MarkupMessage is not null)
                {
                    parameters.Add(nameof(SMessageBoxContainer.MarkupMessage), messageOptions.MarkupMessage.Value);
                }
                if (messageOptions.MessageContent is not null)
                {
                    parameters.Add(nameof(SMessageBoxContainer.MessageContent), messageOptions.MessageContent);
                }
            },
            options =>
            {
                options.Title = messageOptions.Title ?? string.Empty;
                // The header is shown only when there is a title. A null title still becomes an
                // empty string for Title.
                options.Header = !string.IsNullOrEmpty(messageOptions.Title);
                options.CloseButton = false;
                options.FooterBottomBorderRounded = true;
                options.UseFooterBackgroundShading = true;
                options.UseHeaderBackgroundShading = true;
                options.ShowContentBorder = false;
                // Footer buttons are added in a fixed order: Yes, No, Cancel, then any extra
                // buttons in their list order.
                if (messageOptions.YesButton is not null)
                {
                    options.AddCustomFooterButton(messageOptions.YesButton);
                }
                if (messageOptions.NoButton is not null)
                {
                    options.AddCustomFooterButton(messageOptions.NoButton);
                }
                if (messageOptions.CancelButton is not null)
                {
                    options.AddCustomFooterButton(messageOptions.CancelButton);
                }
                foreach (var extraBtn in messageOptions.ExtraButtons)
                {
                    options.AddCustomFooterButton(extraBtn);
                }
                // The caller's dialog setup runs after these defaults and can override them, for
                // example to turn the close button back on.
                dialogOptionsSetup?.Invoke(options);
            });

        // Show returns null when no host is registered; that case is reported as a cancelled
        // result, so callers always get a non-null value.
        return dialogResult ?? SDialogResult.Cancel();
    }

    /// <summary>
    /// For example, a result from the No button gives false because its id is not in the list, and
    /// a cancelled result gives false whatever its button.
    /// </summary>
    private static bool IsPositiveMessageBoxResult(SDialogResult res)
    {
        return !res.Cancelled && res.BtnId is not null &&
        (
            res.BtnId.ButtonId == SDialogButtonId.btnYes ||
            res.BtnId.ButtonId == SDialogButtonId.btnOk ||
            res.BtnId.ButtonId == SDialogButtonId.btnConfirm
        );
    }

    private static async Task<SDialogResult> BuildResult(
        FlexibleDialogContext context,
        SDialogButton? button,
        bool cancelled)
    {
        object? data = null;
        Type? dataType = null;
        // Prefers the last IComponentDataProvider in the instance list and falls back to
        // ComponentInstance. For example, with two sections where only the first implements the
        // interface, the first section's data is returned.
        var provider = context.ComponentInstances
            .OfType<IComponentDataProvider>()
            .LastOrDefault() ?? context.ComponentInstance as IComponentDataProvider;
        // Cancelled results or a missing provider leave data and its type null.
        if (!cancelled && provider is not null)
        {
            data = await provider.GetComponentData();
            // The runtime type of the returned data is recorded, not the declared type, and it
            // stays null when the provider returns null.
            dataType = data?.GetType();
        }
        return new SDialogResult(data, dataType, cancelled, button);
    }

    /// <summary>
    /// Cancels the dialog.
    /// </summary>
    public async Task Cancel()
    {
        // Cancels only the topmost dialog, and does not ask its component for data.
        var host = GetHost();
        var dialogContext = DialogContext;
        // With no host or no open dialog there is nothing to cancel, and the call returns without
        // effect.
        if (host is null || dialogContext is null)
        {
            return;
        }

        await host.Hide(dialogContext);
        CompleteDialog(dialogContext, SDialogResult.Cancel());
    }

    private Task ShowInternal(RenderFragment content, FlexibleDialogContext dialogContext)
    {
        // The host is read again here rather than passed in; under _showSyncRoot this is a nested
        // lock on _syncRoot by the same thread.
        var host = GetHost();
        if (host is null)
        {
            return Task.CompletedTask;
        }
        return host.Show(content, dialogContext);
    }

    private void CompleteDialog(FlexibleDialogContext dialogContext, SDialogResult result)
    {
        // Removal happens under the lock, and the task is completed after the lock is released. A
        // second completion of the same dialog finds no entry, leaves tcs null and does nothing.
        TaskCompletionSource<SDialogResult?>? tcs = null;
        lock (_syncRoot)
        {
            _contexts.Remove(dialogContext);
            _dialogResults.Remove(dialogContext, out tcs);
        }
        // TrySetResult also tolerates a task that is already completed, so this never throws on a
        // repeated result.
        tcs?.TrySetResult(result);
    }

    private SFlexibleDialog? GetHost()
    {
        lock (_syncRoot)
        {
            // The lock gives a consistent read of the field that RegisterHost may be replacing on
            // another thread.
            return _host;
        }
    }
}
