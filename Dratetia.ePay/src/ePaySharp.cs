/*
 * Public enums for report formats, card state, logging levels, pin pad buttons and transaction
 * confirmation, plus the callback through which the library hands out log entries.
 */
namespace Dratetia.ePay;

public enum BatchReportPrintFormat
{
    ShortReport = 0,
    DetailedReport = 1,
    GroupedByAcquirer = 2,
    GroupedByAcquirerDetailed = 3
}

public enum CardState
{
    Unknown,
    NotInserted,
    Inserted
}

public interface IePayLogger
{
    /// <summary>
    /// Receives the level, a name, the text and an exception that may be null.
    /// </summary>
    void OnLog(LogLevel l, string name, string message, Exception e);
}

public enum LogLevel
{
    Trace = 1,
    Debug = 2,
    Info = 3,
    Warn = 4,
    Error = 5,
    Fatal = 6
}

public enum PinPadButton
{
    OnScreenButton = 1,
    Ok = 4,
    Stop = 6,
    Corr = 10,
    Help = 5,
    Menu = 11,
    Blanco = 12
}

public enum TransactionConfirmState
{
    /// <summary>
    /// Unknown is -1, so the states numbered from 0 cover the known confirmation steps.
    /// </summary>
    Unknown = -1,
    WaitingConfirm = 0,
    Confirmed = 1,
    Rejected = 2,
    WaitingCompletion = 3
}
