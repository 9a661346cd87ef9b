/*
 * Lookup entry pairing an id with a display name for register expense types.
 */
using miteRen.Common.Interfaces;
using System;

namespace miteRen.Core.Domain.Client.Entities
{
    public class RegisterExpenseType : IEntityWithId<String>
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
