/*
 * Fills in the prices, values, discounts and VAT figures of a delivery-note item in place. The
 * item is handled in one of three ways. If it has sub-items and the mode is ChildItemOnly, the
 * parent's discount settings are passed down to each sub-item and the calculation repeats on it.
 * Otherwise the figures are worked out either from the VAT-inclusive ItemPrice or from
 * ItemPriceWithoutVAT. In both of those ways, items whose Type is neither "B" nor "V" get three
 * stacked percentage discounts that leave ReturnFee out of the discounted amount, while "B" and
 * "V" items keep their base figures.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.Document.Services;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote
{
    public class DeliveryNoteCalculationService : IDocumentCalculationService<DeliveryNoteItemDto>
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so every calculation uses the same
        /// loader instance.
        /// </summary>
        private readonly ICommonParametersLoader ParameterLoader;
        /// <summary>
        /// Prices round to the loaded parameters' PriceNumberOfDecimals, read at each calculation.
        /// Values stay at two decimals unless a caller changes ValueNumberOfDecimals.
        /// </summary>
        public int PriceNumberOfDecimals => ParameterLoader.PriceNumberOfDecimals;
        /// <summary>
        /// Only the VAT-inclusive path uses this, for BaseValue and BaseValueWithoutVAT; every
        /// later value goes through RoundTo2 whatever this is set to.
        /// </summary>
        public int ValueNumberOfDecimals { get; set; } = 2;
        public DeliveryNoteCalculationService(ICommonParametersLoader parameterLoader)
        {
            ParameterLoader = parameterLoader;
        }

        /// <summary>
        /// Returns nothing and overwrites the item's computed fields. CompoundMode defaults to 0;
        /// only ChildItemOnly changes how the item is handled.
        /// </summary>
        public void CalculateDocumentItem(DeliveryNoteItemDto documentItem, bool calculateFromVAT, int CompoundMode = 0)
        {
            // In this branch the parent's own figures are left untouched. A ChildItemOnly item
            // with no sub-items falls through to the normal paths.
            if (documentItem.SubItems.Count != 0 && CompoundMode == CompoundItemMode.ChildItemOnly)
            {
                foreach (var subItem in documentItem.SubItems)
                {
                    // Copying before the recursive call means each child is discounted with the
                    // parent's percentages, and deeper sub-items inherit them the same way.
                    subItem.DiscountPercent = documentItem.DiscountPercent;
                    subItem.DiscountPercent2 = documentItem.DiscountPercent2;
                    subItem.DiscountPercent3 = documentItem.DiscountPercent3;
                    subItem.ItemDiscountSource = documentItem.ItemDiscountSource;
                    CalculateDocumentItem(subItem, calculateFromVAT, CompoundMode);
                }
            }
            else if (calculateFromVAT)
            {
                // Gross path: ItemPrice is treated as VAT-inclusive and the net figures are
                // derived by dividing.
                documentItem.BasePrice = documentItem.ItemPrice;
                documentItem.BaseValue = (documentItem.Quantity * documentItem.BasePrice).RoundTo(ValueNumberOfDecimals);

                decimal? VATD;
                decimal? VATD2;
                decimal VATaddingForCalcOriginalVATAmount;

                // Turns a percentage into a multiplier, e.g. VATRate 20 gives 1.2. A null
                // OriginalVATRate gives VATD2 = 1.
                VATD = 1 + documentItem.VATRate / 100;
                VATD2 = 1 + (documentItem.OriginalVATRate / 100).GetValueOrDefault();

                // Example: BasePrice 12.00 at VATRate 20 gives 12.00 / 1.2 = 10.00.
                documentItem.BasePriceWithoutVAT = (documentItem.BasePrice / VATD).RoundTo(PriceNumberOfDecimals);
                documentItem.BaseValueWithoutVAT = (documentItem.BaseValue / VATD).RoundTo(ValueNumberOfDecimals);
                if (documentItem.Type != "B" && documentItem.Type != "V")
                {
                    documentItem.Price = documentItem.BasePrice.RoundTo2();
                    documentItem.Value = documentItem.BaseValue.RoundTo2();

                    var valueBeforeDiscount = documentItem.Value.GetValueOrDefault();
                    // The fee part of the price is not discounted. Example: Price 12.00, ReturnFee
                    // 0.50 and 10% give (12.00 − 0.50) × 0.10 = 1.15, so Price becomes 10.85.
                    var priceDiscount = (documentItem.Price!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault()) * (documentItem.DiscountPercent.GetValueOrDefault() / 100m);

                    documentItem.Price = (documentItem.Price - priceDiscount).RoundTo(PriceNumberOfDecimals);
                    documentItem.PriceWithoutVAT = (documentItem.Price / VATD).RoundTo(PriceNumberOfDecimals);

                    documentItem.DiscountInAmount = 0;
                    // The fee is removed once per unit. Example: Value 24.00, Quantity 2,
                    // ReturnFee 0.50 and 10% give (24.00 − 1.00) × 0.10 = 2.30, leaving Value
                    // 21.70 and DiscountInAmount 2.30.
                    var valueDiscount = (documentItem.Value.GetValueOrDefault() - documentItem.ReturnFee.GetValueOrDefault() * documentItem.Quantity.GetValueOrDefault()) * (documentItem.DiscountPercent.GetValueOrDefault() / 100m);
                    documentItem.Value = (documentItem.Value - valueDiscount).RoundTo2();
                    documentItem.ValueWithoutVAT = (documentItem.Value / VATD).RoundTo2();
                    documentItem.DiscountInAmount = valueBeforeDiscount - documentItem.Value;

                    // The second discount works on the already discounted price and value, so
                    // percentages compound rather than add; 10% then 5% removes 14.5% of the
                    // non-fee part, not 15%.
                    valueBeforeDiscount = documentItem.Value.GetValueOrDefault();
                    var discountPercent2Price = (documentItem.Price!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault()) * (documentItem.DiscountPercent2.GetValueOrDefault() / 100m);

                    documentItem.Price = (documentItem.Price - discountPercent2Price).RoundTo(PriceNumberOfDecimals);
                    documentItem.PriceWithoutVAT = (documentItem.Price / VATD).RoundTo(PriceNumberOfDecimals);

                    var discountPercent2 = (documentItem.Value!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault() * documentItem.Quantity!.GetValueOrDefault()) * (documentItem.DiscountPercent2.GetValueOrDefault() / 100m);
                    documentItem.Value -= discountPercent2;
                    documentItem.Value = documentItem.Value.RoundTo2();
                    documentItem.ValueWithoutVAT = (documentItem.Value / VATD).RoundTo2();
                    documentItem.DiscountInAmount2 = valueBeforeDiscount - documentItem.Value;

                    // Third and last stage, same pattern; DiscountInAmount3 records only this
                    // stage's reduction.
                    valueBeforeDiscount = documentItem.Value.GetValueOrDefault();
                    var discountPercent3Price = (documentItem.Price!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault()) * (documentItem.DiscountPercent3.GetValueOrDefault() / 100m);

                    documentItem.Price = (documentItem.Price - discountPercent3Price).RoundTo(PriceNumberOfDecimals);
                    documentItem.PriceWithoutVAT = (documentItem.Price / VATD).RoundTo(PriceNumberOfDecimals);

                    var discountPercent3 = (documentItem.Value.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault() * documentItem.Quantity!.GetValueOrDefault()) * (documentItem.DiscountPercent3.GetValueOrDefault() / 100m);
                    documentItem.Value -= discountPercent3;
                    documentItem.Value = documentItem.Value.RoundTo2();
                    documentItem.ValueWithoutVAT = (documentItem.Value / VATD).RoundTo2();
                    documentItem.DiscountInAmount3 = valueBeforeDiscount - documentItem.Value;

                    // Uses the undiscounted BaseValueWithoutVAT, so OriginalVATAmount ignores all
                    // three discounts. Example: 20.00 at OriginalVATRate 10 gives 22.00, and
                    // OriginalVATAmount becomes 2.00.
                    VATaddingForCalcOriginalVATAmount = (documentItem.BaseValueWithoutVAT * VATD2).RoundTo2().GetValueOrDefault();
                }
                else
                {
                    // "B" and "V" items take no discounts; price and value equal the base figures.
                    documentItem.Price = documentItem.BasePrice;
                    documentItem.PriceWithoutVAT = (documentItem.Price / VATD).RoundTo(PriceNumberOfDecimals);
                    documentItem.Value = documentItem.BaseValue;
                    documentItem.ValueWithoutVAT = (documentItem.Value / VATD).RoundTo2();

                    VATaddingForCalcOriginalVATAmount = (documentItem.BaseValueWithoutVAT * VATD2).RoundTo2().GetValueOrDefault();
                }
                // On this path ReturnFee stays inside VATBase, and VATAmount is simply gross minus
                // net value.
                documentItem.VATBase = documentItem.ValueWithoutVAT;
                documentItem.VATAmount = documentItem.Value - documentItem.ValueWithoutVAT;
                documentItem.OriginalVATAmount = VATaddingForCalcOriginalVATAmount - documentItem.BaseValueWithoutVAT;
            }
            else
            {
                // Net path: ItemPriceWithoutVAT is the starting point. BaseValueWithoutVAT,
                // BasePrice and BaseValue are left unrounded here.
                documentItem.BasePriceWithoutVAT = documentItem.ItemPriceWithoutVAT;
                documentItem.BaseValueWithoutVAT = documentItem.Quantity * documentItem.BasePriceWithoutVAT;

                decimal? VATD;
                decimal? VATD2;
                decimal VATaddingForCalcOriginalVATAmount;
                VATD = 1 + documentItem.VATRate / 100;
                VATD2 = 1 + (documentItem.OriginalVATRate / 100).GetValueOrDefault();
                documentItem.BasePrice = documentItem.BasePriceWithoutVAT * VATD;
                documentItem.BaseValue = documentItem.BaseValueWithoutVAT * VATD;

                if (documentItem.Type != "B" && documentItem.Type != "V")
                {

                    // Discounting starts from the net figures rounded by RoundTo2, not by
                    // PriceNumberOfDecimals.
                    documentItem.PriceWithoutVAT = (documentItem.BasePriceWithoutVAT).RoundTo2();
                    documentItem.ValueWithoutVAT = (documentItem.BaseValueWithoutVAT).RoundTo2();

                    var valueBeforeDiscount = documentItem.ValueWithoutVAT.GetValueOrDefault();
                    var priceDiscount = (documentItem.PriceWithoutVAT!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault()) * (documentItem.DiscountPercent.GetValueOrDefault() / 100m);

                    // Only the discount amount is rounded to PriceNumberOfDecimals, not the
                    // resulting net price. The gross Price below is net × VATD with no rounding.
                    documentItem.PriceWithoutVAT = documentItem.PriceWithoutVAT - priceDiscount.RoundTo(PriceNumberOfDecimals);
                    documentItem.Price = documentItem.PriceWithoutVAT * VATD;

                    var valueDiscount = (documentItem.ValueWithoutVAT.GetValueOrDefault() - documentItem.ReturnFee.GetValueOrDefault() * documentItem.Quantity.GetValueOrDefault()) * (documentItem.DiscountPercent.GetValueOrDefault() / 100m);
                    documentItem.ValueWithoutVAT = (documentItem.ValueWithoutVAT - valueDiscount).RoundTo2();
                    documentItem.Value = (documentItem.ValueWithoutVAT * VATD).RoundTo2();
                    // On this path DiscountInAmount is measured on net values, whereas the gross
                    // path measures it on gross values.
                    documentItem.DiscountInAmount = valueBeforeDiscount - documentItem.ValueWithoutVAT;

                    // Second stage reuses priceDiscount and valueDiscount; each works from the
                    // figures left by the first stage, so discounts compound as in the gross path.
                    valueBeforeDiscount = documentItem.ValueWithoutVAT.GetValueOrDefault();
                    priceDiscount = (documentItem.PriceWithoutVAT!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault()) * (documentItem.DiscountPercent2.GetValueOrDefault() / 100m);

                    documentItem.PriceWithoutVAT = documentItem.PriceWithoutVAT - priceDiscount.RoundTo(PriceNumberOfDecimals);
                    documentItem.Price = documentItem.PriceWithoutVAT * VATD;

                    valueDiscount = (documentItem.ValueWithoutVAT.GetValueOrDefault() - documentItem.ReturnFee.GetValueOrDefault() * documentItem.Quantity.GetValueOrDefault()) * (documentItem.DiscountPercent2.GetValueOrDefault() / 100m);
                    documentItem.ValueWithoutVAT = (documentItem.ValueWithoutVAT - valueDiscount).RoundTo2();
                    documentItem.Value = (documentItem.ValueWithoutVAT * VATD).RoundTo2();
                    documentItem.DiscountInAmount2 = valueBeforeDiscount - documentItem.ValueWithoutVAT;


                    // Third stage, same pattern; DiscountInAmount3 holds only this stage's net
                    // reduction.
                    valueBeforeDiscount = documentItem.ValueWithoutVAT.GetValueOrDefault();
                    priceDiscount = (documentItem.PriceWithoutVAT!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault()) * (documentItem.DiscountPercent3.GetValueOrDefault() / 100m);

                    documentItem.PriceWithoutVAT = documentItem.PriceWithoutVAT - priceDiscount.RoundTo(PriceNumberOfDecimals);
                    documentItem.Price = documentItem.PriceWithoutVAT * VATD;

                    valueDiscount = (documentItem.ValueWithoutVAT.GetValueOrDefault() - documentItem.ReturnFee.GetValueOrDefault() * documentItem.Quantity.GetValueOrDefault()) * (documentItem.DiscountPercent3.GetValueOrDefault() / 100m);
                    documentItem.ValueWithoutVAT = (documentItem.ValueWithoutVAT - valueDiscount).RoundTo2();
                    documentItem.Value = (documentItem.ValueWithoutVAT * VATD).RoundTo2();
                    documentItem.DiscountInAmount3 = valueBeforeDiscount - documentItem.ValueWithoutVAT;

                    // Like the gross path, the original-VAT gross comes from the undiscounted net
                    // base value.
                    VATaddingForCalcOriginalVATAmount = (documentItem.BaseValueWithoutVAT * VATD2).RoundTo2().GetValueOrDefault();
                }
                else
                {
                    // "B" and "V" items keep the base net figures. The gross price is rounded to
                    // PriceNumberOfDecimals and the gross value via RoundTo2.
                    documentItem.PriceWithoutVAT = documentItem.BasePriceWithoutVAT;
                    documentItem.Price = (documentItem.PriceWithoutVAT * VATD).RoundTo(PriceNumberOfDecimals);

                    documentItem.ValueWithoutVAT = documentItem.BaseValueWithoutVAT;
                    documentItem.Value = (documentItem.ValueWithoutVAT * VATD).RoundTo2();
                    VATaddingForCalcOriginalVATAmount = (documentItem.BaseValueWithoutVAT * VATD2!).RoundTo2().GetValueOrDefault();
                }
                // ReturnFee is subtracted once, not per unit, so VATBase excludes one fee.
                // Example: ValueWithoutVAT 20.00 and ReturnFee 0.50 give VATBase 19.50.
                documentItem.VATBase = documentItem.ValueWithoutVAT!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault();
                // The fee appears on both sides and cancels, so VATAmount always equals Value −
                // ValueWithoutVAT. Example: 24.00 − 20.00 = 4.00.
                documentItem.VATAmount = (documentItem.Value!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault() - (documentItem.ValueWithoutVAT!.GetValueOrDefault() - documentItem.ReturnFee!.GetValueOrDefault()));
                // Holds the VAT that the undiscounted net base would carry at OriginalVATRate,
                // computed the same way as in the gross path.
                documentItem.OriginalVATAmount = (VATaddingForCalcOriginalVATAmount - documentItem.BaseValueWithoutVAT);
            }
        }
    }
}
