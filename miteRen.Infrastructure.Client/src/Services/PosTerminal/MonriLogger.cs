using Dratetia.ePay;
using miteRen.Common.Enumerations;
using miteRen.Logger.Interfaces;


namespace miteRen.Infrastructure.Client.Services.PosTerminal;

/// <summary>
/// Forwards payment library log entries to the application logger. The exception argument is
/// dropped.
/// </summary>
public class MonriLogger : IePayLogger
{
    public MonriLogger(ILogger logger)
    {
        Logger = logger;
    }

    private ILogger Logger { get; }

    public void OnLog(LogLevel l, string name, string message, Exception? e)
    {
        Logger.AddToLog(name, message, ConvertLogLevel(l));
    }

    /// <summary>
    /// Several levels are mapped on purpose away from their names; for example Warn is logged as
    /// Info and Fatal as Exception. Any unlisted level falls back to Error.
    /// </summary>
    private static LogType ConvertLogLevel(LogLevel logLevel)
    {
        return logLevel switch
        {
            LogLevel.Fatal => LogType.Exception,
            LogLevel.Debug => LogType.Debug,
            LogLevel.Warn => LogType.Info,
            _ => LogType.Error
        };
    }
}
