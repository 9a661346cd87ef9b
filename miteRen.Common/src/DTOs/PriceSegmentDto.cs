/*
 * Price segment with a separate Guid and Id; ToString returns IdName, so a segment with Id "A" and
 * Name "Retail" prints "(A) Retail".
 */
using System;

namespace miteRen.Common.DTOs
{
    public class PriceSegmentDto
    {
        public string Guid { get; set; } = string.Empty;
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string IdName => "(" + this.Id + ") " + this.Name;
        public bool IsDefault { get; set; } = false;

        public override string ToString()
        {
            return this.IdName;
        }
    }
}
