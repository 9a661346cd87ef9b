/*
 * Computes the price, value and VAT fields of an invoice line from its item price, quantity, VAT
 * rate, return fee and two discount percents, writing every result back onto the same item. A
 * compound item in child-only mode is not priced itself: its discount is pushed to each sub-item,
 * which is then computed recursively the same way. Prices are rounded to the loaded price decimals
 * and values to ValueNumberOfDecimals, or to two places through RoundTo2, always with midpoints
 * rounded away from zero.
 */
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.Document.Services;
using MediatR;
using System;
using System.Security.Cryptography;

namespace miteRen.Infrastructure.Client.Services.Invoice
{    
    public class InvoiceCalculationService : IDocumentCalculationService<InvoiceItemDto>
    {
        /// <summary>
        /// Supplies the price rounding precision, which is read again on every use of
        /// PriceNumberOfDecimals rather than cached.
        /// </summary>
        private readonly ICommonParametersLoader ParameterLoader;
        public int PriceNumberOfDecimals => ParameterLoader.PriceNumberOfDecimals;
        public int ValueNumberOfDecimals { get; set; } = 2;

        public InvoiceCalculationService(ICommonParametersLoader parameterLoader)
        {
            ParameterLoader = parameterLoader;
        }

        public void CalculateDocumentItem(InvoiceItemDto documentItem, bool calculateFromVAT, int CompoundMode = 0)
        {
            // Recursion happens only when the item has sub-items and the mode is child-only; in
            // any other mode the item itself is computed, even if it has sub-items.
            if (documentItem.SubItems.Count > 0 && CompoundMode == CompoundItemMode.ChildItemOnly)
            {
                foreach (var subItem in documentItem.SubItems)
                {
                    // The parent's line discount and its source overwrite each sub-item's own
                    // values before recursion, so the children inherit them.
                    subItem.DiscountPercent = documentItem.DiscountPercent;
                    subItem.ItemDiscountSource = documentItem.ItemDiscountSource; 
                    CalculateDocumentItem(subItem, calculateFromVAT, CompoundMode);
                }
            }
            else
            {
                documentItem.BasePrice = documentItem.ItemPrice.RoundTo(PriceNumberOfDecimals, MidpointRounding.AwayFromZero);
                documentItem.BaseValue = (documentItem.Quantity * documentItem.BasePrice).RoundTo(ValueNumberOfDecimals, MidpointRounding.AwayFromZero);

                decimal one = Convert.ToDecimal(1);
                // A VAT rate of 20 gives a multiplier of 1.2, which every later step divides by to
                // strip VAT from gross amounts.
                var VATMultiplier = one + (documentItem.VATRate / 100);
                documentItem.BasePriceWithoutVAT = (documentItem.BasePrice / VATMultiplier).RoundTo(PriceNumberOfDecimals, MidpointRounding.AwayFromZero);
                documentItem.BaseValueWithoutVAT = (documentItem.BaseValue / VATMultiplier).RoundTo(ValueNumberOfDecimals, MidpointRounding.AwayFromZero);

                // Types "B" and "V" keep the base price and value without any discount; all other
                // types get both discounts.
                if (documentItem.Type != "B" && documentItem.Type != "V")
                {
                    // The head discount applies first, and the line discount then applies to that
                    // result; the return fee is kept out of the discounted part. Example: base
                    // 120, fee 10 and head 10% give 120 - 110 × 0.10 = 109; a line discount of 5%
                    // then gives 109 - 99 × 0.05 = 104.05.
                    documentItem.Price = (documentItem.BasePrice.GetValueOrDefault() - ((documentItem.BasePrice.GetValueOrDefault() - documentItem.ReturnFee.GetValueOrDefault()) * (documentItem.DiscountPercentHead.GetValueOrDefault() / 100))).RoundTo(PriceNumberOfDecimals, MidpointRounding.AwayFromZero);
                    documentItem.Price = (documentItem.Price.GetValueOrDefault() - ((documentItem.Price.GetValueOrDefault() - documentItem.ReturnFee.GetValueOrDefault()) * (documentItem.DiscountPercent.GetValueOrDefault() / 100))).RoundTo(PriceNumberOfDecimals, MidpointRounding.AwayFromZero);
                    documentItem.PriceWithoutVAT = (documentItem.Price / VATMultiplier).RoundTo(PriceNumberOfDecimals, MidpointRounding.AwayFromZero);

                    // The same two-step discount is applied to the line value, with the fee
                    // multiplied by quantity; the value is discounted from BaseValue on its own,
                    // so it can differ from Price × Quantity by rounding.
                    documentItem.Value = (documentItem.BaseValue.GetValueOrDefault() - ((documentItem.BaseValue.GetValueOrDefault() - documentItem.ReturnFee.GetValueOrDefault() * documentItem.Quantity.GetValueOrDefault()) * (documentItem.DiscountPercentHead.GetValueOrDefault() / 100))).RoundTo2(MidpointRounding.AwayFromZero);
                    documentItem.Value = (documentItem.Value - ((documentItem.Value.GetValueOrDefault() - documentItem.ReturnFee.GetValueOrDefault() * documentItem.Quantity.GetValueOrDefault()) * (documentItem.DiscountPercent.GetValueOrDefault() / 100))).RoundTo2(MidpointRounding.AwayFromZero);
                    documentItem.ValueWithoutVAT = (documentItem.Value! / VATMultiplier).RoundTo2(MidpointRounding.AwayFromZero);
                }
                else
                {
                    documentItem.Price = documentItem.BasePrice!;
                    documentItem.PriceWithoutVAT = (documentItem.Price / VATMultiplier).RoundTo(PriceNumberOfDecimals, MidpointRounding.AwayFromZero);
                    documentItem.Value = documentItem.BaseValue!;
                    documentItem.ValueWithoutVAT = (documentItem.Value / VATMultiplier).RoundTo2(MidpointRounding.AwayFromZero);
                }

                // The VAT base and VAT amount leave out the total return fee. Example: value
                // 205.20, no fee and rate 20 give a base of 171.00 and an amount of 34.20, so base
                // + amount + fee × quantity matches Value up to rounding.
                documentItem.VATBase = ((documentItem.Value.GetValueOrDefault() - (documentItem.ReturnFee.GetValueOrDefault() * documentItem.Quantity)) / VATMultiplier).RoundTo2(MidpointRounding.AwayFromZero);
                documentItem.VATAmount = (documentItem.Value.GetValueOrDefault() - documentItem.VATBase - (documentItem.ReturnFee.GetValueOrDefault() * documentItem.Quantity)).RoundTo2(MidpointRounding.AwayFromZero);
            }
        }

    }
}
