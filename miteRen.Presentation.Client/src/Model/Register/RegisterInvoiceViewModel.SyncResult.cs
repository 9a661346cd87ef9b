using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Services;
using Grpc.Core;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Localization;
using miteRen.Common.Models;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel
	: RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
		IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
	/// <summary>
	/// Handler for an incoming sync result; syncError is the sync error text and is stored as given.
	/// Being async void, any exception escaping here is not observed by a caller.
	/// </summary>
	private async void SyncInvoices(string syncError)
	{
		try
		{
			UnsyncError = syncError;
			await RefreshUnsynchronizedInvoicesAsync();

			RegisterNavigationContainer?.RegisterNavigationReadyToEditState.ShouldRerender = true;

			// The null-conditional yields null when there is no container, so the fallback
			// completed task keeps the await from throwing.
			await (RegisterNavigationContainer?.RegisterNavigationReadyToEditState.Refresh() ?? Task.CompletedTask);

			if (SynchronizationWrapper.Repeat)
			{
				// Cleared before calling SyncInvoices so that a repeat request raised during that
				// sync sets it again instead of being lost.
				SynchronizationWrapper.Repeat = false;
				SyncInvoices();
			}
		}
		finally
		{
			// Runs in finally so the portrait navigation updates even when the refresh above
			// throws.
			await (RegisterPortraitNavigationContainer?.OnStateChanged() ?? Task.CompletedTask);
		}
	}
}
