/*
 * Totals and converts the payment rows entered for a register invoice. A row's payment method is
 * its object's Id, or else the plain PaymentMethod string. Totals go into Payments per method.
 * Converted copies are either returned as a list or merged per method key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Utils;

namespace miteRen.Presentation.Client.Model.Register;

public class RegisterPaymentMethodsViewModel
{
    public decimal Price { get; set; }

    public List<RegisterInvoicePayment> Rows { get; set; } = new List<RegisterInvoicePayment>();
    public Dictionary<string, decimal> Payments { get; } = new Dictionary<string, decimal>();


    /// <summary>
    /// Inicializuje kolekciu Payments s nulovymi/predefinovanymi hodnotami podla dostupnych paymentMethods
    /// </summary>
    /// <param name="paymentMethods">Zoznam dostupnych platobnych metod</param>
    public void InitializePayments(IEnumerable<PaymentMethodDto> paymentMethods)
    {
        ArgumentNullException.ThrowIfNull(paymentMethods);

        foreach (var paymentMethod in paymentMethods)
        {
            // Row amounts are summed per id with ordinal comparison, and a null Amount counts as
            // 0. For example, rows of 20 and null give 20, and a method with no rows gets 0. Keys
            // already in Payments but absent from paymentMethods stay untouched.
            Payments[paymentMethod.Id] = Rows
                .Where(row => string.Equals(row.PaymentMethodObj?.Id ?? row.PaymentMethod, paymentMethod.Id, StringComparison.Ordinal))
                .Sum(row => row.Amount ?? 0m);
        }
    }

    /// <summary>
    /// Konvertuje Rows (List<RegisterInvoicePayment>) na List<InvoicePaymentDto>
    /// </summary>
    /// <returns>List<InvoicePaymentDto> reprezentujuci platby z Rows</returns>
    public List<InvoicePaymentDto> GetAsInvoicePaymentDtos()
    {
        // Every call creates new Ids through GuidHelper.GetUUID. A row with no method object and
        // no method string gets an empty PaymentMethod.
        return Rows.Select(s => new InvoicePaymentDto
        {
            Id = GuidHelper.GetUUID(),
            Amount = s.Amount,
            InvoiceId = s.InvoiceId,
            PaymentMethod = s.PaymentMethodObj?.Id ?? s.PaymentMethod ?? string.Empty,
            PaymentMethodObj = s.PaymentMethodObj,
            AutoPayments = s.AutoPayments,
            RefferenceId = s.RefferenceId,
            TerminalId = s.TerminalId,
            TransactionId = s.TransactionId
        }).ToList();
    }
    public Dictionary<PaymentMethodDto, InvoicePaymentDto> CreatePaymentsDictionary()
    {
        var paymentsDictionary = new Dictionary<PaymentMethodDto, InvoicePaymentDto>();
        var invoicePayments = GetAsInvoicePaymentDtos();
        foreach (var invoicePayment in invoicePayments)
        {
            // When PaymentMethodObj is null, the key is a new PaymentMethodDto that carries only
            // the id. Whether two keys merge depends on how PaymentMethodDto compares as a
            // dictionary key.
            var paymentMethodKey = invoicePayment.PaymentMethodObj ?? new PaymentMethodDto { Id = invoicePayment.PaymentMethod };
            if (paymentsDictionary.TryGetValue(paymentMethodKey, out var existingPayment))
            {
                // The first DTO stored under a key absorbs the later ones. For example, amounts
                // 10, null and 5 under one key leave that entry at 15.
                existingPayment.Amount = (existingPayment.Amount ?? 0m) + (invoicePayment.Amount ?? 0m);
            }
            else
            {
                paymentsDictionary.Add(paymentMethodKey, invoicePayment);
            }
        }
        return paymentsDictionary;
    }
}
