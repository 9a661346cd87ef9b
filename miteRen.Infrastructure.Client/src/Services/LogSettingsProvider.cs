/*
 * Serves logging settings read through MediatR queries, blocking on each send until it completes.
 * The logging level is queried once and cached until ResetLoggingLevel queries it again; when
 * nothing is stored, Warning is used and sent back to be saved. The archive age is queried on
 * every read and falls back to 30 days.
 */
using System.Linq.Expressions;
using AutoMapper;
using MediatR;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Interfaces.Logger;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Infrastructure.Client.Services;
public class LogSettingsProvider : ILogSettingsProvider
{
    private LogType? _loggingLevel;
    public int _archiveAfterDays;

    public LogSettingsProvider(IMediator mediator)
    {
        Mediator = mediator;
        _archiveAfterDays = 30;
    }

    public IMediator Mediator { get; }

    public LogType? LoggingLevel
    {
        get
        {
            // Queries only while the cache is null; GetLoggingLevel fills the cache itself through
            // the private setter.
            _loggingLevel ??= GetLoggingLevel();
            return _loggingLevel;
        }
        private set => _loggingLevel = value;
    }

    public int ArchiveAfterDays
    {
        get
        {
            // Queries again on every get, so a value set through the setter is replaced on the
            // next read.
            _archiveAfterDays = GetArchiveAfterDays();
            return _archiveAfterDays;
        }
        set => _archiveAfterDays = value;
    }

    public void ResetLoggingLevel()
    {
        LoggingLevel = GetLoggingLevel();
    }

    private LogType? GetLoggingLevel()
    {
        GetLoggingLevelQuery query = new();
        var storedLevel = Mediator.Send(query).GetAwaiter().GetResult();
        // The null-forgiving operator assumes the query result is never null; only its Data is
        // checked.
        if (storedLevel!.Data == null)
        {
            LoggingLevel = LogType.Warning;
            var cmd = new SetLoggingLevelCommand() { LoggingLevel = LoggingLevel };
            // The save command is not awaited, so a failure to store it goes unseen and Warning is
            // returned either way.
            _ = Mediator.Send(cmd);
            return LoggingLevel;
        }
        else
        {
            LoggingLevel = storedLevel.Data;
            return LoggingLevel;
        }
    }

    private int GetArchiveAfterDays()
    {
        // Falls back to 30 days when either the result or its Data is null.
        return Mediator.Send(new GetLogArchiveAfterDaysQuery()).GetAwaiter().GetResult()?.Data ?? 30;
    }
}
