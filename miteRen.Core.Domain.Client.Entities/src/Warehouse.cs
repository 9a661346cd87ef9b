/*
 * Warehouse lookup entry made of an id and a name.
 */
using miteRen.Common.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;

namespace miteRen.Core.Domain.Client.Entities
{
    public class Warehouse : IEntityWithId<String>
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
