/*
 * Reads and writes named parameter rows in the local POS database, scoped by company, business
 * premises, electronic device, user and view mode, and can forward saves to a remote side as
 * MediatR commands. Each method opens its own short-lived DbContext from the factory, so tracked
 * entities never outlive one call. Reads run without tracking and project straight to
 * ParameterDto. Saves first look for a row by its scope, then fall back to its Id, then update or
 * insert it before calling SaveChanges. The current POS device in the app context supplies the
 * scope for the server refresh and the FURS number status.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using miteRen.Common.Enumerations;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Parameter = miteRen.Core.Domain.Client.Entities.Parameter;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using ParameterDto = miteRen.Core.Application.Client.Features.Parameter.DTOs.ParameterDto;
using SaveParameterCommand = miteRen.Core.Application.Client.Features.Parameter.Commands.SaveParameterCommand;
using SaveViewParameterCommand = miteRen.Core.Application.Client.Features.Parameter.Commands.SaveViewParameterCommand;
using RefreshParametersCommand = miteRen.Core.Application.Client.Features.RPC.Parameters.Commands.RefreshParametersCommand;
using miteRen.Common.Models;
using miteRen.Common.DTOs;
using System.Text.Json;

namespace miteRen.Infrastructure.Client.Services
{
    /// <summary>
    /// Injected dependencies are captured by the primary constructor and exposed as read-only
    /// properties, so every method works from the same set of services.
    /// </summary>
    public class ParameterService(
        IPosDbContextFactory dbFactory, IMapper mapper, IRemoteParameterService remoteParameterService,
        IPosAppContext posContext, IMediator mediator) : IParameterService
    {
        public IPosDbContextFactory DbFactory { get; } = dbFactory;
        public IMapper Mapper { get; } = mapper;
        public IMediator Mediator { get; } = mediator;
        public IRemoteParameterService RemoteParameterService { get; } = remoteParameterService;
        public IPosAppContext PosContext { get; } = posContext;

        public async Task<ParameterDto?> GetParameterAsync(GetParameterQuery query,
            CancellationToken cancellationToken = default)
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

            // An empty or null scope value in the query matches only rows whose field is also null
            // or empty, while a non-empty value requires an exact match. For example, UserId ""
            // finds shared rows but not user rows, and "u1" finds only "u1". A null PresetViewMode
            // matches every view mode, and with no ordering any one of several matches may come
            // back.
            var result = await dbContext.Parameter.AsNoTracking()
                .Where(w => w.Name == query.Name
                    && ((string.IsNullOrEmpty(query.UserId) && string.IsNullOrEmpty(w.UserId)) || w.UserId.Equals(query.UserId))
                    && ((string.IsNullOrEmpty(query.BusinessPremiseId) && string.IsNullOrEmpty(w.BuisnessPremiseId)) || w.BuisnessPremiseId.Equals(query.BusinessPremiseId))
                    && ((string.IsNullOrEmpty(query.ElectronicDeviceId) && string.IsNullOrEmpty(w.ElectronicDeviceId)) || w.ElectronicDeviceId.Equals(query.ElectronicDeviceId))
                    && (query.PresetViewMode == null || w.ViewMode == query.PresetViewMode))
            .Select(s => new ParameterDto
            {
                Id = s.Id,
                BackendCompanyId = s.CompanyId,
                BuisnessPremiseId = s.BuisnessPremiseId,
                ElectronicDeviceId = s.ElectronicDeviceId,
                Name = s.Name,
                UserId = s.UserId,
                Value = s.Value,
                ViewMode = s.ViewMode
            }).FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Blocks on the async query, and the null-forgiving operator hides that the result is null
        /// when no row matches.
        /// </summary>
        public ParameterDto GetParameter(GetParameterQuery query, CancellationToken cancellationToken = default)
            => GetParameterAsync(query, cancellationToken).GetAwaiter().GetResult()!;

        public async Task<List<ParameterDto>?> GetParametersAsync(GetParametersQuery query,
            CancellationToken cancellationToken = default)
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

            // Uses the same scope filter as GetParameterAsync but returns every match, giving an
            // empty list rather than null when nothing is found.
            var result = await dbContext.Parameter.AsNoTracking()
                .Where(w => w.Name == query.Name 
                && ((string.IsNullOrEmpty(query.UserId) && string.IsNullOrEmpty(w.UserId)) || w.UserId.Equals(query.UserId))
                && ((string.IsNullOrEmpty(query.BusinessPremiseId) && string.IsNullOrEmpty(w.BuisnessPremiseId)) || w.BuisnessPremiseId.Equals(query.BusinessPremiseId))
                && ((string.IsNullOrEmpty(query.ElectronicDeviceId) && string.IsNullOrEmpty(w.ElectronicDeviceId)) || w.ElectronicDeviceId.Equals(query.ElectronicDeviceId))
                && (query.PresetViewMode == null || w.ViewMode == query.PresetViewMode))
                .Select(s => new ParameterDto()
                {
                    Id = s.Id, 
                    BackendCompanyId = s.CompanyId, 
                    BuisnessPremiseId = s.BuisnessPremiseId,
                    ElectronicDeviceId = s.ElectronicDeviceId,
                    Name = s.Name, 
                    UserId = s.UserId, 
                    Value = s.Value,
                    ViewMode = s.ViewMode
                })
                .ToListAsync(cancellationToken).ConfigureAwait(false);
            
            return result;
        }

        /// <summary>
        /// Upserts one parameter locally, then optionally forwards it remotely, returning false on
        /// a remote rejection or on any exception.
        /// </summary>
        public async Task<bool> SaveParameter(SaveParameterCommand query,
            CancellationToken cancellationToken = default)
        {
            try
            {
                await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
                var parameter = query.Parameter;
                // Premises and device are compared with plain equality here, so null and empty
                // string count as different values. UserId, by contrast, treats null and empty as
                // the same, as the read queries do.
                var localParameter = await dbContext.Parameter
                    .Where(w => w.Name == parameter.Name
                        && w.CompanyId == parameter.BackendCompanyId
                        && w.BuisnessPremiseId == parameter.BuisnessPremiseId
                        && w.ElectronicDeviceId == parameter.ElectronicDeviceId
                        && ((string.IsNullOrEmpty(parameter.UserId) && string.IsNullOrEmpty(w.UserId)) || w.UserId.Equals(parameter.UserId))
                        && w.ViewMode == parameter.ViewMode)
                    .FirstOrDefaultAsync(cancellationToken)
                    .ConfigureAwait(false);

                // The Id lookup lets a caller move a known row to a new scope when no row matches
                // the requested scope.
                if (localParameter == null && !string.IsNullOrEmpty(parameter.Id))
                {
                    localParameter = await dbContext.Parameter
                       .FirstOrDefaultAsync(w => w.Id == parameter.Id, cancellationToken)
                       .ConfigureAwait(false);
                }

                // The row comes from a tracking query, so assigning its properties is enough for
                // SaveChanges to issue an update.
                if (localParameter != null)
                {
                    localParameter.Name = parameter.Name;
                    localParameter.Value = parameter.Value;
                    localParameter.CompanyId = parameter.BackendCompanyId;
                    localParameter.BuisnessPremiseId = parameter.BuisnessPremiseId;
                    localParameter.ElectronicDeviceId = parameter.ElectronicDeviceId;
                    localParameter.UserId = parameter.UserId;
                    localParameter.ViewMode = parameter.ViewMode;
                }
                else
                {
                    await dbContext.Parameter.AddAsync((Mapper.Map<Parameter>(parameter)), cancellationToken);
                }

                // The local write is committed before any remote call, so a later remote failure
                // returns false while the local change stays saved.
                await dbContext.SaveChangesAsync(cancellationToken);

                if (query.SaveRemotely)
                {
                    // Cancellation at this point skips the remote save but still reports success,
                    // because the local row is already stored.
                    if (cancellationToken.IsCancellationRequested) return true;

                    // Fully qualified because the SaveParameterCommand alias at the top names the
                    // local Features command, not this RPC one.
                    var applicationCommand = new miteRen.Core.Application.Client.Features.RPC.Parameters.Commands.SaveParameterCommand()
                    {
                        Parameter = Mapper.Map<Parameter>(parameter)
                    };

                    var result = await Mediator.Send(applicationCommand, cancellationToken);

                    if (!result) return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

		/// <summary>
		/// Builds the refresh scope from the current POS device, using empty strings when there is
		/// no device. Only the success flag is returned, and the result payload is discarded.
		/// </summary>
		public async Task<bool> RefreshServerParameters(CancellationToken cancellationToken = default)
		{
			if (cancellationToken.IsCancellationRequested) return false;

			var cmd = new RefreshParametersCommand()
			{
				BuisnessPremiseId = PosContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
				CompanyId = PosContext.CurrentPosDevice?.CompanyID ?? string.Empty,
				ElectronicDeviceId = PosContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty
			};
			var (success, result) = await RemoteParameterService.RefreshServerParameters(cmd, cancellationToken);

			return success;
		}

        /// <summary>
        /// Fetches the FURS number status for the current premises and device and stores it as JSON
        /// under a fixed parameter name. Returns false when the query fails, returns no data, or
        /// throws.
        /// </summary>
        public async Task<bool> SetFURSNumberStatusParameter(CancellationToken cancellationToken = default)
        {
            try
            {
                var query = new GetFURSNumberStatusQuery()
                {
                    BuisnessPremiseId = PosContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
                    ElectronicDeviceId = PosContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty
                };

                var result = await Mediator.Send(query, cancellationToken);
                if (result is not null && result.Succeeded && result.Data is not null) 
                { 
                    var status = result.Data;

                    await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

                    // Updates the existing row for this company, premises and device when there is
                    // one, otherwise inserts a new row with a fresh id.
                    // UserId and ViewMode are left at their defaults.
                    var parameter = new Parameter
                    {
                        Id = GuidHelper.GetUUID(),
                        CompanyId = PosContext.CurrentPosDevice?.CompanyID ?? string.Empty,
                        Name = "FURSNumberStatusDto",
                        Value = JsonSerializer.Serialize(status),
                        BuisnessPremiseId = PosContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
                        ElectronicDeviceId = PosContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty
                    };

                    // The lookup ignores UserId and ViewMode, so a row holding this name and scope
                    // is reused whatever its user or view mode.
                    var existing = await dbContext.Parameter
                        .FirstOrDefaultAsync(w => w.Name == parameter.Name
                            && w.CompanyId == parameter.CompanyId
                            && w.BuisnessPremiseId == parameter.BuisnessPremiseId
                            && w.ElectronicDeviceId == parameter.ElectronicDeviceId, cancellationToken);

                    // On update only Value changes, and the freshly generated Id on the new object
                    // is discarded.
                    if (existing != null)
                        existing.Value = parameter.Value;
                    else
                        await dbContext.Parameter.AddAsync(parameter, cancellationToken);
                    await dbContext.SaveChangesAsync(cancellationToken);

                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same scope-then-Id upsert as SaveParameter. The remote command receives the DTO
        /// itself, and company-mode saves also spread the value to company-wide view rows.
        /// </summary>
        public async Task<bool> SaveViewParameter(SaveViewParameterCommand command,
			CancellationToken cancellationToken = default)
		{
            var parameter = command.Parameter;
			try
			{
				await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
                // Premises and device use plain equality here, while UserId treats null and empty
                // as equal, matching the rule in SaveParameter.
                var localParameter = await dbContext.Parameter.Where(w => w.Name == parameter.Name
                    && w.CompanyId == parameter.BackendCompanyId
                    && w.BuisnessPremiseId == parameter.BuisnessPremiseId
                    && w.ElectronicDeviceId == parameter.ElectronicDeviceId
                    && ((string.IsNullOrEmpty(parameter.UserId) && string.IsNullOrEmpty(w.UserId)) || w.UserId.Equals(parameter.UserId))
                    && w.ViewMode == parameter.ViewMode)
                    .FirstOrDefaultAsync(cancellationToken);

                if (localParameter == null && !string.IsNullOrEmpty(parameter.Id))
                {
                    localParameter = await dbContext.Parameter
                       .FirstOrDefaultAsync(w => w.Id == parameter.Id, cancellationToken);
                }

                if (localParameter != null)
                {
                    localParameter.Name = parameter.Name;
                    localParameter.Value = parameter.Value;
                    localParameter.CompanyId = parameter.BackendCompanyId;
                    localParameter.BuisnessPremiseId = parameter.BuisnessPremiseId;
                    localParameter.ElectronicDeviceId = parameter.ElectronicDeviceId;
                    localParameter.UserId = parameter.UserId;
                    localParameter.ViewMode = parameter.ViewMode;
                }
                else
                {
                    await dbContext.Parameter.AddAsync((Mapper.Map<Parameter>(parameter)), cancellationToken);
                }

                // This first SaveChanges commits the upsert on its own, so a failure in the
                // company step below returns false after the row is already stored.
                await dbContext.SaveChangesAsync(cancellationToken);

				if (command.SaveRemotely)
				{
					// Returning here also skips the company-wide propagation below.
					if (cancellationToken.IsCancellationRequested) return true;

					// The integer Mode is cast straight to the gRPC Mode enum, so its numeric
					// value carries over unchanged.
					var applicationCommand = new miteRen.Core.Application.Client.Features.RPC.Parameters.Commands.SaveViewParameterCommand()
					{
						Parameter = parameter,
						Mode = (miteRen.gRPC.Protos.Mode)command.Mode
					};

					var result = await Mediator.Send(applicationCommand, cancellationToken);

					// A remote rejection returns before the company step, so company-wide rows are
					// left untouched.
					if (!result) return false;
                }

                // Company mode makes the saved layout the company default for every premises,
                // device and user.
                if(command.Mode == (int)ViewLayoutMode.Company)
                {
                    // The filter is by company alone, so PresetViewState rows of every premises,
                    // device and user in the company are loaded and tracked.
                    var defaultCompanyView = await dbContext.Parameter.Where(w => w.CompanyId == parameter.BackendCompanyId && 
                    (w.Name == "PresetViewState" || w.Name == "DefaultCompanyView")).ToListAsync(cancellationToken); 

                    if(defaultCompanyView.FirstOrDefault(w => w.Name == "DefaultCompanyView") is null)
                    {
                        // The new DefaultCompanyView row is not in the loaded list, so the loop
                        // below leaves it alone. It is created with the value already set.
                        dbContext.Parameter.Add(new Parameter
                        {
                            Id = GuidHelper.GetUUID(),
							CompanyId = parameter.BackendCompanyId,
							Name = "DefaultCompanyView",
							Value = parameter.Value
                        });
					}

                    // Overwrites every loaded preset and default row, including the row just
                    // upserted if its name is PresetViewState.
                    foreach(var item in defaultCompanyView)
                    {
                        item.Value = parameter.Value;
                    }

                    // A second save, separate from the first, persists the propagated values and
                    // any new default row together.
                    await dbContext.SaveChangesAsync(cancellationToken);
				}

				return true;
            }
			catch (Exception)
			{
				return false;
			}
		}
    }
}
