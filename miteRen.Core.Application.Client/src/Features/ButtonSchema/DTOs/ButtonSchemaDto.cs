/*
 * Plain data holder for a button schema: its Id, Name, Schema text and an Active flag.
 */
using System;

namespace miteRen.Core.Application.Client.Features.ButtonSchema.DTOs
{
    public class ButtonSchemaDto
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Schema { get; set; } = string.Empty;
        public Boolean Active { get; set; }
    }
}
