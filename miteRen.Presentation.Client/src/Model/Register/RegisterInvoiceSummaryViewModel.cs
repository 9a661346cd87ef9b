/*
 * Keeps the payment rows entered against one invoice at the register and decides whether they
 * cover its price. LastPOSPayment tracks the most recent row whose AutoPayments is nonzero: adding
 * such a row sets it, any removal clears it, and SetRows recomputes it. Rows are turned into fresh
 * InvoicePaymentDto objects for saving or for totals grouped by payment method.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Utils;


namespace miteRen.Presentation.Client.Model.Register;

public class RegisterInvoiceSummaryViewModel
{
    private readonly List<RegisterInvoicePayment> _rows = new();
    public decimal Price { get; set; }
    public IReadOnlyList<RegisterInvoicePayment> Rows => _rows;
    public RegisterInvoicePayment LastPOSPayment { get; set; }

    public void AddRow(RegisterInvoicePayment row)
    {
        ArgumentNullException.ThrowIfNull(row, nameof(row));
        if (row.AutoPayments != 0)
        {
            LastPOSPayment = row;
        }

        _rows.Add(row);
    }

    public void RemoveRow(RegisterInvoicePayment row)
    {
        ArgumentNullException.ThrowIfNull(row, nameof(row));
        // Cleared even when the removed row is not the tracked one or is not in the list.
        LastPOSPayment = null;
        _rows.Remove(row);
    }
    public void RemoveById(string id)
    {
        var row = _rows.FirstOrDefault(r => r.Id == id);
        if (row != null)
        {
            LastPOSPayment = null;
            _rows.Remove(row);
        }
    }
    

    public void SetRows(IEnumerable<RegisterInvoicePayment> rows)
    {
        ArgumentNullException.ThrowIfNull(rows, nameof(rows));
        _rows.Clear();
        _rows.AddRange(rows);
        // Picks the last nonzero-AutoPayments row, or null if there is none.
        LastPOSPayment = _rows.LastOrDefault(f => f.AutoPayments != 0);
    }
    
    public RegisterInvoicePayment GetById(string id)
    {
        return _rows.FirstOrDefault(f => f.Id.Equals(id));
    }

    public List<InvoicePaymentDto> GetAsInvoicePaymentDtos()
    {
        // Each call makes new DTOs with new ids, so changing them leaves Rows untouched.
        return Rows.Select(s => new InvoicePaymentDto
        {
            Id = GuidHelper.GetUUID(),
            Amount = s.Amount,
            PaymentMethod = s.PaymentMethodObj?.Id ?? s.PaymentMethod ?? string.Empty,
            InvoiceId = s.InvoiceId,
            PaymentMethodObj = s.PaymentMethodObj,
            AutoPayments = s.AutoPayments,
            RefferenceId = s.RefferenceId,
            TerminalId = s.TerminalId,
            TransactionId = s.TransactionId,
            CardNumber = s.CardNumber
        }).ToList();
    }
    public bool IsPaid
    {
        get
        {
            var total = Rows.Sum(r => r.Amount) ?? 0m;
            // A zero or negative price is treated as a refund and is settled once the total drops
            // to it. For example, Price -10 with a total of -10.004 rounds to -10.00 <= -10.00, so
            // it is paid.
            if (Price > 0)
            {
                return Math.Round(total, 2) >= Math.Round(Price, 2);
            }
            else
            {
                return Math.Round(total, 2) <= Math.Round(Price, 2);
            }
        }
    }
    public Dictionary<PaymentMethodDto, InvoicePaymentDto> CreatePaymentsDictionary()
    {
        var list = new Dictionary<PaymentMethodDto, InvoicePaymentDto>();
        foreach (var item in GetAsInvoicePaymentDtos())
        {
            // Rows with no PaymentMethodObj get a key built from the method string; keys match by
            // PaymentMethodDto equality.
            PaymentMethodDto pm = item.PaymentMethodObj ?? new PaymentMethodDto() { Id = item.PaymentMethod };
             if (list.TryGetValue(pm, out var existing))
                {
                    // The first DTO for a method keeps its own fields and absorbs later amounts,
                    // with null counted as 0.
                    existing.Amount = (existing.Amount ?? 0m) + (item.Amount ?? 0m);
                }
                else
                {
                    list.Add(pm, item);
                }
        }
        return list;
    }
}
