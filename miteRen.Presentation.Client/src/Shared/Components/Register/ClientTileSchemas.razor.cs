/*
 * Maintains a list of tile schemas, switching between a grid view and an insert or edit form.
 * Initialization loads the schemas through the mediator, then the items and item groups the editor
 * offers. Editing works on a deep copy of the chosen schema. A snapshot of its trimmed name and
 * serialized definition, taken when editing starts, is compared with the current one to detect
 * unsaved changes. Saves and deletes go to the remote command first; only after that succeeds are
 * the local store and the code table cache updated, with their errors ignored, and then the
 * in-memory list.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Models.TileSchemas;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.TileSchemas;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Services;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common;

namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// Tile schema manager embedded in Settings. Maintains the schema definitions
/// (stored remotely, cached locally).
/// </summary>
public partial class ClientTileSchemas
{
	[Inject]
	private IMediator Mediator { get; set; } = default!;

	[Inject]
	private IPosAppContext PosContext { get; set; } = default!;

	[Inject]
	private ITileSchemaService LocalTileSchemaService { get; set; } = default!;

	[Inject]
	private ICodeTableCacheService CodeTableCache { get; set; } = default!;

	[Inject]
	private ISDialogService DialogService { get; set; } = default!;

	[Inject]
	private IToastService ToastService { get; set; } = default!;

	[Inject]
	private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = default!;

	[Inject]
	private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; } = default!;

	/// <summary>
	/// Insert and Edit both count as editing for HasChanges; a successful save or a cancel returns
	/// to List.
	/// </summary>
	private enum TileSchemaViewState
	{
		List,
		Insert,
		Edit
	}

	private readonly List<ItemDto> allItems = [];
	private readonly List<ItemGroupDto> allItemGroups = [];
	private List<TileSchemaDto> TileSchemas { get; } = new();
	private TileSchemaViewState State { get; set; } = TileSchemaViewState.List;
	private TileSchemaDto EditingSchema { get; set; } = new();
	private TelerikGrid<TileSchemaDto>? TileSchemaGrid { get; set; }

	/// <summary>
	/// Name + JSON definition of the schema as it was when editing started or was last saved;
	/// compared with <see cref="Snapshot"/> to detect unsaved changes.
	/// </summary>
	private string savedSnapshot = string.Empty;

	/// <summary>
	/// Always false in List state, whatever the snapshot holds. Because names are trimmed, changing
	/// "Bar" to "Bar " is not a change.
	/// </summary>
	private bool HasChanges => State != TileSchemaViewState.List && Snapshot() != savedSnapshot;

	protected override async Task OnInitializedAsync()
	{
		await ReloadSchemas();
		await LoadCodeTableData();
	}

	/// <summary>
	/// Loads the tile schemas into the grid.
	/// </summary>
	private async Task ReloadSchemas()
	{
		var result = await Mediator.Send(new GetTileSchemasQuery());

		// Cleared before the result is checked, so a failed query leaves the grid empty rather
		// than stale.
		TileSchemas.Clear();
		if (result.Succeeded && result.Data != null)
		{
			TileSchemas.AddRange(result.Data);
		}

		TileSchemaGrid?.Rebind();
	}

	private Task AddTileSchema()
	{
		// The fresh Id is not yet in TileSchemas, so SaveTileSchema's FindIndex returns -1 and
		// appends the schema.
		EditingSchema = new TileSchemaDto
		{
			Id = Common.Utils.GuidHelper.GetUUID(),
			Active = true,
			Definition = new TileSchemaDefinition()
		};
		State = TileSchemaViewState.Insert;
		// Taken at once, so cancelling an untouched new schema asks no confirmation.
		savedSnapshot = Snapshot();
		return Task.CompletedTask;
	}

	private Task EditTileSchema(TileSchemaDto schema)
	{
		if (schema == null)
		{
			return Task.CompletedTask;
		}

		// Edits go to a copy, so the grid row stays unchanged until a save succeeds and a cancel
		// simply drops the copy.
		EditingSchema = Clone(schema);
		State = TileSchemaViewState.Edit;
		savedSnapshot = Snapshot();
		return Task.CompletedTask;
	}

	private async Task SaveTileSchema()
	{
		if (!ValidateBeforeSave())
		{
			return;
		}

		var companyId = PosContext.CurrentPosDevice?.CompanyID;
		if (string.IsNullOrWhiteSpace(companyId))
		{
			NotifySaveFailure();
			return;
		}

		try
		{
			// Snapshot also trims, so this step alone does not count as a change.
			EditingSchema.Name = EditingSchema.Name.Trim();

			var remoteResult = await Mediator.Send(new SaveRemoteTileSchemaCommand
			{
				CompanyId = companyId,
				Schema = EditingSchema
			});

			if (!remoteResult.Succeeded)
			{
				NotifySaveFailure();
				return;
			}

			var existing = TileSchemas.FindIndex(s => s.Id == EditingSchema.Id);
			// A separate copy keeps the list entry from sharing state with EditingSchema if it is
			// edited again.
			var saved = Clone(EditingSchema);

			// Cached only after the server has confirmed the change.
			try
			{
				// Errors from the local save or the cache refresh are swallowed; the save still
				// counts as successful once the server accepted it.
				await LocalTileSchemaService.SaveLocal(saved);
				await CodeTableCache.RefreshTileSchema();
			}
			catch
			{
			}

			if (existing < 0)
			{
				TileSchemas.Add(saved);
			}
			else
			{
				TileSchemas[existing] = saved;
			}

			// Reset before leaving edit state, so HasChanges reads false afterwards.
			savedSnapshot = Snapshot();
			State = TileSchemaViewState.List;
			TileSchemaGrid?.Rebind();

			ToastService.Success(Loc.GetSettingsTileSchemaSaved());
		}
		catch
		{
			// Any exception from the remote call or the list update ends in the same generic
			// failure toast.
			NotifySaveFailure();
		}
	}

	private bool ValidateBeforeSave()
	{
		// Names are checked before colors, so a missing name is reported first. The color message
		// names only the first group without a color.
		if (EditingSchema.Definition.Groups.Any(g => string.IsNullOrWhiteSpace(g.Name)))
		{
			ToastService.Error(Loc.GetSettingsTileSchemaGroupNameRequired());
			return false;
		}

		var colorless = EditingSchema.Definition.Groups.FirstOrDefault(g => string.IsNullOrWhiteSpace(g.Color));
		if (colorless != null)
		{
			ToastService.Error(CommonLoc.GetTileEditorGroupColorRequired(colorless.Name));
			return false;
		}

		return true;
	}

	private async Task CancelEdit()
	{
		if (HasChanges)
		{
			var confirmed = await DialogService.ShowYesNoMessageBox(
				CommonLoc.GetCommonTextConfirmation() ?? string.Empty,
				Loc.GetSettingsTileSchemaDiscardChanges() ?? string.Empty);

			// A closed dialog or a No answer leaves the form open with its edits.
			if (confirmed != true)
			{
				return;
			}
		}

		State = TileSchemaViewState.List;
		EditingSchema = new TileSchemaDto();
	}

	private async Task DeleteTileSchema(TileSchemaDto schema)
	{
		if (schema == null)
		{
			return;
		}

		var confirmed = await DialogService.ShowYesNoMessageBox(
			CommonLoc.GetCommonTextConfirmation() ?? string.Empty,
			Loc.GetSettingsTileSchemaDeleteConfirmation(schema.Name) ?? string.Empty,
			btnYesSetup: (button) =>
			{
				// Marks the confirming button as critical because deleting cannot be undone here.
				button.ButtonType = SDialogButtonType.Critical;
			});

		// Anything other than an explicit yes deletes nothing.
		if (confirmed != true)
		{
			return;
		}

		var companyId = PosContext.CurrentPosDevice?.CompanyID;
		if (string.IsNullOrWhiteSpace(companyId))
		{
			ToastService.Error(Loc.GetSettingsTileSchemaCannotDelete());
			return;
		}

		try
		{
			var result = await Mediator.Send(new DeleteRemoteTileSchemaCommand
			{
				Id = schema.Id,
				CompanyId = companyId
			});

			if (!result.Succeeded)
			{
				// The remote schema could not be deleted, so the local copy is kept.
				ToastService.Error(Loc.GetSettingsTileSchemaCannotDelete());
				return;
			}

			try
			{
				// As in saving, local failures are ignored once the remote delete succeeded.
				await LocalTileSchemaService.DeleteLocal(schema.Id);
				await CodeTableCache.RefreshTileSchema();
			}
			catch
			{
			}

			// Removes every entry with this Id, so a duplicate would disappear too.
			TileSchemas.RemoveAll(s => s.Id == schema.Id);
			TileSchemaGrid?.Rebind();
		}
		catch
		{
			ToastService.Error(Loc.GetSettingsTileSchemaCannotDelete());
		}
	}

	private async Task LoadCodeTableData()
	{
		var itemsResult = await Mediator.Send(new GetItemsQuery());
		if (itemsResult.Succeeded && itemsResult.Data != null)
		{
			// Appends without clearing, which relies on this method running once from
			// OnInitializedAsync.
			allItems.AddRange(itemsResult.Data);
		}

		var groupsStreamResponse = await Mediator.Send(new GetItemGroupsQuery());
		if (groupsStreamResponse.Succeeded && groupsStreamResponse.Data != null)
		{
			// Item groups are gathered into a list for the editor.
			foreach (var group in groupsStreamResponse.Data)
			{
				allItemGroups.Add(group);
			}
		}
	}

	private void NotifySaveFailure()
	{
		ToastService.Error(Loc.GetSettingsTileSchemaCannotSave());
	}

	private string Snapshot()
	{
		// The newline keeps the name separate from the JSON in the comparison string.
		return EditingSchema.Name.Trim() + "\n" + TileSchemaJson.Serialize(EditingSchema.Definition);
	}

	private static TileSchemaDto Clone(TileSchemaDto schema)
	{
		// The definition goes through a serialize and deserialize round trip, giving a deep copy
		// whose groups are not shared with the source.
		return new TileSchemaDto
		{
			Id = schema.Id,
			Name = schema.Name,
			Active = schema.Active,
			Definition = TileSchemaJson.Deserialize(TileSchemaJson.Serialize(schema.Definition))
		};
	}
}
