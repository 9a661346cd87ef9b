/*
 * Checks the item arithmetic of InvoiceCalculationService and DeliveryNoteCalculationService with
 * prices rounded to two decimals: compounding discounts, VAT taken out of gross values, return
 * fees and advance items. Parameters, a DispatchProxy, answers 2 for the price decimals and a
 * default for every other setting.
 */
using System.Reflection;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Interfaces;
using miteRen.Infrastructure.Client.Services.DeliveryNote;
using miteRen.Infrastructure.Client.Services.Invoice;

namespace Infrastructure.Tests;

public class CalculationTests
{
    /// <summary>Parameters with two price decimals; every other setting at its default.</summary>
    public class Parameters : DispatchProxy
    {
        /// <summary>
        /// Value-type members get a default instance such as 0 or false; reference types and void
        /// get null.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            => targetMethod!.Name == "get_PriceNumberOfDecimals" ? 2
             : targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;

        public static ICommonParametersLoader Create() => DispatchProxy.Create<ICommonParametersLoader, Parameters>();
    }

    [Fact]
    public void InvoiceItem_HeadAndLineDiscountsCompound_ThenVATIsTakenOut()
    {
        var item = new InvoiceItemDto { ItemPrice = 12.20m, Quantity = 3, VATRate = 22, DiscountPercentHead = 10, DiscountPercent = 5 };

        new InvoiceCalculationService(Parameters.Create()).CalculateDocumentItem(item, true);

        Assert.Equal(10.00m, item.BasePriceWithoutVAT);
        Assert.Equal(10.43m, item.Price);      // 12.20 -10% = 10.98, -5% = 10.431
        Assert.Equal(31.29m, item.Value);      // 36.60 -10% = 32.94, -5% = 31.293
        Assert.Equal(25.65m, item.VATBase);    // 31.29 / 1.22 = 25.6475, away from zero
        // 31.29 - 25.65 = 5.64, so the rounded base and VAT add up to the value.
        Assert.Equal(5.64m, item.VATAmount);
    }

    [Fact]
    public void InvoiceItem_ReturnFeeStaysOutOfVATAndDiscounts_AdvanceTakesNoDiscount()
    {
        var service = new InvoiceCalculationService(Parameters.Create());
        var withFee = new InvoiceItemDto { ItemPrice = 12.00m, Quantity = 1, VATRate = 20, ReturnFee = 2, DiscountPercent = 50 };
        var advance = new InvoiceItemDto { ItemPrice = 12.00m, Quantity = 1, VATRate = 20, DiscountPercent = 50, Type = "V" };

        service.CalculateDocumentItem(withFee, true);
        service.CalculateDocumentItem(advance, true);

        Assert.Equal(7.00m, withFee.Value);     // only the 10.00 above the fee is halved
        Assert.Equal(4.17m, withFee.VATBase);   // (7.00 - 2.00) / 1.2
        Assert.Equal(0.83m, withFee.VATAmount);
        // The advance (Type V) ignores its 50% discount: 12.00 stays the value and 12 / 1.2 gives
        // the 10.00 base.
        Assert.Equal(12.00m, advance.Value);
        Assert.Equal(10.00m, advance.VATBase);
    }

    [Fact]
    public void DeliveryNoteItem_ThreeDiscountsCompound_FromGrossAndFromNetPrices()
    {
        var service = new DeliveryNoteCalculationService(Parameters.Create());
        var gross = new DeliveryNoteItemDto { ItemPrice = 100m, Quantity = 2, VATRate = 22, DiscountPercent = 10, DiscountPercent2 = 10 };
        var net = new DeliveryNoteItemDto { ItemPriceWithoutVAT = 10m, Quantity = 3, VATRate = 22, DiscountPercent = 10 };

        service.CalculateDocumentItem(gross, true);
        // With false the net ItemPriceWithoutVAT is the starting price and the gross Value is
        // derived from it; the gross item above starts from ItemPrice.
        service.CalculateDocumentItem(net, false);

        // 100 less 10% is 90, less another 10% is 81, and the value is 81 × 2 = 162.
        Assert.Equal(81m, gross.Price);
        Assert.Equal(162m, gross.Value);
        // Each discount amount is taken from the value left before it: 10% of 200 = 20, then 10%
        // of 180 = 18.
        Assert.Equal(20m, gross.DiscountInAmount);
        Assert.Equal(18m, gross.DiscountInAmount2);
        // 162 / 1.22 = 132.786..., rounded to 132.79, which leaves 29.21 of VAT.
        Assert.Equal(132.79m, gross.VATBase);
        Assert.Equal(29.21m, gross.VATAmount);
        // 10 less 10% is 9; 9 × 3 = 27, and 27 × 1.22 = 32.94.
        Assert.Equal(9m, net.PriceWithoutVAT);
        Assert.Equal(27m, net.ValueWithoutVAT);
        Assert.Equal(32.94m, net.Value);
    }
}
