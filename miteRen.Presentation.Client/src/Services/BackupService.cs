/*
 * Makes at most one compressed copy per local calendar day of a company's SQLite database, and
 * deletes older copies. The constructor fixes both paths from the current device's CompanyID: the
 * database lives under the application folder and the backups under the machine-wide program data
 * folder. CreateCompressedBackupAsync copies the live database to a temporary .db file with
 * SQLite's online backup, zips it, deletes the temporary file and prunes old archives.
 * StartScheduler runs that check once an hour on a background task until StopScheduler cancels the
 * shared token.
 */
using Microsoft.Data.Sqlite;
using miteRen.Core.Application.Client.Services;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Services
{
    public class BackupService
    {
        private readonly string _dbPath;
        private readonly string _backupDir;
        /// <summary>
        /// Created by StartScheduler and null until then, so StopScheduler can be called before the
        /// scheduler has ever run.
        /// </summary>
        private CancellationTokenSource _cts;
        private bool _schedulerStarted;

        /// <summary>
        /// Throws before any path is built, because both the database path and the backup folder
        /// depend on CompanyID and would otherwise point at a shared or wrong location.
        /// </summary>
        public BackupService(IPosAppContext context)
        {
            // Ensure the CurrentPosDevice is set before using it
            if (context.CurrentPosDevice == null || string.IsNullOrEmpty(context.CurrentPosDevice.CompanyID))
            {
                throw new InvalidOperationException("CurrentPosDevice or CompanyID is not set.");
            }

            var programDataRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var per_data_path = Path.Combine(AppContext.BaseDirectory, "Data", "companies", context.CurrentPosDevice.CompanyID, "miteRen.db");
            _dbPath = per_data_path;
            _backupDir = Path.Combine(programDataRoot, "miteRen", "Backups", context.CurrentPosDevice.CompanyID);

            if (!Directory.Exists(_backupDir))
                Directory.CreateDirectory(_backupDir);
        }

        public async Task CreateCompressedBackupAsync()
        {
            try
            {
                // Checked here as well as in the scheduler, so a direct call also skips work once
                // any archive was created today.
                if (TodayBackupExists())
                    return;

                if (!File.Exists(_dbPath))
                    return;

                var timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                var tempDbPath = Path.Combine(_backupDir, $"backup_{timestamp}.db");
                var zipPath = Path.Combine(_backupDir, $"backup_{timestamp}.zip");

                // Use SQLite Online Backup API to copy DB file
                using (var sourceConn = new SqliteConnection($"Data Source={_dbPath};Mode=ReadOnly;Pooling=false"))
                using (var destConn = new SqliteConnection($"Data Source={tempDbPath};Pooling=false"))
                {
                    // Pooling=false means disposing the connections really closes them, which
                    // releases the file handles before the temporary file is zipped and deleted.
                    await sourceConn.OpenAsync();
                    await destConn.OpenAsync();

                    // The online backup copies a consistent snapshot page by page even while other
                    // connections use the source, which a plain file copy would not guarantee.
                    sourceConn.BackupDatabase(destConn);
                }

                // Ensure file is flushed and closed
                await Task.Delay(100);

                // Compress the temp DB file into a ZIP archive
                using (var zipStream = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    // The entry is named after the temporary file, so unzipping yields
                    // backup_<timestamp>.db.
                    zipStream.CreateEntryFromFile(tempDbPath, Path.GetFileName(tempDbPath), CompressionLevel.Optimal);
                }

                File.Delete(tempDbPath);

                // Any exception in these steps is swallowed by the catch below, so callers always
                // get a completed task and never see a failure.
                CleanupOldBackups(30);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses each archive's file creation time, not the timestamp in its name; with 30 days
        /// kept, a zip created 31 days ago is deleted and one created 29 days ago stays.
        /// </summary>
        private void CleanupOldBackups(int daysToKeep)
        {
            var cutoff = DateTime.Now.AddDays(-daysToKeep);

            foreach (var file in Directory.GetFiles(_backupDir, "*.zip"))
            {
                var creationTime = File.GetCreationTime(file);
                if (creationTime < cutoff)
                {
                    File.Delete(file);
                }
            }
        }

        // Start a scheduler that checks every hour for daily backup
        public void StartScheduler()
        {
            if (_schedulerStarted)
                return;

            _schedulerStarted = true;
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            // Fire-and-forget loop: the task is not stored, so nothing awaits it or observes its
            // end.
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        if (!TodayBackupExists())
                            await CreateCompressedBackupAsync();
                    }
                    catch { }

                    // Cancelling the token makes this wait throw outside the try, which ends the
                    // loop immediately instead of after the next hourly check.
                    await Task.Delay(TimeSpan.FromHours(1), token);
                }
            }, token);
        }

        /// <summary>
        /// Only .zip files count, so a temporary .db left in the folder does not mark the day as
        /// done; the comparison uses local dates.
        /// </summary>
        private bool TodayBackupExists()
        {
            var today = DateTime.Now.Date;
            var files = Directory.EnumerateFiles(_backupDir, "*.zip");

            foreach (var file in files)
            {
                var creationDate = File.GetCreationTime(file).Date;
                if (creationDate == today)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only cancels the token; _schedulerStarted stays true, so a later StartScheduler call
        /// returns without starting a new loop.
        /// </summary>
        public Task StopScheduler()
        {
            return _cts?.CancelAsync() ?? Task.CompletedTask;
        }
    }
}
