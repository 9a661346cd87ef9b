/*
 * Defines per-item price and value calculation for a document item type T, with separate decimal
 * counts for prices and values.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;

namespace miteRen.Core.Application.Client.Features.Document.Services
{
    public interface IDocumentCalculationService<T> where T : DocumentItemDto
    {
        int PriceNumberOfDecimals { get; }

        int ValueNumberOfDecimals { get; }

        void CalculateDocumentItem(T documentItem, bool calculateFromVAT, int CompoundMode = 0);
    }
}
