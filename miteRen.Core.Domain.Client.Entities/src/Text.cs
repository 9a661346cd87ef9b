/*
 * Stored text entry made of an id, a title and content.
 */
using miteRen.Common.Interfaces;
using System;

namespace miteRen.Core.Domain.Client.Entities
{
    public class Text : IEntityWithId<String>
    {
        public string Id { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Content { get; set; } = string.Empty;
    }
}
