using System.Runtime.ExceptionServices;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Core.Domain.Common.Entities;

namespace miteRen.Logger.Interfaces;

/// <summary>
/// The application's log: entries are queued and written to the local log database.
/// </summary>
public interface ILogger
{
    void SubscribeHandlers();
    void UnsubscribeHandlers();
    void OnUnhandledException(object sender, UnhandledExceptionEventArgs e);
    void OnFirstChanceException(object? sender, FirstChanceExceptionEventArgs e);
    void AddToLog(Log log);
    void AddToLog(LogDto log);
    void AddToLog(string Title, string Value, LogType LogType = LogType.Info);
}
