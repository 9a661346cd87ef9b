/*
 * Carries the filter for a MediatR query that returns a Result wrapping a list of FURSLogDto: an
 * optional year plus invoice number, premise and device strings that default to empty.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.Localization;

namespace miteRen.Core.Application.Client.Features.FURS.Queries
{
    public class GetFURSLogQuery : IRequest<Result<List<FURSLogDto>>>
    {
        public int? Year { get; set; }

        public string InvoiceNumber { get; set; } = string.Empty;

        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;
    }
}
