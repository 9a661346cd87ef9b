/*
 * Maps tax kinds to the strings that EnumMember-aware serializers write. Apart from VAT, the
 * member names differ from those strings, so renaming a member keeps its wire value.
 */
using System.Runtime.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model
{
    public enum TaxType
    {
        [EnumMember(Value = "VAT")]
        VAT,
        [EnumMember(Value = "Ribištvo3os")]
        FlatRate,
        [EnumMember(Value = "Drugo")]
        Other,
        [EnumMember(Value = "Neobdavčeno")]
        Exempt,
        [EnumMember(Value = "Obratno")]
        Reverse,
        [EnumMember(Value = "NN")]
        Nontaxable,
        [EnumMember(Value = "PosebnoDR")]
        SpecialTaxRules
    }
}
