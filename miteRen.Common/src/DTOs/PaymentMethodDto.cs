/*
 * Describes a payment method with its type, card number, cash flag and input order. IdName is
 * built on each read, so Id "2" with Name "Card" gives "(2) Card"; IsCash starts false and
 * InputSequence zero.
 */
using miteRen.Common.Enumerations;
using System;

namespace miteRen.Common.DTOs
{
    public class PaymentMethodDto
    {
        public string Id { get; set; } = string.Empty;
        public string IdName => "(" + this.Id + ") " + this.Name;
        public string Name { get; set; } = string.Empty;
        public string TypeName { get; set; } = string.Empty;

        public PaymentMethodType Type { get; set; }

        /// <summary>
        /// Kljucne besede v nacnu para _aaa;bbb;ccc_
        /// </summary>
        public string PosConnectionKeywords { get; set; } = string.Empty;
        public string CardNumber { get; set; } = string.Empty;
        public bool IsCash { get; set; } = false;
        public int InputSequence { get; set; } = 0;
    }
}
