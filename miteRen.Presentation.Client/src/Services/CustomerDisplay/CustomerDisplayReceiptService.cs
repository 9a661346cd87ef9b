/*
 * Keeps one snapshot of the receipt on the customer display for whichever register document is
 * active, the invoice or the delivery note, and rebuilds it from the attached view models. Every
 * state change happens under a lock, and Changed is raised only after the lock is released. A
 * receipt is Active while it is edited and PaymentFinishing while it is settled, which freezes
 * live updates. It then becomes Completed and is held for a fixed window by a cancellable delay
 * before it falls back to the live document. Line discounts come from a header discount followed
 * by up to three row discounts, each rounded to two decimals.
 */
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Extensions;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

/// <summary>
/// App-local projection of the active receipt and its short post-payment display window.
/// </summary>
public sealed class CustomerDisplayReceiptService
{
    /// <summary>
    /// Guards every mutable field below, and callers of the private helpers are expected to hold
    /// it. Changed is raised outside the lock, so handlers run without holding it.
    /// </summary>
    private readonly object _gate = new();
    private static readonly TimeSpan CompletedRetention = TimeSpan.FromSeconds(5);

    private RegisterInvoiceViewModel? _invoiceViewModel;
    private RegisterDeliveryNoteViewModel? _deliveryNoteViewModel;
    private CustomerDisplayDocumentType _activeDocumentType;
    private CustomerDisplayReceiptSnapshot? _snapshot;
    /// <summary>
    /// DateTime.MinValue means no completed window is running. PublishLive and
    /// OnNewDocumentInitialized compare this value with UtcNow.
    /// </summary>
    private DateTime _completedUntilUtc = DateTime.MinValue;
    /// <summary>
    /// Cancels the pending clear of a completed receipt, and its identity also marks which
    /// completed window is current.
    /// </summary>
    private CancellationTokenSource? _completedCancellation;

    public event EventHandler<CustomerDisplayReceiptChangedEventArgs>? Changed;

    public CustomerDisplayReceiptSnapshot? Snapshot
    {
        get
        {
            lock (_gate)
            {
                return _snapshot;
            }
        }
    }

    public CustomerDisplayDocumentType ActiveDocumentType
    {
        get
        {
            lock (_gate)
            {
                return _activeDocumentType;
            }
        }
    }

    /// <summary>
    /// Unsubscribes any earlier view model so that only the newest one drives the display.
    /// Re-attaching the same instance does not double its handlers. The initial publish does not
    /// animate and is ignored unless Invoice is the active type.
    /// </summary>
    public void Attach(RegisterInvoiceViewModel viewModel)
    {
        if (_invoiceViewModel is not null)
        {
            _invoiceViewModel.OnDocumentItemsChanged -= OnInvoiceDocumentItemsChanged;
            _invoiceViewModel.OnNewDocumentInitialized -= OnInvoiceNewDocumentInitialized;
        }

        _invoiceViewModel = viewModel;
        viewModel.OnDocumentItemsChanged += OnInvoiceDocumentItemsChanged;
        viewModel.OnNewDocumentInitialized += OnInvoiceNewDocumentInitialized;
        PublishInvoiceLive(viewModel.Document, viewModel.Currency, false);
    }

    public void Attach(RegisterDeliveryNoteViewModel viewModel)
    {
        if (_deliveryNoteViewModel is not null)
        {
            _deliveryNoteViewModel.OnDocumentItemsChanged -= OnDeliveryNoteDocumentItemsChanged;
            _deliveryNoteViewModel.OnNewDocumentInitialized -= OnDeliveryNoteNewDocumentInitialized;
        }

        _deliveryNoteViewModel = viewModel;
        viewModel.OnDocumentItemsChanged += OnDeliveryNoteDocumentItemsChanged;
        viewModel.OnNewDocumentInitialized += OnDeliveryNoteNewDocumentInitialized;

        // The delivery note is published only when it is already the active document.
        if (ActiveDocumentType == CustomerDisplayDocumentType.DeliveryNote)
            PublishDeliveryNoteLive(viewModel.Document, viewModel.Currency, false);
    }

    public void ActivateInvoice()
    {
        Activate(CustomerDisplayDocumentType.Invoice);
    }

    public void ActivateDeliveryNote()
    {
        Activate(CustomerDisplayDocumentType.DeliveryNote);
    }

    /// <summary>
    /// Does nothing if the type is already active, so a running completed window survives.
    /// Switching type ends that window and rebuilds from the newly active view model, giving null
    /// if none is attached or it has no items.
    /// </summary>
    private void Activate(CustomerDisplayDocumentType documentType)
    {
        lock (_gate)
        {
            if (_activeDocumentType == documentType)
                return;

            CancelCompletedRetention();
            _activeDocumentType = documentType;
            _snapshot = CreateActiveSnapshot();
        }

        NotifyChanged();
    }

    /// <summary>
    /// Runs only for an active invoice that has items. The snapshot is frozen in PaymentFinishing,
    /// so PublishLive and OnNewDocumentInitialized ignore edits until EndPaymentFinishing or
    /// ShowCompleted replaces it.
    /// </summary>
    public void ShowPaymentFinishing()
    {
        lock (_gate)
        {
            if (_activeDocumentType != CustomerDisplayDocumentType.Invoice
                || _invoiceViewModel is null
                || _invoiceViewModel.Document.Items.Count == 0)
            {
                return;
            }

            CancelCompletedRetention();
            _snapshot = CreateSnapshot(
                _invoiceViewModel.Document,
                _invoiceViewModel.Currency,
                CustomerDisplayReceiptState.PaymentFinishing);
        }

        NotifyChanged();
    }

    /// <summary>
    /// Mirrors ShowPaymentFinishing for the delivery note and reuses the same PaymentFinishing
    /// state.
    /// </summary>
    public void ShowDeliveryNoteFinishing()
    {
        lock (_gate)
        {
            if (_activeDocumentType != CustomerDisplayDocumentType.DeliveryNote
                || _deliveryNoteViewModel is null
                || _deliveryNoteViewModel.Document.Items.Count == 0)
            {
                return;
            }

            CancelCompletedRetention();
            _snapshot = CreateSnapshot(
                _deliveryNoteViewModel.Document,
                _deliveryNoteViewModel.Currency,
                CustomerDisplayReceiptState.PaymentFinishing);
        }

        NotifyChanged();
    }

    /// <summary>
    /// Acts only while the snapshot is PaymentFinishing. If ShowCompleted has already set
    /// Completed, this call does nothing and cannot overwrite the completed receipt.
    /// </summary>
    public void EndPaymentFinishing()
    {
        lock (_gate)
        {
            if (_snapshot?.State != CustomerDisplayReceiptState.PaymentFinishing)
                return;

            _snapshot = CreateActiveSnapshot();
        }

        NotifyChanged();
    }

    /// <summary>
    /// Both document types share one frozen state, so ending it works the same for either.
    /// </summary>
    public void EndDeliveryNoteFinishing() => EndPaymentFinishing();

    /// <summary>
    /// If amountPaid is null, CreateSnapshot falls back to the sum of the invoice's payments.
    /// </summary>
    public void ShowCompleted(InvoiceDto invoice, string currency, decimal? amountPaid = null)
    {
        ShowCompleted(
            CreateSnapshot(invoice, currency, CustomerDisplayReceiptState.Completed, amountPaid),
            CustomerDisplayDocumentType.Invoice);
    }

    public void ShowCompleted(DeliveryNoteDto deliveryNote, string currency)
    {
        ShowCompleted(
            CreateSnapshot(deliveryNote, currency, CustomerDisplayReceiptState.Completed),
            CustomerDisplayDocumentType.DeliveryNote);
    }

    /// <summary>
    /// Unlike Activate, this sets the document type without checking it. Any earlier window's delay
    /// is cancelled and disposed, then a clear task that nothing awaits is started with the new
    /// token source.
    /// </summary>
    private void ShowCompleted(CustomerDisplayReceiptSnapshot snapshot, CustomerDisplayDocumentType documentType)
    {
        var cancellation = new CancellationTokenSource();
        lock (_gate)
        {
            _completedCancellation?.Cancel();
            _completedCancellation?.Dispose();
            _completedCancellation = cancellation;
            // The same span is used for the delay, so this deadline and the automatic clear fall
            // at about the same time.
            _completedUntilUtc = DateTime.UtcNow.Add(CompletedRetention);
            _activeDocumentType = documentType;
            _snapshot = snapshot;
        }

        NotifyChanged();
        _ = ClearCompletedAfterDelayAsync(cancellation);
    }

    public void ShowNewInvoice()
    {
        ShowNewDocument(CustomerDisplayDocumentType.Invoice);
    }

    public void ShowNewDeliveryNote()
    {
        ShowNewDocument(CustomerDisplayDocumentType.DeliveryNote);
    }

    /// <summary>
    /// Clears the display even inside a completed window, but only for the active type.
    /// OnNewDocumentInitialized, by contrast, respects the window.
    /// </summary>
    private void ShowNewDocument(CustomerDisplayDocumentType documentType)
    {
        lock (_gate)
        {
            if (_activeDocumentType != documentType)
                return;

            CancelCompletedRetention();
            _snapshot = null;
        }

        NotifyChanged();
    }

    /// <summary>
    /// When the delay ends, the display returns to the live document, or to null if it is empty.
    /// Cancellation through CancelCompletedRetention or a later ShowCompleted ends the task quietly
    /// in the catch.
    /// </summary>
    private async Task ClearCompletedAfterDelayAsync(CancellationTokenSource cancellation)
    {
        try
        {
            await Task.Delay(CompletedRetention, cancellation.Token);

            lock (_gate)
            {
                // A later ShowCompleted or a cancellation may have replaced the source after this
                // delay finished. In that case this stale task must not clear the newer window.
                if (!ReferenceEquals(_completedCancellation, cancellation))
                    return;

                _completedUntilUtc = DateTime.MinValue;
                _snapshot = CreateActiveSnapshot();
                _completedCancellation.Dispose();
                _completedCancellation = null;
            }

            NotifyChanged();
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Item edits pass true, so removed lines animate, whereas the publish from Attach does not.
    /// </summary>
    private void OnInvoiceDocumentItemsChanged(object? sender, EventArgs args)
    {
        if (_invoiceViewModel is null)
            return;

        PublishInvoiceLive(_invoiceViewModel.Document, _invoiceViewModel.Currency, true);
    }

    private void OnDeliveryNoteDocumentItemsChanged(object? sender, EventArgs args)
    {
        if (_deliveryNoteViewModel is null)
            return;

        PublishDeliveryNoteLive(_deliveryNoteViewModel.Document, _deliveryNoteViewModel.Currency, true);
    }

    private void OnInvoiceNewDocumentInitialized(object? sender, EventArgs args)
    {
        OnNewDocumentInitialized(CustomerDisplayDocumentType.Invoice);
    }

    private void OnDeliveryNoteNewDocumentInitialized(object? sender, EventArgs args)
    {
        OnNewDocumentInitialized(CustomerDisplayDocumentType.DeliveryNote);
    }

    /// <summary>
    /// The register may reset to a blank document right after payment, so the reset is ignored
    /// during the completed window or a PaymentFinishing snapshot. This keeps the paid receipt
    /// visible.
    /// </summary>
    private void OnNewDocumentInitialized(CustomerDisplayDocumentType documentType)
    {
        lock (_gate)
        {
            if (_activeDocumentType != documentType
                || DateTime.UtcNow < _completedUntilUtc
                || _snapshot?.State == CustomerDisplayReceiptState.PaymentFinishing)
            {
                return;
            }

            _snapshot = null;
        }

        NotifyChanged();
    }

    private void PublishInvoiceLive(InvoiceDto invoice, string currency, bool animateRemovedItems)
    {
        PublishLive(
            CustomerDisplayDocumentType.Invoice,
            invoice.Items.Count,
            () => CreateSnapshot(invoice, currency, CustomerDisplayReceiptState.Active),
            animateRemovedItems);
    }

    private void PublishDeliveryNoteLive(DeliveryNoteDto deliveryNote, string currency, bool animateRemovedItems)
    {
        PublishLive(
            CustomerDisplayDocumentType.DeliveryNote,
            deliveryNote.Items.Count,
            () => CreateSnapshot(deliveryNote, currency, CustomerDisplayReceiptState.Active),
            animateRemovedItems);
    }

    /// <summary>
    /// The item count is read up front, and the snapshot delegate runs only if something is
    /// actually published. For example, two seconds into a completed window an empty reset returns
    /// early and the receipt stays, but scanning one item cancels the window and shows the live
    /// receipt.
    /// </summary>
    private void PublishLive(
        CustomerDisplayDocumentType documentType,
        int itemCount,
        Func<CustomerDisplayReceiptSnapshot> createSnapshot,
        bool animateRemovedItems)
    {
        lock (_gate)
        {
            if (_activeDocumentType != documentType
                || _snapshot?.State == CustomerDisplayReceiptState.PaymentFinishing)
            {
                return;
            }

            // A hidden document or temporary processing state must not revive a
            // completed receipt. New use counts as deliberate interaction.
            if (DateTime.UtcNow < _completedUntilUtc)
            {
                if (itemCount == 0)
                    return;

                CancelCompletedRetention();
            }

            // An empty document publishes null, so the display shows no receipt rather than an
            // empty one.
            _snapshot = itemCount == 0 ? null : createSnapshot();
        }

        NotifyChanged(animateRemovedItems);
    }

    private void NotifyChanged(bool animateRemovedItems = false)
    {
        Changed?.Invoke(this, new CustomerDisplayReceiptChangedEventArgs(animateRemovedItems));
    }

    /// <summary>
    /// The caller must hold _gate. Cancelling makes the pending delay throw, so its clear never
    /// runs.
    /// </summary>
    private void CancelCompletedRetention()
    {
        _completedUntilUtc = DateTime.MinValue;
        _completedCancellation?.Cancel();
        _completedCancellation?.Dispose();
        _completedCancellation = null;
    }

    /// <summary>
    /// Returns null when the active type has no attached view model or its document has no items.
    /// </summary>
    private CustomerDisplayReceiptSnapshot? CreateActiveSnapshot()
    {
        return _activeDocumentType switch
        {
            CustomerDisplayDocumentType.Invoice when _invoiceViewModel?.Document.Items.Count > 0
                => CreateSnapshot(_invoiceViewModel.Document, _invoiceViewModel.Currency, CustomerDisplayReceiptState.Active),
            CustomerDisplayDocumentType.DeliveryNote when _deliveryNoteViewModel?.Document?.Items.Count > 0
                => CreateSnapshot(_deliveryNoteViewModel.Document, _deliveryNoteViewModel.Currency, CustomerDisplayReceiptState.Active),
            _ => null
        };
    }

    /// <summary>
    /// AmountPaid is set only for Completed. Other states leave it null and ChangeDue at 0.
    /// </summary>
    private static CustomerDisplayReceiptSnapshot CreateSnapshot(
        InvoiceDto invoice,
        string currency,
        CustomerDisplayReceiptState state,
        decimal? amountPaid = null)
    {
        var items = invoice.Items
            .Select(CreateReceiptItem)
            .ToList();
        // Payments with a null Amount count as 0.
        var paid = state == CustomerDisplayReceiptState.Completed
            ? amountPaid ?? invoice.Payments.Sum(payment => payment.Amount ?? 0)
            : (decimal?)null;

        return new CustomerDisplayReceiptSnapshot
        {
            DocumentType = CustomerDisplayDocumentType.Invoice,
            Items = items,
            InvoiceDiscountPercent = invoice.DiscountPercent ?? 0,
            InvoiceDiscountAmount = CalculateInvoiceDiscountAmount(invoice.Items),
            Total = invoice.TotalPayment ?? 0,
            AmountPaid = paid,
            ChangeDue = paid is null
                ? 0
                : Math.Max(0, paid.Value - (invoice.TotalPayment.RoundTo2() ?? 0)),
            Currency = currency,
            State = state
        };
    }

    /// <summary>
    /// Delivery notes carry no header discount or payment data, so AmountPaid stays null and
    /// ChangeDue stays 0.
    /// </summary>
    private static CustomerDisplayReceiptSnapshot CreateSnapshot(
        DeliveryNoteDto deliveryNote,
        string currency,
        CustomerDisplayReceiptState state)
    {
        var items = deliveryNote.Items
            .Select(CreateReceiptItem)
            .ToList();

        return new CustomerDisplayReceiptSnapshot
        {
            DocumentType = CustomerDisplayDocumentType.DeliveryNote,
            Items = items,
            InvoiceDiscountPercent = decimal.Zero,
            InvoiceDiscountAmount = decimal.Zero,
            Total = deliveryNote.TotalPayment ?? 0,
            Currency = currency,
            State = state
        };
    }

    /// <summary>
    /// The unit price falls back from BasePrice to ItemPrice to 0. The discount amount covers only
    /// the row discounts applied after the header discount.
    /// </summary>
    private static CustomerDisplayReceiptItem CreateReceiptItem(DocumentItemDto item)
    {
        var discounts = CalculateDiscountAmounts(item);
        return new CustomerDisplayReceiptItem
        {
            Id = item.Id,
            Name = item.Name,
            Quantity = item.Quantity ?? 0,
            MeasurementUnit = item.MeasurementUnit,
            UnitPriceBeforeDiscount = item.BasePrice ?? item.ItemPrice ?? 0,
            ItemDiscountPercent = CalculateCombinedDiscountPercent(
                item.DiscountPercent,
                item.DiscountPercent2,
                item.DiscountPercent3),
            ItemDiscountAmount = discounts.ItemDiscountAmount,
            LineTotalBeforeDiscount = item.BaseValue ?? 0
        };
    }

    /// <summary>
    /// Adds up each line's share of the header discount.
    /// </summary>
    private static decimal CalculateInvoiceDiscountAmount(IEnumerable<InvoiceItemDto> items)
    {
        return items.Sum(item => CalculateDiscountAmounts(item).InvoiceDiscountAmount);
    }

    /// <summary>
    /// Lines of type "B" or "V" report no discount. Trace: BaseValue 100, ReturnFee 0.5 and
    /// Quantity 2 give a return fee of 1. A 10% header gives 99 × 10% = 9.90, leaving 90.10. A 5%
    /// row discount gives 90.10 − 89.10 × 5% = 85.645, rounded to 85.65. The result is (9.90,
    /// 0.45).
    /// </summary>
    private static (decimal InvoiceDiscountAmount, decimal ItemDiscountAmount) CalculateDiscountAmounts(DocumentItemDto item)
    {
        if (item.Type is "B" or "V")
            return (decimal.Zero, decimal.Zero);

        var grossValue = item.BaseValue ?? 0;
        var returnFee = (item.ReturnFee ?? 0) * (item.Quantity ?? 0);
        var invoiceDiscount = Math.Round(
            (grossValue - returnFee) * (item.DiscountPercentHead ?? 0) / 100,
            2,
            MidpointRounding.AwayFromZero);
        var discountedValueBeforeRow = grossValue - invoiceDiscount;
        var finalValue = discountedValueBeforeRow;

        foreach (var discount in new[]
        {
            item.DiscountPercent ?? 0,
            item.DiscountPercent2 ?? 0,
            item.DiscountPercent3 ?? 0
        })
        {
            // The return fee is left out of each discount base, and each step rounds away from
            // zero to two decimals, so the discounts compound.
            finalValue = Math.Round(
                finalValue - ((finalValue - returnFee) * discount / 100),
                2,
                MidpointRounding.AwayFromZero);
        }

        return (invoiceDiscount, discountedValueBeforeRow - finalValue);
    }

    /// <summary>
    /// Compounds the percentages, with null treated as 0. For example, 10, 10 and null give 100 ×
    /// 0.9 × 0.9 × 1 = 81 remaining, so the result is 19.
    /// </summary>
    private static decimal CalculateCombinedDiscountPercent(params decimal?[] discounts)
    {
        var remainingFactor = 100m;
        foreach (var discount in discounts)
            remainingFactor *= 1 - ((discount ?? 0) / 100);

        return 100 - remainingFactor;
    }
}
