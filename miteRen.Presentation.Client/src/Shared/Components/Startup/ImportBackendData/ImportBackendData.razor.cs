/*
 * Runs the startup import of backend data and shows its progress, with retry, update and
 * database-recovery options. On first initialization it reads the stored update-skip count in the
 * background and starts the orchestrator with callbacks for re-rendering, navigating to
 * registration, starting a client update, handling version incompatibility and reporting an
 * incompatible backend. A retry clears errors and reruns the orchestrator, and the flag it sets
 * stays on until the orchestrator's completed callback clears it. Recovery first asks for admin
 * authorization, then rebuilds the company's SQLite database with sqlite3 and retries the import.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Version;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Interfaces;
using miteRen.Infrastructure.Client.Helpers;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.ExceptionActions;
using miteRen.Presentation.Client.Shared.Components.Updater;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Startup.ImportBackendData
{
    public partial class ImportBackendData : AppContextBase, IDisposable
    {
        /// <summary>
        /// Set on first initialization so the orchestrator is started only once per component
        /// instance; the SyncStarted subscription above the check is not guarded by it.
        /// </summary>
        private bool _started;
        /// <summary>
        /// True while a retry run is in progress, from the click until the orchestrator invokes the
        /// completed callback; it blocks overlapping retries and turns on re-rendering in the
        /// SyncStarted handler.
        /// </summary>
        bool tryAgain = false;

        [Inject] private ImportBackendDataOrchestrator Orchestrator { get; set; }
        [Inject] private IImportBackendDataService ImportBackendDataService { get; set; }
        [Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }
        [Inject] private IClientUpdateService ClientUpdateService { get; set; }
        [Inject] private IPosParameterService PosParameterService { get; set; }

        [Parameter] public EventCallback OnContinueButtonClicked { get; set; }
        [Parameter] public EventCallback OnFixRegistrationButtonClicked { get; set; }
        [Parameter] public EventCallback OnRemoveClicked { get; set; }

        private SPrimaryButton ContinueButton { get; set; }
        /// <summary>
        /// Number of times the user has postponed the client update, loaded from the UpdateSkip
        /// common parameter and written back after each dialog choice.
        /// </summary>
        private int Skip { get; set; } = 0;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            ImportBackendDataService.SyncStarted += ImportBackendDataService_SyncStarted;

            if (_started) return;
            _started = true;
            Task<int> skipTask = null;

            // The parameter read runs on the thread pool so the orchestrator starts without
            // waiting for it; the task is handed to the incompatibility callback, which awaits it
            // before Skip is read.
            skipTask = Task.Run(async () =>
            {
                // A missing, empty or non-numeric stored value makes TryParse yield 0, so for
                // example "abc" is treated as no skips.
                int.TryParse(await PosParameterService.GetCommonParameter(nameof(PosParameterName.UpdateSkip)), out int skip);
                this.Skip = skip;
                return this.Skip;
            });
            // Callbacks in order: re-render on the component's dispatcher, go to /register, start
            // the client update, show the version-incompatible dialog, and show the
            // backend-incompatible message box.
            await Orchestrator.StartAsync(
                () => InvokeAsync(StateHasChanged),
                () => Navigation.NavigateTo("/register", replace: false, forceLoad: false),
                () => UpdateClient(),
                compatibility => OnVersionIncompatible(compatibility, skipTask),
                () => DialogService.ShowMessageBox(Loc.GetSettingsUpgradeCompatible(), Loc.GetSettingsUpgradeBackendIncompatible(), "OK"));
        }

        /// <summary>
        /// The retry path passes no skip task, so the dialog then uses whatever Skip value is
        /// already loaded.
        /// </summary>
        private Task OnVersionIncompatible(VersionCompatibilityDto compatibility, Task<int> skipTask = null)
        {
            return ShowVersionIncompatibleDialog(compatibility, skipTask);
        }

        private async Task ShowVersionIncompatibleDialog(VersionCompatibilityDto compatibility, Task<int> skipTask)
        {
            // Without compatibility details no dialog is shown and Skip is left unchanged.
            if (compatibility is null) return;
            if(skipTask is not null)
                await skipTask;

            var result = (await DialogService.Show<VersionIncompatibleDialogContent>(Loc.GetImportBackendDataVersionIncompatible(),
                p =>
                {
                    p.Add("ServerVersion", compatibility.ServerVersion);
                },
                opt =>
                {
                    // After five skips (Skip of 5 or more) only the confirm button is offered, and
                    // confirming then starts the update.
                    if (this.Skip >= 5)
                        opt.AddConfirmButton();
                    else
                        opt.AddConfirmCancelButton();
                    // Enter selects the confirm button, which counts as one more skip while the
                    // limit is not reached.
                    opt.EnterConfirms = true;
                }).Result);

            // A null result or a missing button id leaves both the in-memory and the stored skip
            // count unchanged.
            if (result != null && result.BtnId != null)
            {
                // Cancel, or any choice once the skip limit is reached, starts the client update
                // and resets the skip counter to 0; otherwise confirm counts one more skip, e.g. 2 becomes 3.
                if (result.BtnId.ButtonId == SDialogButtonId.Cancel || this.Skip >= 5)
                {
                    // The reset is saved before the update is started, so counting begins from 0
                    // again afterwards.
                    await PosParameterService.SaveCommonParameter(nameof(PosParameterName.UpdateSkip), "0");
                    UpdateClient();
                }
                else
                {
                    // For example, at Skip 4 a confirm makes it 5 and saves "5", so the next
                    // dialog offers only the confirm button.
                    this.Skip++;
                    await PosParameterService.SaveCommonParameter(nameof(PosParameterName.UpdateSkip), this.Skip.ToString());
                }
            }
        }   

        /// <summary>
        /// InvokeAsync moves the re-render onto the component's dispatcher whichever thread raises
        /// the event; outside a retry nothing happens here.
        /// </summary>
        private void ImportBackendDataService_SyncStarted(object sender, EventArgs e)
        {
            if (tryAgain)
            {
                _ = InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Repeated clicks while a retry is running return a completed task instead of starting a
        /// second orchestrator run.
        /// </summary>
        protected Task OnTryAgainButtonClicked()
        {
            if (tryAgain)
                return Task.CompletedTask;

            tryAgain = true;
            // Errors from the previous attempt are cleared before the restart.
            this.ImportBackendDataService.ClearErrors();
            // Same callbacks as the first start, but with no skip task and with a completed
            // callback that ends the retry state.
            return Orchestrator.StartAsync(
            () => InvokeAsync(StateHasChanged),
            () => Navigation.NavigateTo("/register", replace: false, forceLoad: false),
            () => UpdateClient(),
            onVersionIncompatible: compatibility => OnVersionIncompatible(compatibility),
            () => DialogService.ShowMessageBox(Loc.GetSettingsUpgradeCompatible(), Loc.GetSettingsUpgradeBackendIncompatible(), "OK"),
            completed: () => { tryAgain = false; });
        }

        protected async Task OnRecoveryClicked()
        {
            // Recovery proceeds only when the admin authorization dialog is confirmed and returns
            // non-null data.
            SDialogResult generalSettingsMenu = await DialogService.Show<AdminModeAuthorizationDialogContent>(Loc.GetAdminPanelDialogTitle(), opt =>
            {
                opt.AddConfirmCancelButton();
            }).Result;

            if (generalSettingsMenu != null && generalSettingsMenu.HasConfirmed && generalSettingsMenu.Data != null)
            {
                // The loader stays open while sqlite3 runs and is closed before the import is
                // retried.
                var loaderDialog = DialogService.ShowLoader();

                await SQLiteDatabaseRecovery();

                loaderDialog.Close();
                // The import is retried after recovery whether or not the rebuild succeeded.
                await OnTryAgainButtonClicked();
            }
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // The returned task is not awaited, so the focus loop runs alongside rendering.
            if (!Orchestrator.IsSyncing && ContinueButton is not null)
                ForceButtonFocus();
        }

        /// <summary>
        /// Every 100 ms the continue button is refocused, for as long as the component holds a
        /// reference to it.
        /// </summary>
        private async Task ForceButtonFocus()
        {
            while (ContinueButton is not null)
            {
                await Task.Delay(100);
                await ContinueButton.FocusAsync();
            }
        }

        /// <summary>
        /// The update work is wrapped in a Func taking a CancellationToken and handed to
        /// ExecuteTask, so UpdateClient itself returns without awaiting it; dialog calls inside go
        /// through InvokeAsync.
        /// </summary>
        private void UpdateClient()
        {
            var task = new Func<CancellationToken, Task>(async cancellationToken =>
            {
                ISDialogReference dialog = null;
                await InvokeAsync(() =>
                {
                    // The loading dialog has no close button and no footer buttons; it is closed
                    // only by the finally block below.
                    dialog = DialogService.Show<UpdateLoadingDialogContent>(Loc.GetUpdateTitle(),
                        param => { },
                        opt =>
                        {
                            opt.MinWidth = "250px";
                            opt.CloseButton = false;
                            opt.HideDefaultFooterButtons = true;
                        });
                });

                try
                {
                    var result = await ClientUpdateService.StartUpdateAsync(cancellationToken);
                    // Only a Result that did not succeed produces a message, showing its error
                    // lines; any other outcome shows nothing.
                    if (result is Result updateUnsuccessful && !updateUnsuccessful.Succeeded)
                        await InvokeAsync(() => DialogService.ShowMessageBox(Loc.GetUpdateTitle(), updateUnsuccessful.ErrorLines));
                }
                finally
                {
                    // Closing in finally removes the loading dialog even when StartUpdateAsync
                    // throws.
                    if (dialog is not null)
                    {
                        await InvokeAsync(() => dialog.Close());
                    }
                }
            });
            task.ExecuteTask();
        }


        private Task<bool> OnSyncCancel()
        {
            return Orchestrator.CancelSync();
        }


        /// <summary>
        /// Copies the database to a backup, dumps it with sqlite3 .recover into a SQL file, replays
        /// that file into recovered.db and deletes the SQL file; miteRen.db itself is left in
        /// place.
        /// </summary>
        private async Task SQLiteDatabaseRecovery()
        {
            // This throws before the try block, so the exception propagates to OnRecoveryClicked.
            string currentCompanyCode = this.AppContextProvider.Context.CurrentPosDevice?.CompanyID ?? throw new Exception("Company ID not found");
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // For example, company code C01 gives BaseDirectory\Data\companies\C01.
            var dataFolder = Path.Combine(baseDir, "Data", "companies", $"{currentCompanyCode}");

            string dbPath = Path.Combine(dataFolder, "miteRen.db");
            string backupPath = Path.Combine(dataFolder, "miteRen_backup.db");
            string recoveredSql = Path.Combine(dataFolder, "recovered.sql");

            bool succeeded = false;
            try
            {
                // The backup overwrites any earlier backup; when no database exists the method
                // returns with no message, because succeeded is still false and the return leaves
                // the method.
                if (File.Exists(dbPath))
                    File.Copy(dbPath, backupPath, true);
                else
                    return;

                var psiDump = new ProcessStartInfo
                {
                    FileName = "sqlite3.exe",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WorkingDirectory = baseDir
                };
                // ArgumentList passes each entry as its own argument, so paths with spaces need no
                // quoting.
                psiDump.ArgumentList.Add(dbPath);
                psiDump.ArgumentList.Add(".recover");

                using (var process = new Process { StartInfo = psiDump })
                {
                    process.Start();
                    string recoveredContent = await process.StandardOutput.ReadToEndAsync();
                    string stderr = await process.StandardError.ReadToEndAsync();
                    await process.WaitForExitAsync();

                    // The dump is stored on disk and read back as the input for the restore step.
                    await File.WriteAllTextAsync(recoveredSql, recoveredContent);

                    string newDbPath = Path.Combine(dataFolder, "recovered.db");

                    var psiRestore = new ProcessStartInfo
                    {
                        FileName = "sqlite3.exe",
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                        WorkingDirectory = baseDir
                    };
                    // With only the database path given, sqlite3 reads its SQL commands from
                    // standard input.
                    psiRestore.ArgumentList.Add(newDbPath);

                    using (var restoreProcess = new Process { StartInfo = psiRestore })
                    {
                        restoreProcess.Start();

                        // Disposing stdin closes the pipe, which ends sqlite3's input so it can
                        // finish and exit.
                        using (var stdin = restoreProcess.StandardInput)
                        {
                            string restoreContent = await File.ReadAllTextAsync(recoveredSql);
                            await stdin.WriteAsync(restoreContent);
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
                // Runs whether or not the rebuild succeeded; an exception caught above leaves
                // succeeded false and leads to the failure message.
                if (File.Exists(recoveredSql))
                    File.Delete(recoveredSql);
            }

            if (succeeded)
            {
                await DialogService.ShowMessageBox(Loc.GetImportBackendDataRecoveryTitle(), new MarkupString(Loc.GetImportBackendDataOpenFolder()), "OK");
                // After the message the data folder, holding recovered.db and the backup, is
                // opened in Explorer.
                Process.Start("explorer.exe", new[] { dataFolder });
            }
            else
            {
                await DialogService.ShowMessageBox(Loc.GetImportBackendDataRecoveryTitle(), Loc.GetImportBackendDataRecoveryFailed(), "OK");
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // Unsubscribing stops the service from calling back into this component after it is
            // disposed.
            ImportBackendDataService.SyncStarted -= ImportBackendDataService_SyncStarted;
        }
    }
}
