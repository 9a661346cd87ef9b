/*
 * Opens a language-selection dialog and reports the chosen culture to the caller. ChangeLanguage
 * shows CultureSelectorContent with Confirm and Cancel buttons. Once the dialog is shown, each
 * pick in the content retitles the dialog and relabels its buttons in the picked language. To do
 * this, the shared localizer factory is briefly pointed at that culture and then reset. If the
 * dialog closes by Confirm with a successful string result, OnLanguageSelected receives that
 * result's data.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.UI.Services.Dialog.Model;
using Microsoft.AspNetCore.Components;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.UI.Shared.Components.CultureSelector;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Common.Localization.Services;
using System;

namespace miteRen.Common.UI.Services.CultureSelector;

public class CultureSelectorDialogService(ISDialogService dialogService, 
                                          CommonLocalizer loc,
                                          IZenmerexStringLocalizerFactory localizerFactory)
{
    public ISDialogService DialogService { get; } = dialogService;
    public CommonLocalizer Loc { get; } = loc;
    public IZenmerexStringLocalizerFactory LocalizerFactory { get; } = localizerFactory;
    public EventCallback<string> OnLanguageSelected { get; set; }

    public async Task ChangeLanguage()
    {
        var dialog = DialogService.Show<CultureSelectorContent>(Loc.GetCultureSelectorChangeLanguage(),
                                                                null,
                                                                o =>
                                                                {
                                                                    o.MinWidth = "240px";
                                                                    o.AddConfirmCancelButton();
                                                                });
                                                            
        // The selection hook is attached in OnShow, where DialogContentInstance is read; if the
        // content is not a CultureSelectorContent, no preview is wired.
        dialog.OnShow = () =>
        {
            if (dialog.DialogContentInstance is CultureSelectorContent contentViewModel)
            {
                contentViewModel.SelectedLanguageChanged = (val) =>
                {
                    if (string.IsNullOrEmpty(val))
                        return;

                    if (LocalizerFactory is null)
                        return;

                    // SetParams switches the factory to the picked culture only long enough to
                    // build a localizer for it. Every exit below, including the null check, the
                    // finally and the rethrowing catch, passes null to SetParams afterwards, so
                    // the factory does not stay on the previewed culture.
                    LocalizerFactory?.SetParams(val);
                    try
                    {
                        var newLoc = new CommonLocalizer(new JsonStringLocalizer<CommonTempLocalizationLoader>(LocalizerFactory));

                        if (newLoc is null)
                        {
                            LocalizerFactory?.SetParams(null);
                            return;
                        }

                        try
                        {
                            // Only the Confirm and Cancel texts and the title are relabelled;
                            // Refresh then redraws the dialog with them.
                            dialog.DialogInstance?.DialogButtons.Where(f => f.ButtonId == SDialogButtonId.btnConfirm).FirstOrDefault()?.Text = newLoc.GetButtonsbtnConfirm();
                            dialog.DialogInstance?.DialogButtons.Where(f => f.ButtonId == SDialogButtonId.btnCancel).FirstOrDefault()?.Text = newLoc.GetButtonsbtnCancel();
                            dialog.DialogInstance?.SetTitle(newLoc.GetCultureSelectorChangeLanguage());
                            dialog.DialogInstance?.Refresh();
                        }
                        finally
                        {
                            LocalizerFactory?.SetParams(null);
                        }
                    }
                    catch (Exception)
                    {
                        LocalizerFactory?.SetParams(null);
                        throw;
                    }
                };
            }
        };

        SDialogResult dResult = await dialog.Result;
        // A cancelled dialog, a close without a button, or any button other than Confirm ends here
        // with no callback.
        if (!dResult.Cancelled && dResult.BtnId is not null && dResult.BtnId.ButtonId == SDialogButtonId.btnConfirm)
        {
            // Data must be an IResult<string>; a failed result or any other data type is ignored.
            if (dResult.Data is IResult<string> result && result.Succeeded)
            {
                await OnLanguageSelected.InvokeAsync(result.Data);
            }
        }
    }
}
