/*
 * Two-member enum that EnumMember serializes as "B" and "C".
 */
using System.Runtime.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model
{
    public enum NumberingStructure
    {
        [EnumMember(Value = "B")]
        B,
        [EnumMember(Value = "C")]
        C
    }
}
