/*
 * Abstract Blazor base for a register header that works on the document and header view model of a
 * cascaded RegisterBaseViewModel. On initialization it starts a timer aligned to local midnight
 * that ticks every 24 hours. When a tick falls on January 1 of the year after the captured Today,
 * it copies the header text and shows a new-year message box. Refresh reloads the document number
 * and re-renders. Clicking the document text opens a draft-name dialog and applies the name once
 * the subclass's update succeeds.
 */
using miteRen.Common.DTOs.Document;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services.Dialog;
using Microsoft.AspNetCore.Components;
using MediatR;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Timers;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public abstract class RegisterHeader<T, TItem, H> : ComponentBase, IDisposable
        where T : DocumentHeadDto
        where TItem : DocumentItemDto
        where H : RegisterHeaderViewModel<T>
    {
        [Inject]
        private ISDialogService DialogService { get; set; } = null!;
        
        [Inject]
        private ClientLocalizer Loc { get; set; } = null!;
        
        [CascadingParameter]
        public RegisterBaseViewModel<T, TItem, H>? ViewModel { get; set; }

        [Inject]
        public IPosDialogService PosDialogs { get; set; } = null!;
        
        [Inject]
        public IMediator Mediator { get; set; } = null!;

        /// <summary>
        /// Captured once when the component is created and never advanced, so the new-year check
        /// always compares against this year plus one.
        /// </summary>
        private DateTime Today { get; set; } = DateTime.Today;

        public string HeaderText { get; set; } = string.Empty;

        private IDisposable? _newYearSubscription;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            NewYearHandler();
        }

        public void NewYearHandler()
        {
            // First fires at the next midnight, then every 24 hours; the subscription is kept
            // and disposed together with the component.
            _newYearSubscription?.Dispose();
            // Disposing any earlier subscription first means a repeated call to NewYearHandler
            // replaces the timer instead of adding a second one.
            _newYearSubscription = Observable
                .Timer(CalculateTimeUntilMidnight(), TimeSpan.FromHours(24))
                .Select(_ => Unit.Value)
                .Subscribe(async void (_) =>
                {
                    // With Today in year Y, only January 1 of Y+1 matches; because Today stays
                    // fixed, January 1 of later years never matches.
                    if (DateTime.Today == new DateTime(Today.Year + 1, 1, 1))
                    {
                        await SwitchYear();
                    }
                });
        }

        public virtual void Dispose()
        {
            _newYearSubscription?.Dispose();
            _newYearSubscription = null;
        }

        private static TimeSpan CalculateTimeUntilMidnight()
        {
            DateTime now = DateTime.Now;
            // For example, at 22:30 the result is 1.5 hours.
            DateTime nextMidnight = now
                .Date
                .AddDays(1);

            return nextMidnight - now;
        }

        private Task SwitchYear()
        {
            var dialogTitle = Loc.GetDialogsNewYearTitle();
            var dialogMessage = Loc.GetDialogsNewYearMessage();
            // The header text is copied before the dialog is queued. The message box goes through
            // InvokeAsync because the timer callback runs off the renderer's synchronization
            // context.
            HeaderText = ViewModel!.HeaderViewModel.HeaderText;
            return InvokeAsync(() =>
            {
                DialogService.ShowMessageBox(dialogTitle, dialogMessage);
            });
        }

        public async Task Refresh()
        {
            // Needs a cascaded ViewModel; the null-forgiving access throws when none is provided.
            await ViewModel!.HeaderViewModel.RefreshDocumentNumber();

            HeaderText = ViewModel!.HeaderViewModel.HeaderText;

            // InvokeAsync lets callers outside the render context trigger the re-render.
            await InvokeAsync(StateHasChanged);
        }
        
        public abstract Task SetResizeButtonState(bool isExpanded);

        public abstract Task<Result<bool>> UpdateDocumentDraftName(T document, string draftName);
        
        public void ChangeDocument(T document)
        {
            // Sets the document on both the base view model and its header view model so the two
            // agree.
            ViewModel!.Document = document;

            ViewModel.HeaderViewModel.SetDocument(document);
        }

        protected async Task OnDocumentTextClick()
        {
            //open draft name dialog
            string? draftName = await PosDialogs!.GetDraftNameDialog(ViewModel!.Document.DraftName!);
            // A null result from the dialog leaves the document and header text unchanged.
            if (draftName != null)
            {
                //update draft name
                Result<bool> result = await UpdateDocumentDraftName(ViewModel.Document, draftName);
                // The local draft name and header text change only when the subclass reports
                // success with Data true; a failed or false result keeps the old name.
                if (result is { Succeeded: true, Data: true })
                {
                    ViewModel.Document.DraftName = draftName;
                    HeaderText = ViewModel.HeaderViewModel.HeaderText;
                }
            }
        }
    }
}
