/*
 * Declares the store of per-device POS settings: registration records, client identifier,
 * certificate, license date, server time, price segment, warehouse use, window layout, URLs,
 * client version, logging level, copy document type, register sync time and log archiving. Most
 * members take a dedicated query or command object plus an optional cancellation token and return
 * either a flag or the requested value. Setters generally come paired with getters for the same
 * setting. Callers must handle null from the nullable results, such as the server time, logging
 * level, copy document type and certificate.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.PosAppContext.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Features.Certificate.DTOs;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPosDeviceConfigurationService
    {
        Task<PosDeviceConfigurationDto> GetConfiguration(GetConfigurationsQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns the resulting identifier as a string; GetClientId reads it later through a
        /// separate query.
        /// </summary>
        Task<string> InitializeClientId(InitializeClientIdCommand command, CancellationToken cancellationToken = default);
        Task<string> GetClientId(GetClientIdQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Removes every stored device configuration, while DeleteDeviceConfig removes only the one
        /// named in a RemoveRegistrationCommand.
        /// </summary>
        Task<bool> DeleteAllDeviceConfig(DeleteAllPosDeviceConfigCommand command, CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike most members, the token here has no default, so each caller must pass one, even
        /// if it is CancellationToken.None.
        /// </summary>
        Task<bool> DeleteDeviceConfig(RemoveRegistrationCommand request, CancellationToken cancellationToken);
        /// <summary>
        /// Answers only whether a configuration with the given server identifier is stored, as a
        /// flag, without returning the entry.
        /// </summary>
        Task<bool> GetDeviceConfigExistByServerId(GetDeviceConfigExistByServerIdQuery query, CancellationToken cancellationToken = default);
        Task<IEnumerable<PosDeviceConfigurationItemDto>> GetDeviceConfigList(GetDeviceConfigListQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns only the count; GetDeviceConfigList returns the entries themselves.
        /// </summary>
        Task<int> GetDeviceConfigCount(GetDeviceConfigCountQuery query, CancellationToken cancellationToken = default);
        Task<PosDeviceConfigurationItemDto> GetDevice(GetDeviceQuery query, CancellationToken cancellationToken = default);
        Task<PosDeviceConfigurationItemDto> GetFirstDevice(GetFirstDeviceQuery query, CancellationToken cancellationToken = default);
        Task<bool> AddPosDeviceConfig(AddPosDeviceConfigCommand command, CancellationToken cancellationToken = default);
        Task<bool> UpdatePosDeviceConfig(UpdatePosDeviceConfigCommand command, CancellationToken cancellationToken = default);
        Task<bool> AddSetCertificateConfig(AddCertificateConfigCommand command, CancellationToken cancellationToken = default);
        Task<string> GetCertificateId(GetCertificateIdCommand command, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns a LicenseDto instead of a flag, so the caller receives the resulting license
        /// data; ClearLicenseDate is the matching clear operation.
        /// </summary>
        Task<LicenseDto> SetLicenseDate(SetLicenseDateCommand command, CancellationToken cancellationToken = default);
        /// <summary>
        /// The result is nullable, so callers must handle the null case before using the value.
        /// </summary>
        Task<DateTime?> GetServerTime(GetServerTimeQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes raw company, business premise and electronic device identifiers instead of a
        /// command object, and accepts no token; priceSegment is nullable, so null can be passed.
        /// </summary>
        Task<bool> SetDefaultPriceSegment(string companyId, string businessPremiseId, string electronicDeviceId, string? priceSegment);
        Task<bool> ClearLicenseDate(ClearLicenseDateCommand command, CancellationToken cancellationToken = default);
        /// <summary>
        /// Like DeleteDeviceConfig, this requires an explicit token.
        /// </summary>
        Task<bool> SetWarehouseUseConfig(SetWarehouseUseCommand request, CancellationToken cancellationToken);
        Task<bool> UpdateWindowConfig(UpdateWindowConfigCommand command, CancellationToken cancellationToken = default);
        Task<bool> SetClientVersion(SetClientVersionCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get configuration settings of windows and fullscreen margins 
        /// </summary>
        Task<WindowConfigurationDto> GetWindowConfig(GetWindowConfigQuery command, CancellationToken cancellationToken = default);
        /// <summary>
        /// The result is nullable, so callers must handle the case where no level is returned;
        /// SetLoggingLevel is the matching setter.
        /// </summary>
        Task<LogType?> GetLoggingLevel(GetLoggingLevelQuery request, CancellationToken cancellationToken = default);
        Task<bool> SetLoggingLevel(SetLoggingLevelCommand request, CancellationToken cancellationToken = default);
        /// <summary>
        /// The result is nullable like the logging level; SetItemCopyDocumentType is the matching
        /// setter.
        /// </summary>
        Task<ItemCopyDocumentType?> GetItemCopyDocumentType(GetItemCopyDocumentTypeQuery query, CancellationToken cancellationToken= default);
        Task<bool> SetItemCopyDocumentType(SetItemCopyDocumentTypeCommand request, CancellationToken cancellationToken = default);

        Task<bool> SetUrlConfiguration(SetUrlCommand command, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes a RegisterDeviceDto directly with no token, so this signature offers no way to
        /// cancel the call.
        /// </summary>
        Task<bool> RefreshDeviceRegistration(RegisterDeviceDto device);

        /// <summary>
        /// Sets the in posdeviceconfiguration of the value of last time we synced the register entries
        /// </summary>
        Task<bool> SetLastRegisterSyncTime(SetLastRegisterSyncTimeCommand request, CancellationToken cancellationToken =default);

        /// <summary>
        /// Gets the value from posdeviceconfiguration of the value of last time we synced the register entries
        /// </summary>
        Task<DateTime?> GetLastRegisterSyncTime(GetLastRegisterSyncTimeQuery request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a plain int, so unlike the nullable getters here it always yields a number;
        /// SetLogArchiveAfterDays stores it.
        /// </summary>
        Task<int> GetLogArchiveAfterDays(GetLogArchiveAfterDaysQuery request, CancellationToken cancellationToken = default);

        Task<bool> SetLogArchiveAfterDays(SetLogArchiveInDaysCommand request, CancellationToken cancellationToken = default);
        /// <summary>
        /// The result is nullable, so callers must check for null before reading certificate
        /// details.
        /// </summary>
        Task<CertificateInfoDto?> GetCertificate(GetCertificateQuery command, CancellationToken cancellationToken = default);
    }
}
