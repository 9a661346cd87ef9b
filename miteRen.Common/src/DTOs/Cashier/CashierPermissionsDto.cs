/*
 * Pairs a cashier id with a serializable set of permission flags; the constructor always creates a
 * fresh PermissionsDto, so every Forbid flag starts false.
 */
using System;

namespace miteRen.Common.DTOs.Cashier
{
    public class CashierPermissionsDto
    {
        public string CashierId { get; set; }
        public PermissionsDto Permissions { get; set;}

        public CashierPermissionsDto(string cashierId)
        {
            CashierId = cashierId;
            Permissions = new PermissionsDto();
        }
    }


    [Serializable]
    public class PermissionsDto
    {
        public bool ForbidViewingPurchasePrices { get; set; }
        
        public bool ForbidDiscountOnInvoiceItem { get; set; }

        public bool ForbidDiscountOnInvoiceHead { get; set; }
    }
}
