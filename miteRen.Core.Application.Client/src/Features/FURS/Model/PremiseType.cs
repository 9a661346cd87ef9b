/*
 * Three-member enum that serializers honouring EnumMember write as "A", "B" and "C".
 */
using System.Runtime.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model
{
    public enum PremiseType
    {
        [EnumMember(Value = "A")]
        A,
        [EnumMember(Value = "B")]
        B,
        [EnumMember(Value = "C")]
        C
    }
}
