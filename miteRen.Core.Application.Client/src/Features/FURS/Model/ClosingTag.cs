/*
 * Single-member enum that EnumMember-aware serializers write as "Z".
 */
using System.Runtime.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model
{
    public enum ClosingTag
    {
        [EnumMember(Value = "Z")]
        Z
    }
}
