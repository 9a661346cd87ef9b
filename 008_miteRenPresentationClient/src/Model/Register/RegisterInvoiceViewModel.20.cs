using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.SyncInputs.Model.Requests;
using miteRen.Core.Application.Client.Interfaces.Document.Repositories;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Features.Document.Factories;
using miteRen.Core.Domain.Client.Features.Document.Models;
using miteRen.Presentation.Client.Shared.Components.DocumentColumns;
using Grpc.Core;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Logic.Models.TenantSettings;
using miteRen.Common.Localization;
using miteRen.Common.Models;
using miteRen.Common.Print.Helpers;
using miteRen.Core.Application.Client.Features.Document.Models.Responses;
using miteRen.Core.Application.Client.Features.Invoices.Models.Requests;
using miteRen.Core.Application.Client.Features.Invoices.Models.Responses;
using miteRen.Core.Application.Client.Interfaces.Document.Managers;
using miteRen.Core.Application.Storage.Common.Commands.Invoices;
using miteRen.Core.Application.Storage.Common.Document.Queries;
using miteRen.Core.Domain.Client.Features;
using miteRen.Core.Domain.Client.Features.Document.ValueObjects;
using miteRen.Infrastructure.Client.Domain.Invoices.Models;
using miteRen.Presentation.Client.Shared.Components.DocumentColumns.ColumnHandlers;
using miteRen.Presentation.Client.Shared.Components.PosClosures;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel
	: RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
		IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
	/// <summary>
	/// Handler for an incoming sync result; val is the sync error text and is stored as given.
	/// Being async void, any exception escaping here is not observed by a caller.
	/// </summary>
	private async void SyncInvoices(string val)
	{
		try
		{
			UnsyncError = val;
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
