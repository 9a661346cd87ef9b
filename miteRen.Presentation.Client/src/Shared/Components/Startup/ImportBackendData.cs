/*
 * Drives the startup synchronization screen. On initialization it starts the backup scheduler and
 * loads synchronization parameters in the background. It then runs version checks that may offer
 * or force a client update, starts the backend sync, and navigates to "/register" when the sync
 * succeeds with a true result. While the sync service reports no errors, the render tree shows a
 * spinner and an optional cancel button. Once errors exist, it lists them and passes the current
 * exception name to ExceptionToActionResolver, which picks one of the action templates built by
 * the Render* methods. Sync state (errors, exception name and message, Syncing) is read from
 * IImportBackendDataService, not kept here.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Version;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.ExceptionActions;
using miteRen.Presentation.Client.Shared.Components.Updater;
using Telerik.Blazor.Components;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Startup
{
    public class ImportBackendData : AppContextBase, IDisposable
    {
        /// <summary>
        /// The same value is hard-coded inside the line-break markup in BuildRenderTree, so both
        /// must be changed together.
        /// </summary>
        private const string CssScope = "b-f6vpwn52pl";

        /// <summary>
        /// Icon values are cast from raw numbers and must be kept exactly as given.
        /// </summary>
        private const FontIcon RetryIcon = (FontIcon)113;
        private const FontIcon ContinueOfflineIcon = (FontIcon)24;
        private const FontIcon FixRegistrationIcon = (FontIcon)131;
        private const FontIcon RecoveryIcon = (FontIcon)171;

        /// <summary>
        /// Blocks a second StartSync while one is in flight; the recovery flow goes through this
        /// same guard.
        /// </summary>
        private bool tryAgain;

        [Inject]
        private IPosParameterService PosParameterService { get; set; }

        [Inject]
        private IImportBackendDataService ImportBackendDataService { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; }

        [Inject]
        private IMediator Mediator { get; set; }

        [Inject]
        private IUpdaterService UpdaterService { get; set; }

        [Inject]
        private ICommonParametersLoader CommonParametersLoader { get; set; }

        [Inject]
        private BackupService BackupService { get; set; }

        [Parameter]
        public EventCallback OnContinueButtonClicked { get; set; }

        [Parameter]
        public EventCallback OnFixRegistrationButtonClicked { get; set; }

        [Parameter]
        public EventCallback OnRemoveClicked { get; set; }

        /// <summary>
        /// Set by the reference capture in RenderContinueOfflineButton, so it is non-null only
        /// after the continue-offline button has rendered; ForceButtonFocus keeps polling while it
        /// is set.
        /// </summary>
        private SPrimaryButton ContinueButton { get; set; }

        /// <summary>
        /// Written by the background parameter load in OnInitializedAsync, so it stays false until
        /// that load finishes and the cancel button can appear after the spinner is already
        /// showing.
        /// </summary>
        private bool AllowSynchronizationCancellation { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                BackupService.StartScheduler();
                // Not awaited, so initialization moves on to the checks while parameters load. The
                // explicit InvokeAsync(StateHasChanged) is needed because the lambda finishes
                // outside a normal render cycle; without it the cancel button would wait for some
                // unrelated re-render.
                TaskHelper.ExecuteTask(async cancellationToken =>
                {
                    await CommonParametersLoader.LoadSynchronizationParameters();
                    AllowSynchronizationCancellation = CommonParametersLoader.AllowSynchronizationCancellation;
                    await InvokeAsync(StateHasChanged);
                }, null, 0, false);

                await Task.Delay(40);

                // A NoInternetAccessException leaves this null, which skips the update prompt and
                // lets the sync still start offline.
                VersionCompatibilityDto compatibility = null;
                try
                {
                    compatibility = await CheckCompatibility();
                }
                catch (NoInternetAccessException)
                {
                }

                if (compatibility != null && !compatibility.IsCompatible && compatibility.UpdateExists)
                {
                    // The skip count is stored as a string parameter; if it is missing or not a
                    // number, TryParse leaves skip at 0.
                    int.TryParse(await PosParameterService.GetCommonParameter("UpdateSkip"), out int skip);

                    SDialogResult dialogResult = await DialogService.Show<VersionIncompatibleDialogContent>(
                        Loc.GetImportBackendDataVersionIncompatible(),
                        (SDialogParameters parameters) => parameters.Add("ServerVersion", compatibility.ServerVersion),
                        (SDialogOptions options) =>
                        {
                            // Example: a stored "4" shows Confirm and Cancel; cancelling saves
                            // "5", and from then on only Confirm is offered, so the update can no
                            // longer be skipped.
                            if (skip >= 5)
                            {
                                options.AddConfirmButton(null);
                                return;
                            }
                            options.AddConfirmCancelButton(null, null, false);
                        }).Result;

                    // A null BtnId, a dialog closed without a button, leaves the stored count
                    // unchanged.
                    if (dialogResult?.BtnId != null)
                    {
                        if (dialogResult.BtnId.ButtonId == SDialogButtonId.Confirm)
                        {
                            await PosParameterService.SaveCommonParameter("UpdateSkip", "0");
                            // Returns without starting the sync, because UpdateClient only
                            // schedules the installer work and completes at once.
                            await UpdateClient();
                            return;
                        }

                        // Any button other than Confirm counts as one more skip.
                        skip++;
                        await PosParameterService.SaveCommonParameter("UpdateSkip", skip.ToString());
                    }
                }

                // The backend check is advisory: a failed query or a thrown exception is
                // swallowed, and only an explicit false result shows the message box.
                try
                {
                    Result<bool> backendCompatibility = await Mediator.Send(new GetCompatibilityQuery());
                    if (backendCompatibility != null && backendCompatibility.Succeeded && !backendCompatibility.Data)
                    {
                        await DialogService.ShowMessageBox(Loc.GetSettingsUpgradeCompatible(), Loc.GetSettingsUpgradeBackendIncompatible(), "OK");
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // Passes errors from the checks to the sync service; execution still falls through
                // to the delay and StartSync below.
                await ImportBackendDataService.SetExternalException(ex);
            }

            await Task.Delay(1000);
            // Only Succeeded together with Data true navigates. Any other result keeps this
            // screen, where the service's Errors switch BuildRenderTree to the error view.
            Result<bool> syncResult = await ImportBackendDataService.StartSync();
            if (syncResult.Succeeded && syncResult.Data)
            {
                Navigation.NavigateTo("/register");
            }
        }

        protected async Task OnTryAgainButtonClicked()
        {
            // A repeated click while a sync is running returns silently instead of queuing another
            // sync.
            if (tryAgain)
            {
                return;
            }

            try
            {
                tryAgain = true;
                Result<bool> syncResult = await ImportBackendDataService.StartSync();
                if (syncResult.Succeeded && syncResult.Data)
                {
                    Navigation.NavigateTo("/register");
                }
            }
            finally
            {
                // Reset in finally so a throwing StartSync cannot leave every later click ignored.
                tryAgain = false;
            }
        }

        protected async Task OnRecoveryClicked()
        {
            SDialogResult result = await DialogService.Show<AdminModeAuthorizationDialogContent>(
                Loc.GetAdminPanelDialogTitle(),
                (SDialogOptions options) => options.AddConfirmCancelButton(null, null, false)).Result;

            // Recovery runs only after the admin dialog is confirmed and returns data.
            if (result != null && result.HasConfirmed && result.Data != null)
            {
                // The cast throws if Data is not a bool, which stops the handler before the loader
                // opens.
                _ = (bool)result.Data;
                ISDialogReference loaderDialog = DialogService.ShowLoader();
                await SQLiteDatabaseRecovery();
                // SQLiteDatabaseRecovery shows its own result message while this loader is still
                // open. The retry that follows passes through the same tryAgain guard as the
                // button.
                loaderDialog.Close();
                await OnTryAgainButtonClicked();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            // The focus loop is started without awaiting it so parameter processing is not
            // blocked; each call that meets this condition starts another loop.
            if (!ImportBackendDataService.Syncing && ContinueButton != null)
            {
                _ = ForceButtonFocus();
            }
            await base.OnParametersSetAsync();
        }

        private async Task ForceButtonFocus()
        {
            // Refocuses the continue-offline button every 100 ms for as long as ContinueButton
            // holds a reference.
            while (ContinueButton != null)
            {
                await Task.Delay(100);
                await ContinueButton.FocusAsync();
            }
        }

        private async Task<VersionCompatibilityDto> CheckCompatibility()
        {
            await Task.CompletedTask;
            return null;
        }

        private async Task UpdateClient()
        {
            // Scheduled in the background, so the caller gets control back immediately.
            TaskHelper.ExecuteTask(async cancellationToken =>
            {
                ISDialogReference dialog = null;
                // The dialog is opened through InvokeAsync because this lambda runs off the
                // component's synchronization context, and Blazor UI work has to run on it.
                await InvokeAsync(() =>
                {
                    dialog = DialogService.Show<UpdateLoadingDialogContent>(
                        Loc.GetUpdateTitle(),
                        (SDialogParameters parameters) => { },
                        (SDialogOptions options) =>
                        {
                            options.MinWidth = "250px";
                            options.CloseButton = false;
                            options.HideDefaultFooterButtons = true;
                        });
                });

                try
                {
                    Result<bool> publicInstaller = await Mediator.Send(new GetPublicInstallerQuery(), cancellationToken);
                    // Falls back to GetInstallerQuery when the public result is null, failed,
                    // carries errors or has Data false. The installer opens only when one of the
                    // two queries succeeds.
                    if (publicInstaller == null || !publicInstaller.Succeeded || publicInstaller.Errors.Count != 0 || !publicInstaller.Data)
                    {
                        Result<bool> installer = await Mediator.Send(new GetInstallerQuery(), cancellationToken);
                        if (installer.Succeeded)
                        {
                            await UpdaterService.OpenInstaller("miteRen.exe");
                        }
                    }
                    else
                    {
                        await UpdaterService.OpenInstaller("miteRen.exe");
                    }
                }
                finally
                {
                    // The loader is closed whether or not the installer was obtained.
                    if (dialog != null)
                    {
                        // Close goes through InvokeAsync for the same reason the dialog was opened
                        // that way.
                        await InvokeAsync(dialog.Close);
                    }
                }
            }, null, 0, false);

            await Task.CompletedTask;
        }

        private async Task OnSyncCancel()
        {
            await ImportBackendDataService.CancelSync();
        }

        private async Task SQLiteDatabaseRecovery()
        {
            // All files sit in the current device's company folder,
            // <base>/Data/companies/<CompanyID>/. It holds miteRen.db, its miteRen_backup.db copy,
            // the temporary recovered.sql and the output recovered.db.
            string companyId = AppContextProvider.Context.CurrentPosDevice.CompanyID;
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string dataFolder = Path.Combine(baseDir, "Data", "companies", companyId);
            string databasePath = Path.Combine(dataFolder, "miteRen.db");
            string backupPath = Path.Combine(dataFolder, "miteRen_backup.db");
            string recoveredSql = Path.Combine(dataFolder, "recovered.sql");
            bool succeeded = false;

            try
            {
                // With no database file the method returns here, after the finally block runs, and
                // no message is shown.
                if (!File.Exists(databasePath))
                {
                    return;
                }
                // Overwrites any earlier backup before sqlite3 reads the database.
                File.Copy(databasePath, backupPath, true);

                ProcessStartInfo recoverInfo = new ProcessStartInfo
                {
                    FileName = "sqlite3.exe",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WorkingDirectory = baseDir
                };
                // ArgumentList passes each value as a separate argument, so paths containing
                // spaces need no manual quoting.
                recoverInfo.ArgumentList.Add(databasePath);
                recoverInfo.ArgumentList.Add(".recover");

                using (Process process = new Process { StartInfo = recoverInfo })
                {
                    process.Start();
                    // The recover output is taken from stdout; this first process's exit code and
                    // stderr play no part in deciding success.
                    string recoveredContent = await process.StandardOutput.ReadToEndAsync();
                    await process.StandardError.ReadToEndAsync();
                    await process.WaitForExitAsync();
                    await File.WriteAllTextAsync(recoveredSql, recoveredContent);

                    string recoveredDatabase = Path.Combine(dataFolder, "recovered.db");
                    ProcessStartInfo restoreInfo = new ProcessStartInfo
                    {
                        FileName = "sqlite3.exe",
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                        WorkingDirectory = baseDir
                    };
                    // The restore builds a new recovered.db beside the original; miteRen.db itself
                    // is left in place.
                    restoreInfo.ArgumentList.Add(recoveredDatabase);

                    using (Process restoreProcess = new Process { StartInfo = restoreInfo })
                    {
                        restoreProcess.Start();
                        // Disposing the writer closes stdin, which lets sqlite3 reach end of input
                        // and exit; without it WaitForExitAsync would not return.
                        using (StreamWriter stdin = restoreProcess.StandardInput)
                        {
                            string sql = await File.ReadAllTextAsync(recoveredSql);
                            await stdin.WriteAsync(sql);
                        }
                        await restoreProcess.StandardOutput.ReadToEndAsync();
                        string restoreStderr = await restoreProcess.StandardError.ReadToEndAsync();
                        await restoreProcess.WaitForExitAsync();
                        // Succeeds only when the restore exits cleanly without error output.
                        succeeded = restoreProcess.ExitCode == 0 && string.IsNullOrWhiteSpace(restoreStderr);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Any exception above leaves succeeded false, so the failure message follows; the
                // temporary SQL file is deleted whether or not recovery worked.
                if (File.Exists(recoveredSql))
                {
                    File.Delete(recoveredSql);
                }
            }

            if (succeeded)
            {
                await DialogService.ShowMessageBox(Loc.GetImportBackendDataRecoveryTitle(), new MarkupString(Loc.GetImportBackendDataOpenFolder()), "OK");
                // Opens Explorer on the company folder so the user can reach the recovered and
                // backup files.
                Process.Start("explorer.exe", new[] { dataFolder });
            }
            else
            {
                await DialogService.ShowMessageBox(Loc.GetImportBackendDataRecoveryTitle(), Loc.GetImportBackendDataRecoveryFailed(), "OK");
            }
        }

        public void Dispose()
        {
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position so render diffing can match frames
            // between renders; new frames need new, unused numbers rather than renumbering
            // existing ones.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "importBackendDataContainer");
            builder.AddAttribute(2, CssScope);

            // Any error in the service switches the whole view from progress to error mode; a null
            // or empty list shows the spinner.
            if (ImportBackendDataService.Errors != null && ImportBackendDataService.Errors.Any())
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "alert alert-danger");
                builder.AddAttribute(5, "style", "max-height:300px;overflow-y:auto;overflow-x:clip;max-width:95%");
                builder.AddAttribute(6, "role", "alert");
                builder.AddAttribute(7, CssScope);
                foreach (ErrorDescription error in ImportBackendDataService.Errors)
                {
                    // AddContent HTML-encodes the error text, while the separator is raw markup
                    // that carries the scope attribute.
                    builder.AddContent(8, error.Error);
                    builder.AddMarkupContent(9, " <br b-f6vpwn52pl>");
                }
                builder.CloseElement();

                // The resolver chooses a template by ExceptionName. No-internet failures and any
                // unmatched exception both get the retry/continue-offline template.
                builder.OpenComponent<ExceptionToActionResolver>(10);
                builder.AddComponentParameter(11, "ExceptionName", ImportBackendDataService.CurrentExceptionName);
                builder.AddComponentParameter(12, "ExceptionMessage", ImportBackendDataService.CurrentExceptionMessage);
                builder.AddAttribute(13, "NoInternetAccessExceptionTemplate", (RenderFragment)RenderRetryOrContinueOffline);
                builder.AddAttribute(29, "DataTableSyncOnServerExceptionTemplate", (RenderFragment)RenderServerSyncErrors);
                builder.AddAttribute(63, "LoginToServerExceptionTemplate", (RenderFragment)RenderLoginFailureActions);
                builder.AddAttribute(88, "SQLiteExceptionTemplate", (RenderFragment)RenderSQLiteFailureActions);
                builder.AddAttribute(103, "DefaultExceptionTemplate", (RenderFragment)RenderRetryOrContinueOffline);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(119, "div");
                builder.AddAttribute(120, "class", "loader-container");
                builder.AddAttribute(121, CssScope);
                builder.OpenComponent<TelerikLoader>(122);
                builder.AddComponentParameter(123, "Class", "loader-indicator");
                builder.AddComponentParameter(124, "Type", LoaderType.InfiniteSpinner);
                builder.AddComponentParameter(125, "Size", "lg");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(127, "h3");
                builder.AddAttribute(128, CssScope);
                builder.AddContent(129, Loc.GetImportBackendDataSyncRunning());
                builder.CloseElement();

                builder.OpenElement(131, "h6");
                builder.AddAttribute(132, CssScope);
                builder.AddContent(133, Loc.GetImportBackendDataDataSyncing());
                builder.CloseElement();

                // Appears only once the background parameter load has set the flag and triggered a
                // re-render.
                if (AllowSynchronizationCancellation)
                {
                    builder.OpenElement(134, "div");
                    builder.AddAttribute(135, "class", "cancelSync");
                    builder.AddAttribute(136, CssScope);
                    builder.OpenComponent<SRedButton>(137);
                    builder.AddComponentParameter(138, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSyncCancel));
                    builder.AddAttribute(139, "ChildContent", (RenderFragment)(content => content.AddContent(140, Loc.GetImportBackendDataCancel())));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        private void RenderRetryOrContinueOffline(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScreenCenter>(220);
            builder.AddAttribute(221, "ChildContent", (RenderFragment)(content =>
            {
                RenderTryAgainButton(content);
                // Continue offline is offered only when the sync service allows it, while try
                // again is always present.
                if (ImportBackendDataService.AllowOffline())
                {
                    RenderContinueOfflineButton(content);
                }
            }));
            builder.CloseComponent();
        }

        private void RenderServerSyncErrors(RenderTreeBuilder builder)
        {
            // Lists server-side sync errors with their source, unpaged in a fixed 500 by 300 pixel
            // box, with the retry actions in the footer.
            builder.OpenComponent<TelerikListView<ServerSyncExceptionDto>>(30);
            builder.AddComponentParameter(31, "Data", ImportBackendDataService.ServerSyncErrorMessages);
            builder.AddComponentParameter(32, "Width", "500px");
            builder.AddComponentParameter(33, "Height", "300px");
            builder.AddComponentParameter(34, "Pageable", false);
            builder.AddComponentParameter(35, "Template", (RenderFragment<ServerSyncExceptionDto>)(syncError => item =>
            {
                item.OpenElement(36, "p");
                item.AddAttribute(37, "class", "text-danger");
                item.AddAttribute(38, CssScope);
                item.AddContent(39, syncError.ErrorMessage);
                item.AddContent(40, " (");
                item.AddContent(41, syncError.ErrorSource.ToString());
                item.AddContent(42, ")");
                item.CloseElement();
            }));
            builder.AddComponentParameter(43, "FooterTemplate", (RenderFragment)(footer =>
            {
                footer.OpenComponent<ScreenCenter>(44);
                footer.AddAttribute(45, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(46, "p");
                    content.AddAttribute(47, CssScope);
                    RenderTryAgainButton(content);
                    content.CloseElement();

                    if (ImportBackendDataService.AllowOffline())
                    {
                        content.OpenElement(54, "p");
                        content.AddAttribute(55, CssScope);
                        RenderContinueOfflineButton(content);
                        content.CloseElement();
                    }
                }));
                footer.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderLoginFailureActions(RenderTreeBuilder builder)
        {
            // Login failures offer a registration fix that raises OnFixRegistrationButtonClicked
            // for the parent to handle, followed by a retry button.
            builder.OpenElement(64, "p");
            builder.AddAttribute(65, CssScope);
            builder.OpenComponent<SPrimaryButton>(66);
            builder.AddComponentParameter(67, "Icon", FixRegistrationIcon);
            builder.AddComponentParameter(68, "Class", "continueButton");
            builder.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFixRegistrationButtonClicked));
            builder.AddAttribute(70, "ChildContent", (RenderFragment)(content => content.AddContent(71, Loc.GetDeviceRegistrationFixRegistration())));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(80, "p");
            builder.AddAttribute(81, CssScope);
            RenderTryAgainButton(builder);
            builder.CloseElement();
        }

        private void RenderSQLiteFailureActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScreenCenter>(89);
            builder.AddAttribute(90, "ChildContent", (RenderFragment)(content =>
            {
                // The recovery button appears only when the exception message contains this exact
                // text; otherwise only try again is shown.
                if (ImportBackendDataService.CurrentExceptionMessage.Contains("SQLite Error 11"))
                {
                    content.OpenComponent<SPrimaryButton>(91);
                    content.AddComponentParameter(92, "Class", "continueButton");
                    content.AddComponentParameter(93, "Icon", RecoveryIcon);
                    content.AddComponentParameter(94, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRecoveryClicked));
                    content.AddAttribute(95, "ChildContent", (RenderFragment)(label => label.AddContent(96, Loc.GetImportBackendDataDatabaseRecovery())));
                    content.CloseComponent();
                }
                RenderTryAgainButton(content);
            }));
            builder.CloseComponent();
        }

        private void RenderTryAgainButton(RenderTreeBuilder builder)
        {
            // Shared by every error template, so every retry button runs the same guarded
            // OnTryAgainButtonClicked.
            builder.OpenComponent<SGreenButton>(200);
            builder.AddComponentParameter(201, "Class", "continueButton");
            builder.AddComponentParameter(202, "Icon", RetryIcon);
            builder.AddComponentParameter(203, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTryAgainButtonClicked));
            builder.AddAttribute(204, "ChildContent", (RenderFragment)(content => content.AddContent(205, Loc.GetImportBackendDataTryAgain())));
            builder.CloseComponent();
        }

        private void RenderContinueOfflineButton(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SPrimaryButton>(210);
            builder.AddComponentParameter(211, "Icon", ContinueOfflineIcon);
            builder.AddComponentParameter(212, "Class", "continueButton");
            // Raises the parent's callback; leaving this screen is up to the parent, not this
            // component.
            builder.AddComponentParameter(213, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnContinueButtonClicked));
            builder.AddAttribute(214, "ChildContent", (RenderFragment)(content => content.AddContent(215, Loc.GetImportBackendDataContinueOffline())));
            // Capturing the reference here is what enables the focus loop started from
            // OnParametersSetAsync.
            builder.AddComponentReferenceCapture(216, value => ContinueButton = (SPrimaryButton)value);
            builder.CloseComponent();
        }
    }
}
