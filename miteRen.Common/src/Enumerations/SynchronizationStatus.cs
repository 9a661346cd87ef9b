/*
 * Tracks the synchronization state of a record: zero is Synchronized, and the other members name a
 * pending sync kind, a failure, Syncing, Ignore or Ansent.
 */
namespace miteRen.Common.Enumerations;

public enum SynchronizationStatus
{
    Synchronized = 0,
    FullSync = 1,
    VoidSync = 2,
    FiscalizationSync = 3,
    PaymentSync = 4,
    PrintCopySync = 5,
    TechnicalCorrection = 6,
    Failed = 7,
    PrintCopyFailed = 8,
    Syncing = 9,
    Ignore = 10,
    Ansent = 11
}
