/*
 * Exposes a read-only, nullable logging level and an archive age in days, plus a way to reset the
 * level.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.Interfaces.Logger;

public interface ILogSettingsProvider
{
    LogType? LoggingLevel { get; }  //ReadyOnly
    int ArchiveAfterDays { get; } //ReadyOnly

    void ResetLoggingLevel();
}
