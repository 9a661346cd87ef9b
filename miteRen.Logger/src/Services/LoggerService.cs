/*
 * Collects log entries, writes them to the database in batches and forwards stored rows to an
 * emitter. Three AddToLog overloads and the first-chance exception handler put each accepted entry
 * in a concurrent queue and signal LoggerSubject; every two seconds a non-empty window triggers
 * ProcessLogs, which drains the queue into the table. The last entry of that window then goes to
 * LogSenderSubject, whose throttle starts TrySendLogsAsync to read all rows, emit them and clear
 * the table on success. DatabaseLock keeps batch inserts apart from the emit-and-clear step, and
 * SendingLock with IsSending lets one upload run at a time.
 */
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.ExceptionServices;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Logger;
using miteRen.Common.Utils;
using ILogger = miteRen.Logger.Interfaces.ILogger;
using Timer = System.Threading.Timer;
using Log = miteRen.Core.Domain.Common.Entities.Log;

namespace miteRen.Logger.Services;

public class LoggerService : ILogger
{
    private readonly IDbContextFactory<LogDbContext> Factory;
    private readonly ILogEmitter LogEmitter;
    /// <summary>
    /// AddToLog drops entries whose LogType is above this level in enum order, and None turns off
    /// all logging; a null setting gives Error.
    /// </summary>
    private LogType LoggingLevel { get; init; } = LogType.Error;

    /// <summary>
    /// Set while a buffered window is being written; a window arriving meanwhile is skipped, but
    /// its entries stay in Queue for the next one.
    /// </summary>
    private bool IsProcessing;
    private bool IsSending;

    /// <summary>
    /// Carries each new entry only as a signal for the batch pipeline; the entries actually written
    /// come from Queue.
    /// </summary>
    private readonly Subject<Log> LoggerSubject = new();
    private readonly System.Collections.Concurrent.ConcurrentQueue<Log> Queue = new();

    /// <summary>
    /// Every path in this class takes only the read side, with a one-second timeout; an entry whose
    /// lock attempt times out is not queued.
    /// </summary>
    private readonly ReaderWriterLockSlim LogReaderWriterLock = new();

    private readonly Subject<Log> LogSenderSubject = new();
    /// <summary>
    /// Holds batches for SendLogs, which flattens all of them into one upload.
    /// </summary>
    private readonly Queue<IEnumerable<Log>> LogQueue = new();

    private readonly Lock DatabaseLock = new();
    private readonly Lock SendingLock = new();

    public LoggerService(IDbContextFactory<LogDbContext> factory, ILogSettingsProvider loggingSettings, ILogEmitter logEmitter)
    {
        Factory = factory;
        LogEmitter = logEmitter;
        LoggingLevel = loggingSettings.LoggingLevel ?? LogType.Error;

        // Log emission scheduler: each batch written to the database is announced here, and the
        // upload starts once no batch has been written for 15 seconds.
        LogSenderSubject
            .Throttle(TimeSpan.FromSeconds(15))
            .SubscribeOn(NewThreadScheduler.Default)
            .Select(log =>
            {
                // Started without awaiting, so the throttle pipeline is not held up by the upload;
                // the empty Subscribe below is what activates this chain.
                _ = Task.Run(() => TrySendLogsAsync());
                return log;
            })
            .Subscribe();

        // Database write scheduler
        LoggerSubject
            .Buffer(TimeSpan.FromSeconds(2))
            .Where(batch => batch.Any())
            .SubscribeOn(NewThreadScheduler.Default)
            .Select(log => log)
            .Subscribe(log =>
            {
                // Example: three entries arrive within one two-second window; ProcessLogs writes
                // them plus anything queued since, then the third is passed on to start the send
                // throttle.
                if (!IsProcessing)
                {
                    IsProcessing = true;
                    try
                    {
                        ProcessLogs();
                        LogSenderSubject.OnNext(log.Last());
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError($"[LoggerService] Internal error: {e}");
                    }
                    finally
                    {
                        IsProcessing = false;
                    }
                }
            });
    }

    public void SubscribeHandlers()
    {
        // Subscribing more than once attaches the handlers again, so each exception would be
        // logged once per subscription; pair each call with UnsubscribeHandlers.
        AppDomain.CurrentDomain.FirstChanceException += OnFirstChanceException;
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
    }

    public void UnsubscribeHandlers()
    {
        AppDomain.CurrentDomain.FirstChanceException -= OnFirstChanceException;
        AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
    }

    public void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
    }

    public void OnFirstChanceException(object? sender, FirstChanceExceptionEventArgs e)
    {
        try
        {
            if (LoggingLevel == LogType.None) return;
            if (e == null) return;

            // Exceptions whose Source is "miteRen.Logger" are skipped so failures inside the
            // logger do not feed back into it, and FilterLog drops the listed kinds; unlike
            // AddToLog, the level check here only tests for None.
            if (e.Exception.Source?.Equals("miteRen.Logger") != true && FilterLog(sender, e))
            {
                // Every captured exception is recorded as an Error entry with its type name as
                // title and its HResult as code.
                var log = new Log
                {
                    Id = GuidHelper.GetUUID(),
                    LogType = LogType.Error,
                    LogTime = DateTime.Now,
                    LogTitle = e.Exception.GetType().FullName ?? string.Empty,
                    Value = e.Exception.Message,
                    CallStack = e.Exception.StackTrace ?? string.Empty,
                    ErrorCode = e.Exception.HResult
                };

                if (LogReaderWriterLock.TryEnterReadLock(TimeSpan.FromMilliseconds(1000)))
                {
                    try
                    {
                        Queue.Enqueue(log);
                        LoggerSubject.OnNext(log);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"[LoggerService] Internal error: {ex}");
                    }
                    finally
                    {
                        LogReaderWriterLock.ExitReadLock();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Trace.TraceError($"[LoggerService] Internal error: {ex}");
        }
    }

    private void ProcessLogs()
    {
        try
        {
            List<Log>? logs = null;
            // If the read lock cannot be taken within a second, logs stays null, an empty list is
            // saved and the queued entries wait for the next window.
            if (LogReaderWriterLock.TryEnterReadLock(TimeSpan.FromMilliseconds(1000)))
            {
                try
                {
                    // Entries are taken out one at a time under a shared lock, so one enqueued
                    // meanwhile is either taken too or left for the next window.
                    logs = [];
                    while (Queue.TryDequeue(out var queued))
                        logs.Add(queued);
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"[LoggerService] Internal error: {ex}");
                }
                finally
                {
                    LogReaderWriterLock.ExitReadLock();
                }
            }
            // Holding DatabaseLock means this insert cannot run between SendLogs emitting the
            // table's rows and clearing them.
            using (DatabaseLock.EnterScope())
            using (var ctx = Factory.CreateDbContext())
                ctx.InsertLogs(logs ?? new List<Log>());
        }
        catch (Exception e)
        {
            Trace.TraceError($"[LoggerService] Internal error: {e}");
        }
    }

    /// <summary>
    /// Returns false for null arguments, for TaskCanceledException and for exceptions whose HResult
    /// is in the fixed list, so none of those are logged.
    /// </summary>
    private static bool FilterLog(object? sender, FirstChanceExceptionEventArgs e)
    {
        if (e == null) return false;
        if (e.Exception.GetType() == typeof(TaskCanceledException)) return false;
        int[] errorCodes = [
            unchecked((int)0x80131522),
            unchecked((int)0x80070057),
            unchecked((int)0x00000120),
            unchecked((int)0x80131620)
        ];
        return !errorCodes.Contains(e.Exception.HResult);
    }

    public void AddToLog(Log log)
    {
        try
        {
            if (LoggingLevel == LogType.None) return;
            // For example, with the level Error an entry whose LogType comes after Error in the
            // enum is rejected here.
            if (LoggingLevel < log.LogType) return;
            
            if (LogReaderWriterLock.TryEnterReadLock(TimeSpan.FromMilliseconds(1000)))
            {
                try
                {
                    Queue.Enqueue(log);
                    LoggerSubject.OnNext(log);
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"[LoggerService] Internal error: {ex}");
                }
                finally
                {
                    LogReaderWriterLock.ExitReadLock();
                }
            }
        }
        catch (Exception e)
        {
            Trace.TraceError($"[LoggerService] Internal error: {e}");
        }
    }

    public void AddToLog(LogDto log)
    {
        try
        {
            if (LoggingLevel == LogType.None) return;
            if (LoggingLevel < log.LogType) return;
            
            if (LogReaderWriterLock.TryEnterReadLock(TimeSpan.FromMilliseconds(1000)))
            {
                try
                {
                    // All DTO fields are copied except LogTime, which is set to the moment of
                    // enqueueing.
                    var Log = new Log
                    {
                        Id = log.Id,
                        LogType = log.LogType,
                        LogTime = DateTime.Now,
                        CallStack = log.CallStack,
                        ErrorCode = log.ErrorCode,
                        LogTitle = log.LogTitle,
                        Value = log.Value
                    };
                    Queue.Enqueue(Log);
                    LoggerSubject.OnNext(Log);
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"[LoggerService] Internal error: {ex}");
                }
                finally
                {
                    LogReaderWriterLock.ExitReadLock();
                }
            }
        }
        catch (Exception ex)
        {
            Trace.TraceError($"[LoggerService] Internal error: {ex}");
        }
    }

    public void AddToLog(string Title, string Value, LogType LogType = LogType.Info)
    {
        try
        {
            if (LoggingLevel == LogType.None) return;
            if (LoggingLevel < LogType) return;
            
            if (LogReaderWriterLock.TryEnterReadLock(TimeSpan.FromMilliseconds(1000)))
            {
                try
                {
                    // The call stack is captured here, so its first frame is this AddToLog
                    // overload rather than its caller.
                    var log = new Log
                    {
                        LogType = LogType,
                        LogTitle = Title,
                        Value = Value,
                        CallStack = new StackTrace().ToString()
                    };
                    Queue.Enqueue(log);
                    LoggerSubject.OnNext(log);
                }
                catch (Exception e)
                {
                    Trace.TraceError($"[LoggerService] Internal error: {e}");
                }
                finally
                {
                    LogReaderWriterLock.ExitReadLock();
                }
            }
        }
        catch (Exception ex)
        {
            Trace.TraceError($"[LoggerService] Internal error: {ex}");
        }
    }

    private Task<bool> SendLogs(Queue<IEnumerable<Log>> LogQueue)
    {
        try
        {
            bool IsSent = false;
            // EmitLogs is waited on synchronously inside the lock, so batch inserts from
            // ProcessLogs wait for the whole upload.
            using (DatabaseLock.EnterScope())
            {
                var logDto = new AdminServiceLogDto
                {
                    Logs = LogQueue
                        .SelectMany(s => s)
                        .Select(s1 => new LogDto
                        {
                            Id = s1.Id,
                            LogType = s1.LogType,
                            LogTime = s1.LogTime,
                            CallStack = s1.CallStack,
                            ErrorCode = s1.ErrorCode,
                            LogTitle = s1.LogTitle,
                            Value = s1.Value
                        })
                        .ToList()
                };
                
                IsSent = LogEmitter.EmitLogs(logDto).GetAwaiter().GetResult();

                if (IsSent)
                {
                    using var context = Factory.CreateDbContext();
                    // Only a successful emit clears the table, and it clears all rows; after a
                    // failure the rows stay and are sent again on the next attempt.
                    context.ClearLogs();
                }
            }

            return Task.FromResult(IsSent);
        }
        catch (Exception e)
        {
            Trace.TraceError($"[LoggerService] Internal error: {e}");
            // Exceptions are traced and reported as an unsent result rather than thrown.
            return Task.FromResult(false);
        }
    }

    private async Task TrySendLogsAsync()
    {
        // Only the flag check and set are under the lock; a second caller that finds IsSending
        // true returns at once instead of waiting.
        using (SendingLock.EnterScope())
        {
            if (IsSending) return;
            IsSending = true;
        }
        try
        {
            await using var context = await Factory.CreateDbContextAsync();
            // Reads every row currently in the table, not only the batch that triggered the send.
            var logs = context.Logs.ToList();
            if(logs.Count > 0) {
                // LogQueue is drained after each attempt; rows not sent stay in the table and are
                // read again next time.
                LogQueue.Enqueue(logs);
                await SendLogs(LogQueue);
                LogQueue.Clear();
            }
        }
        catch (Exception e)
        {
            Trace.TraceError($"[LoggerService] Internal error: {e}");
        }
        finally
        {
            // Reset in finally so a failed read or send does not block later uploads.
            IsSending = false;
        }
    }
}
