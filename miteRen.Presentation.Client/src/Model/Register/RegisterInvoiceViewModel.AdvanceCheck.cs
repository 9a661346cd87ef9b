/*
 * Checks an invoice's advance deductions before it goes further. Each item of type "V" with a
 * negative value is matched by AdvanceId against the legal person's advances. The first deduction
 * that has no matching advance, or whose price exceeds that advance's available amount, shows a
 * warning dialog and makes the check fail.
 */
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Actions;
using miteRen.Common.Constants;
using miteRen.Core.Application.Client.Features.Document.Services;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Models;
using miteRen.Common.DTOs.Document;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Common.DTOs;

namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {
        /// <summary>
        /// Stops at the first failing deduction, so at most one warning is shown per call.
        /// </summary>
        public async Task<bool> CheckAdvances()
        {
            // An invoice with no such items passes at once.
            var pa = Document.Items.Where(w => w.Type == "V" && w.Value < 0).ToList();

            foreach (var advance in pa)
            {

                // A null legal person or a deduction whose AdvanceId matches no advance both
                // lead to the missing-advance warning.
                var selectedAdvanceItem = Document.LegalPerson?.Advances.FirstOrDefault(x => advance.AdvanceId == x.AdvanceId);

                // Compares Price, not Value. For example, a Price of 120 against an Available of
                // 100 warns and shows "100.00". A null Available makes this comparison false.
                if(selectedAdvanceItem is not null && advance.Price > selectedAdvanceItem.Available)
                {
                    await PosDialogService.GetSaleWarningMessage(
                        Loc.GetLegalPersonsAdvancesWarningsExceedPrice(
                            $"{advance.Name} ({advance.AdvanceNumber}.{advance.AdvanceYear})", selectedAdvanceItem.Available.GetValueOrDefault().ToString("0.00")));
                    return false;
                }
                else if (selectedAdvanceItem is null)
                {
                    await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsAdvanceError($"{advance.Name} ({advance.AdvanceNumber}.{advance.AdvanceYear})"));
                    return false;
                }

            }

            // Reached only when every deduction matched an advance within its available amount.
            return true;
        }
    }
}
