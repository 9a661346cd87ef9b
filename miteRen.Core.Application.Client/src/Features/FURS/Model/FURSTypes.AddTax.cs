/*
 * Accumulates tax lines into per-seller groups of an invoice's tax list. The group is looked up by
 * SellerTaxNumber, where null matches the group with no seller number; a missing group is appended
 * to the end of the list. VAT and flat-rate calls each append a separate detail entry, so two
 * calls at the same rate give two entries. The other tax types add only taxableAmount to a
 * nullable running total and ignore rate and taxAmount. For example, two Exempt calls with 10 and
 * 5 leave ExemptVatTaxableAmount at 15. A TaxType not in the switch only ensures that the group
 * exists.
 */
using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Features.FURS.Model;

public static class FURSTypes
{
    public static void AddTax(List<InvoiceTaxesPerSeller> taxesPerSeller, TaxType taxType, decimal taxableAmount, decimal rate, decimal taxAmount, long? sellerTaxNumber = null)
    {
        var ix = -1;
        ix=taxesPerSeller.FindIndex(s => s.SellerTaxNumber == sellerTaxNumber);

        if (ix == -1)
        {
            // The new group is the last item, so its index is Count - 1.
            taxesPerSeller.Add(new InvoiceTaxesPerSeller() { SellerTaxNumber = sellerTaxNumber });
            ix = taxesPerSeller.Count - 1;
        }

        var invoiceTaxPerSeller = taxesPerSeller[ix];
        switch (taxType)
        {
            case TaxType.VAT:
                if (taxesPerSeller[ix].Vat == null)
                    taxesPerSeller[ix].Vat = new List<VatType>();
                taxesPerSeller[ix].Vat.Add(new VatType()
                {
                    TaxRate = rate,
                    TaxableAmount = taxableAmount,
                    TaxAmount = taxAmount
                });

                break;
            case TaxType.FlatRate:
                if (taxesPerSeller[ix].FlatRateCompensation == null)
                    taxesPerSeller[ix].FlatRateCompensation = new List<FlatRateCompensationType>();
                taxesPerSeller[ix].FlatRateCompensation.Add(new FlatRateCompensationType()
                {
                    FlatRateRate = rate,
                    FlatRateTaxableAmount = taxableAmount,
                    FlatRateAmount = taxAmount
                });
                break;
            case TaxType.Other:
                // GetValueOrDefault turns a null total into 0 before adding, so the first call
                // sets the total to taxableAmount.
                invoiceTaxPerSeller.OtherTaxesAmount = invoiceTaxPerSeller.OtherTaxesAmount.GetValueOrDefault() + taxableAmount;
                break;
            case TaxType.Exempt:
                invoiceTaxPerSeller.ExemptVatTaxableAmount = invoiceTaxPerSeller.ExemptVatTaxableAmount.GetValueOrDefault() + taxableAmount;
                break;
            case TaxType.Reverse: invoiceTaxPerSeller.ReverseVatTaxableAmount = invoiceTaxPerSeller.ReverseVatTaxableAmount.GetValueOrDefault() + taxableAmount;
                break;
            case TaxType.Nontaxable: invoiceTaxPerSeller.NontaxableAmount = invoiceTaxPerSeller.NontaxableAmount.GetValueOrDefault() + taxableAmount;
                break;
            case TaxType.SpecialTaxRules: invoiceTaxPerSeller.SpecialTaxRulesAmount = invoiceTaxPerSeller.SpecialTaxRulesAmount.GetValueOrDefault() + taxableAmount;
                break;
        }
    }
}
