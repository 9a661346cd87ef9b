/*
 * Holds one certificate at a time behind a lock and raises CertificateExpired once, when that
 * certificate's NotAfter has passed. Each SetCertificate replaces the cached model, clears the
 * raised flag and re-arms a single one-shot timer that is created on first use. The wait is
 * capped, so a long-lived certificate wakes the callback several times. Each wake measures the
 * remaining validity again and reschedules until none is left. Dispose stops the timer, and later
 * SetCertificate calls throw.
 */
using miteRen.Core.Application.Client.Services;
using System.Security.Cryptography.X509Certificates;
using miteRen.Common.Models;
using miteRen.Infrastructure.Client.Helpers;


namespace miteRen.Infrastructure.Client.Services;
/// <summary>
///     Caches an opened X.509 certificate and raises an event when it expires.
///     Expiration is scheduled from the certificate <see cref="X509Certificate2.NotAfter"/>
///     value, avoiding a permanent periodic polling loop for a slowly changing resource.
/// </summary>
public class CertificateCacheService : ICertificateCacheService, IDisposable
{
    /// <summary>
    /// Upper bound for one timer wait: a certificate with 50 days left is reached through waits of
    /// 20, 20 and 10 days.
    /// </summary>
    private static readonly TimeSpan MaximumTimerInterval = TimeSpan.FromDays(20);

    private readonly Lock _sync = new();
    private readonly TimeProvider _timeProvider;

    /// <summary>
    /// Kept one-shot with an infinite period, so every wake happens only because it was explicitly
    /// rescheduled.
    /// </summary>
    private ITimer? _expirationTimer;
    private DateTime _certificateExpirationUtc;
    /// <summary>
    /// Stops the event from firing twice for the same certificate; it is reset whenever a new
    /// certificate is set.
    /// </summary>
    private bool _expirationRaised;
    private bool _disposed;

    public CertificateCacheService(TimeProvider? timeProvider = null)
    {
        // A supplied TimeProvider supplies both the clock and the timer; null falls back to the
        // system provider.
        _timeProvider = timeProvider ?? TimeProvider.System;
    }

    private CertificateModel? Certificate { get; set; }

    /// <summary>
    ///     Raised once when the cached certificate reaches its expiration time.
    ///     No further ticks are scheduled after the event, so periodic work stops
    ///     until App restart or certificate replacement.
    /// </summary>
    public event Action? CertificateExpired;

    /// <summary>
    ///     Returns the most recently registered certificate, or <see langword="null"/>.
    /// </summary>
    public CertificateModel? GetCertificate()
    {
        lock (_sync)
        {
            return Certificate;
        }
    }

    /// <summary>
    ///     Registers <paramref name="certificate"/> as the latest <paramref name="alias"/> flow
    ///     certificate and schedules expiration based on
    ///     <see cref="X509Certificate2.NotAfter"/>.
    /// </summary>
    public void SetCertificate(X509Certificate2 certificate, string alias, bool isServerCert)
    {
        SetCertificate(new CertificateModel(certificate, alias, isServerCert));
    }

    /// <summary>
    ///     Registers <paramref name="certificate"/> as the latest certificate and schedules expiration based on
    ///     <see cref="X509Certificate2.NotAfter"/>.
    /// </summary>
    public void SetCertificate(X509Certificate2 certificate, bool isServerCert)
    {
        // An empty FriendlyName falls back to a name derived by CertificateHelper.
        var alias = !string.IsNullOrEmpty(certificate.FriendlyName) ? certificate.FriendlyName : CertificateHelper.GetCertificateName(certificate);
        SetCertificate(new CertificateModel(certificate, alias, isServerCert));
    }

    private void SetCertificate(CertificateModel certificate)
    {
        lock (_sync)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);

            Certificate = certificate;

            // NotAfter is local time, so it is converted once here and later compared with the
            // provider's UTC now.
            _certificateExpirationUtc = certificate.Certificate.NotAfter.ToUniversalTime();
            _expirationRaised = false;

            // Callback is captured by TimeProvider and remains correct because
            // the timer is only created/destroyed here and in Dispose, both of which
            // happen under the lock.
            _expirationTimer ??= _timeProvider.CreateTimer(
                ExpirationTimerElapsed, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

            ScheduleExpirationLocked();
        }
    }

    private void ExpirationTimerElapsed(object? state)
    {
        lock (_sync)
        {
            // Drops callbacks that arrive after disposal or after the event has already fired.
            if (_disposed || Certificate is null || _expirationRaised)
            {
                return;
            }

            var remaining = GetRemainingValidityLocked();

            // Timers are not a real-time contract, so reschedule if the
            // configured expiration has not actually arrived yet.
            if (remaining > TimeSpan.Zero)
            {
                ScheduleExpirationLocked(remaining);
                return;
            }

            _expirationRaised = true;
            // The timer is parked before the lock is released, so no further wake is queued for
            // this certificate.
            _expirationTimer?.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        // The event is raised outside the lock, so subscriber code does not run while other
        // threads wait on _sync.
        RaiseCertificateExpired();
    }

    /// <summary>
    ///     Schedules the next wakeup based on the certificate's validity.
    /// </summary>
    private void ScheduleExpirationLocked()
    {
        ScheduleExpirationLocked(GetRemainingValidityLocked());
    }

    /// <summary>
    ///     Schedules the next wakeup towards this certificate's expiration,
    ///     clamped to the supported timer interval range.
    /// </summary>
    private void ScheduleExpirationLocked(TimeSpan remaining)
    {
        // A remaining validity of zero or less schedules an immediate wake, which then raises the
        // event; otherwise the wait is the smaller of the remaining time and 20 days.
        var dueTime = remaining <= TimeSpan.Zero
            ? TimeSpan.Zero
            : TimeSpan.FromTicks(Math.Min(remaining.Ticks, MaximumTimerInterval.Ticks));

        _expirationTimer?.Change(dueTime, Timeout.InfiniteTimeSpan);
    }

    private TimeSpan GetRemainingValidityLocked()
    {
        return _certificateExpirationUtc - _timeProvider.GetUtcNow().UtcDateTime;
    }

    private void RaiseCertificateExpired()
    {
        var handler = CertificateExpired;
        if (handler is null)
        {
            return;
        }

        // Subscriber exceptions must not propagate into the TimeProvider callback thread.
        foreach (Action invocation in handler.GetInvocationList().Cast<Action>())
        {
            // Each handler is invoked on its own, so one throwing subscriber does not stop the
            // rest from running.
            try
            {
                invocation();
            }
            catch (Exception)
            {
            }
        }
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);

        ITimer? timer;

        lock (_sync)
        {
            if (_disposed)
            {
                return;
            }

            // The timer is detached under the lock but disposed after the lock is released.
            // Subscribers are dropped so the instance keeps no references to them.
            _disposed = true;
            timer = _expirationTimer;

            _expirationTimer = null;

            CertificateExpired = null;
        }

        timer?.Dispose();
    }
}
