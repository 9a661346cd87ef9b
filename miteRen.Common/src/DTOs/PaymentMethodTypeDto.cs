/*
 * Payment method type shown through three GridColumn-labeled properties; Type is plain text here,
 * unlike the enum on PaymentMethodDto, and IdName formats as "(Id) Name".
 */
using miteRen.Common.Attributes.CodeTableSearch;
using System;

namespace miteRen.Common.DTOs
{
    public class PaymentMethodTypeDto
    {
        [GridColumn(Name = "PaymentMethodType.Id")]
        public string Id { get; set; } = string.Empty;
        [GridColumn(Name = "PaymentMethodType.Name")]
        public string Name { get; set; } = string.Empty;
        [GridColumn(Name = "PaymentMethodType.Type")]
        public string Type { get; set; } = string.Empty;

        public string IdName => "(" + this.Id + ") " + Name;
    }
}
