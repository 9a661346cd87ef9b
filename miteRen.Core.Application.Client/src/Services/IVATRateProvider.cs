/*
 * Looks up one VAT rate for an identifier and date, where the result can be null, or lists all
 * rates.
 */
using miteRen.Common.DTOs;
using System;
using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Services
{
    public interface IVATRateProvider
    {
        Task<VatItemRateDto?> GetVATRate(string Id,DateTime Date);
        Task<List<VatItemRateDto>> GetVATRates();
    }
}
