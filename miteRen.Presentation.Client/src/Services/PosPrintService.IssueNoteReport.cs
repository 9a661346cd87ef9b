/*
 * Builds an issue-note report from an invoice by mapping it to report data and keeping only the
 * items flagged for the issue note. It then fills in the customer country, VAT flags, voucher
 * clauses, VAT, advances, the cashier name and company info. Column expressions in the passed
 * model are rewritten in place before the data is written into its segments and a roll or A4
 * layout is chosen. Any failure is rethrown as a printing error. A second method lists the stored
 * report definitions for a paper type.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using DevExpress.XtraReports.UI;
using LinqToDB.Async;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Reporting.Reports;
using miteRen.Device.Common.Utilities;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Presentation.Client.Services;
public partial class PosPrintService : IPosPrintService
{
	public async Task<XtraReport?> GetIssueNote(PosReportModel model, InvoiceDto data, bool addCopyWatermark = false)
	{
		try
		{
			if (data is null)
				return null;

			// A default parameter object lets the checks below still run when no common parameters
			// are loaded.
			CommonParamModel parameters = ParametersLoader.CommonParameters ?? new CommonParamModel();

			ReportInvoiceData rData = Mapper.Map<ReportInvoiceData>(data);

			ReportDataList<ReportInvoiceItem> list = new ReportDataList<ReportInvoiceItem>();
			// Items not flagged for the issue note are dropped here, so every later step sees only
			// printed items.
			foreach (var item in rData.Items.Where(item => item.PrintOnIssueNote))
			{
				list.Add(item);
			}

			rData.Items = list;

			if (rData.Customer != null && !string.IsNullOrEmpty(data.CustomerCountry))
			{
				rData.Customer.Country = CodeTableCacheService.Countries.FirstOrDefault(p => IsCustomerCountry(p, data));
			}

			foreach (ReportInvoiceItem item in rData.Items)
			{
				// An item is VAT-liable only when the customer is liable and the invoice is
				// fiscal.
				item.IsCustomerVATLiable = data.CustomerVATLiability == VATLiability.Yes && data.IsFiscalInvoice;
				item.VATLiable4Decimals = parameters.InvoicePrintPriceNumberOfDecimalsVAT == 1;
			}

			foreach (var line in model.ItemLines)
			{
				foreach (var col in line.Cols)
				{
					// Prices get the format when four-decimal prices are set, or when the VAT
					// decimal setting is 1 and the customer is VAT-liable.
					if (parameters.PriceIsFourDecimals || (parameters.InvoicePrintPriceNumberOfDecimalsVAT == 1 && data.CustomerVATLiability == VATLiability.Yes))
					{
						// Once rewritten, the plain token no longer matches, so a second call on
						// the same model does not add the format twice; continue skips the
						// quantity rewrite for this column.
						if (col.IsExpression && col.Expression.Contains("#119#"))
						{
							col.Expression = col.Expression.Replace("#119#", $"#119!{PriceFormat}#");
							col.Expression = col.Expression.Replace("#190#", $"#190!{PriceFormat}#");
							col.Expression = col.Expression.Replace("#191#", $"#191!{PriceFormat}#");
							col.Expression = col.Expression.Replace("#192#", $"#192!{PriceFormat}#");
							col.Expression = col.Expression.Replace("#193#", $"#193!{PriceFormat}#");
							col.Expression = col.Expression.Replace("#194#", $"#194!{PriceFormat}#");
							col.Expression = col.Expression.Replace("#195#", $"#195!{PriceFormat}#");
							col.Expression = col.Expression.Replace("#196#", $"#196!{PriceFormat}#");
							col.Expression = col.Expression.Replace("#197#", $"#197!{PriceFormat}#");
							col.Expression = col.Expression.Replace("#198#", $"#198!{PriceFormat}#");
							continue;
						}
					}

					// Quantity tokens get a format only when quantity decimals differ from 2.
					if (parameters.QuantityNumberOfDecimals != 2)
					{
						if (col.IsExpression && col.Expression.Contains("#110#"))
						{
							col.Expression = col.Expression.Replace("#110#", $"#110!{QuantityFormat}#");
						}
					}
				}
			}

			// One multipurpose item with a positive value is enough, and then every multipurpose
			// item, zero-valued ones included, gets its clause filled concurrently.
			if (rData.Items.Any(w => w.VoucherType == VoucherType.MultiPurpose && w.Value > 0))
			{
				await Task.WhenAll(rData.Items
				   .Where(w => w.VoucherType == VoucherType.MultiPurpose)
				   .ToList()
				   .Select(async item =>
				   {
					   await FillVoucherClause(item);
				   }));
			}

			CalculateVAT<ReportInvoiceData, ReportInvoiceItem>(rData, rData.IsFiscalInvoice);
			ProcessAdvances<ReportInvoiceData, ReportInvoiceItem>(rData);

			rData.Copies = 0;

			// The mapped issuer name stays when the cashier id is not in the cache.
			if (CodeTableCacheService.CashiersMap.TryGetValue(rData.CashierId, out var cashier))
				rData.Issuer.Name = cashier.Name;

			await LoadCompanyInfo(rData);

			model.WriteSegments<ReportInvoiceData, ReportInvoiceItem>(rData);

			// Every paper type other than A4 uses the roll layout, and the country falls back to
			// 0.
			XtraReport report = model.PaperType != PaperType.A4
				? new IssueNoteReport(PosReportProvider, LocalizerFactory, model, rData, ParametersLoader.CommonParameters?.Country ?? 0)
				: new IssueNoteA4Report(PosReportProvider, LocalizerFactory, model, rData, ParametersLoader.CommonParameters?.Country ?? 0);

			if (addCopyWatermark)
			{
				report.Watermarks.Add(new DevExpress.XtraPrinting.Drawing.Watermark
				{
					Text = "KOPIJA",
					TextDirection = DevExpress.XtraPrinting.Drawing.DirectionMode.ForwardDiagonal,
					TextTransparency = 100
				});
			}

			return report;
		}
		catch (Exception ex)
		{
			// Only the original message is carried over; the exception itself is not passed on.
			throw new UserFriendlyException(ex.Message, "Printing error");
		}
	}

	public async Task<List<PosReportDto>> GetReportList(PaperType paperType)
	{
		// The context lives for this call and is disposed after the awaited query.
		await using PosDbContext context = await ContextFactory.CreateDbContextAsync();

		return await context.PosReport
		 .Where(f => f.PaperType.Equals(paperType))
		 .ProjectTo<PosReportDto>(Mapper.ConfigurationProvider)
		 .ToListAsync();
	}
}
