/*
 * Turns a POS invoice into a FURS invoice request, sends it and records the outcome. Both
 * fiscalize methods follow one path: load and cache the company record from the parameter store,
 * switch the FURS service to test mode when the company VAT number is in TestTaxNumbers, call
 * BuildInvoiceRequest, fill the ZOI if it is still empty, serialize the request, send it, write a
 * FURS log entry and copy the returned EOR onto the invoice. BuildInvoiceRequest checks the
 * cashier, device and premise, totals item VAT per rate code, and adds void, sequence or
 * technical-correction references. For a resend it compares the new request with the request JSON
 * stored in the newest log entry, which is why each log entry keeps that JSON. Both fiscalize
 * methods catch exceptions and report them in the returned result.
 */
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Features.FURS.Commands;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.FURS.Queries;
using miteRen.Core.Application.Client.Features.FURS.Services;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Logger.Interfaces;
using System.Text.Json;
using System.Xml.Linq;
using ILogger = miteRen.Logger.Interfaces.ILogger;



namespace miteRen.Infrastructure.Client.Services
{
	// Slovenia-specific fiscalization service implementation
	public class SloveneFiscalizationService : ISloveneFiscalizationService
	{
		readonly IPosAppContext AppContext;
		readonly IParameterService ParamService;
		readonly IFURSService FURSService;
		readonly ICashierService CashierService;
		readonly IVATRateProvider VATProvider;
		readonly IFURSLogService FURSLogService;
		readonly IZOIGenerator ZOIGen;
		readonly ICertificateAliasProvider CertAlias;
		readonly ILogger LogService;

		/// <summary>
		/// Cached after the first non-null load and reused on later calls; while it is null, each
		/// fiscalize call reads the parameter store again.
		/// </summary>
		CompanyInfoDto? CompanyInfo { get; set; }

		public SloveneFiscalizationService(
			IPosAppContext appContext,
			IParameterService paramService,
			IFURSService fursService,
			ICashierService cashierService,
			IVATRateProvider vatProvider,
			IFURSLogService fursLogService,
			IZOIGenerator zoiGen,
			ICertificateAliasProvider certAlias,
			ILogger logService)
		{
			AppContext = appContext;
			ParamService = paramService;
			FURSService = fursService;
			CashierService = cashierService;

			VATProvider = vatProvider;
			FURSLogService = fursLogService;

			ZOIGen = zoiGen;
			CertAlias = certAlias;
			LogService = logService;
		}

		/// <summary>
		/// Two requests count as equal when their JSON, serialized with the same FURS settings,
		/// matches character for character, so any field the settings write takes part in the
		/// comparison.
		/// </summary>
		private static bool DablJsonEqual(InvoiceRequestWrapper req1, InvoiceRequestWrapper req2)
		{
			var jsonStr1 = JsonSerializer.Serialize(req1, FURSConverter.Settings);
			var jsonStr2 = JsonSerializer.Serialize(req2, FURSConverter.Settings);

			return jsonStr1 == jsonStr2;
		}



		///List test TaxNumbers 
		public static readonly string[] TestTaxNumbers = new string[] { "10546723", "10547053", "10547860", "10112740" };



		/// <summary>
		/// Returns null when there is no app context, no current POS device, or an empty
		/// "CompanyInfoDto" parameter; otherwise it deserializes the stored JSON with default
		/// serializer options, and malformed JSON throws to the caller.
		/// </summary>
		public async Task<CompanyInfoDto?> GetCompanyInfo()
		{
			if (AppContext.HasContext && AppContext.CurrentPosDevice is not null)
			{
				var resCompanyInfo = await ParamService.GetParameterAsync(new GetParameterQuery { Name = "CompanyInfoDto" });
				var jsonCompanyInfo = resCompanyInfo?.Value;

				if (string.IsNullOrEmpty(jsonCompanyInfo))
					return null;

				return System.Text.Json.JsonSerializer.Deserialize<CompanyInfoDto>(jsonCompanyInfo);
			}

			return null;
		}

		/// <summary>
		/// forceFail is passed straight to SendInvoice; fiscalizeAll lets an invoice with no items
		/// reach the request build.
		/// </summary>
		public async Task<FiscalizationResult> FiscalizeInvoice(InvoiceDto invoiceDto, bool forceFail = false, bool fiscalizeAll = false)
		{
			FiscalizationResult result = new();

			try
			{

				// The second null check is needed because the load itself can return null, for
				// example when no POS device is set.
				if (CompanyInfo == null)
				{
					var res = await GetCompanyInfo();
					CompanyInfo = res;
				}
				if (CompanyInfo == null)
				{
					LogService.AddToLog("Fiscalization", "Manjkajo podatki o podjetju!", LogType.Error); ;
					return new FiscalizationResult { IsOk = false, Message = "Manjkajo podatki o podjetju!" };
				}

				var CompanyVAT = CompanyInfo.VATNumber;

				// primerjava z testnimi davčnimi številkami
				bool TestVAT = false;
				// A match puts the FURS service into test mode and marks the log entry as Test;
				// any other number, including null, leaves both off.
				if (TestTaxNumbers.Contains(CompanyVAT))
				{
					TestVAT = true;
				}

				// This is set on the shared service before the build and the send, and both use
				// that same service.
				FURSService.Test = TestVAT;

				// The last argument, false, selects a normal submission;
				// FiscalizeTechnicalCorrection passes true, which changes the special note and the
				// reference list.
				var requestBuild = await BuildInvoiceRequest(invoiceDto, CompanyVAT, false, fiscalizeAll);

				if (requestBuild is { Succeeded: true, Data: not null })
				{
					InvoiceRequest invoiceReq = requestBuild.Data;
					// Falls back to a new InvoiceType when the request has no Invoice. The ZOI
					// below is generated only if the build left ProtectedId empty, and it uses the
					// issue date, the invoice number parsed as Int32, the premise, the device, the
					// amount and the tax number.
					InvoiceType invoice = invoiceReq.Invoice ?? new InvoiceType(invoiceReq);

					// Wrap & Add Data to NewInvoice

					InvoiceRequestWrapper wrapper = new InvoiceRequestWrapper(invoiceReq);

					// calculate ProtectedId-ZOI
					if (string.IsNullOrEmpty(invoice.ProtectedId))
						invoice.ProtectedId = await ZOIGen.GenerateZOIAsync(new ZOIGeneratorModel(invoiceDto.IssueDateTime.GetValueOrDefault(),
							Convert.ToInt32(invoice.InvoiceIdentifier.InvoiceNumber), invoice.InvoiceIdentifier.BusinessPremiseId, invoice.InvoiceIdentifier.ElectronicDeviceId,
							invoice.InvoiceAmount, invoice.TaxNumber.ToString()));

					//pridobim vsebino invoice seciji za dopisanim EOR in dablom
					string jsonStrEnd = JsonSerializer.Serialize(wrapper, FURSConverter.Settings);

					// The timing covers only the SendInvoice call; serialization and logging
					// happen outside it, and the elapsed milliseconds go into DurationMsec.
					DateTime StartTime = DateTime.Now;
					var invResult = await FURSService.SendInvoice(wrapper, forceFail);

					var durationTime = (DateTime.Now - StartTime);

					result.IsOk = invResult.Success;
					result.ZOI = invResult.ProtectedId;
					result.EOR = invResult.UniqueInvoiceId;
					// Message and ErrorCode are read from the service after the send, so they
					// describe this call on the shared service instance.
					result.Message = FURSService.Message;

					var FursLog = new FURSLogDto { When = DateTime.Now };

					if (TestVAT)
						FursLog.Test = true;
					else
						FursLog.Test = false;
					FursLog.VATNumber = invoice.TaxNumber.ToString();
					FursLog.InvoiceId = invoiceDto.Id;
					FursLog.BuisnessPremiseId = invoice.InvoiceIdentifier.BusinessPremiseId;
					FursLog.ElectronicDeviceId = invoice.InvoiceIdentifier.ElectronicDeviceId;
					FursLog.CompanyId = AppContext.CurrentPosDevice?.CompanyID ?? string.Empty;
					// The log entry keys the request by premise, device, invoice number and
					// IntLeto year; BuildInvoiceRequest later uses these keys to find this entry
					// for a resend.
					FursLog.MessageId = invoiceReq?.Header.MessageId ?? "";
					FursLog.InternalInvoiceNumber = invoiceReq.IntStevilka;
					FursLog.InvoiceYear = invoiceReq.IntLeto;
					FursLog.InvoiceNumber = invoice.InvoiceIdentifier.InvoiceNumber;
					FursLog.InvoiceDate = invoice.IssueDateTime.Date;
					FursLog.InvoiceZOI = invResult.ProtectedId;
					FursLog.InvoiceEOR = invResult.UniqueInvoiceId;
					FursLog.InvoiceAmount = invoice.InvoiceAmount;
					FursLog.DurationMsec = (decimal)durationTime.TotalMilliseconds;
					FursLog.ErrorCode = FURSService.ErrorCode ?? string.Empty;
					FursLog.ErrorMessage = FURSService.Message ?? string.Empty;
					// This JSON was serialized before sending; BuildInvoiceRequest deserializes
					// the newest such entry to detect a resend with no changes.
					FursLog.RequestJson = jsonStrEnd;
					FursLog.OperatorVATNumber = invoice.OperatorTaxNumber.ToString() ?? string.Empty;

					// The log write is handed to TaskHelper.ExecuteTask and is not awaited here,
					// so an error during the write is not caught by this method's catch block.
					TaskHelper.ExecuteTask(async (cancellationToken) =>
					{
						await FURSLogService.AddFURSLog(new AddFURSLogCommand { FURSLog = FursLog }, cancellationToken);
					}, null);


					// The EOR is copied even when it is null or empty; the status changes to
					// Fiscalized only when an EOR came back and is left as it was otherwise.
					invoiceDto.EOR = result.EOR;
					if (!string.IsNullOrEmpty(invoiceDto.EOR))
						invoiceDto.VATConfirmationStatus = FiscalizationState.Fiscalized;
				}
				else
				{
					// Only a fixed message is logged here; result keeps the values it was
					// constructed with.
					LogService.AddToLog("Fiscalization", "Failed building request!", LogType.Error); ;
				}
			}
			catch (Exception e)
			{
				// Any exception, including a parse failure while building the ZOI, ends here, and
				// its message becomes the result message.
				result.IsOk = false;
				result.Message = e.Message;
				LogService.AddToLog(e.GetType().FullName ?? "Fiscalization", e.Message, LogType.Exception); ;
			}

			return result;
		}

		/// <summary>
		/// Same flow as FiscalizeInvoice, but the request is built as a technical correction, and
		/// the FURS log is awaited before the method returns.
		/// </summary>
		public async Task<FiscalizationResult> FiscalizeTechnicalCorrection(InvoiceDto invoiceDto, bool forceFail = false, bool fiscalizeAll = false)
		{
			FiscalizationResult result = new();

			try
			{

				if (CompanyInfo == null)
				{
					var res = await GetCompanyInfo();
					CompanyInfo = res;
				}
				if (CompanyInfo == null)
				{
					LogService.AddToLog("Fiscalization", "Manjkajo podatki o podjetju!", LogType.Error); ;
					return new FiscalizationResult { IsOk = false, Message = "Manjkajo podatki o podjetju!" };
				}

				var CompanyVAT = CompanyInfo.VATNumber;

				// primerjava z testnimi davčnimi številkami
				bool TestVAT = false;
				if (TestTaxNumbers.Contains(CompanyVAT))
				{
					TestVAT = true;
				}

				FURSService.Test = TestVAT;

				// With true, BuildInvoiceRequest skips the duplicate check, uses the "T-CHSEQ#"
				// special note and sets a single self-reference.
				var requestBuild = await BuildInvoiceRequest(invoiceDto, CompanyVAT, true, fiscalizeAll);

				if (requestBuild is { Succeeded: true, Data: not null })
				{
					InvoiceRequest invoiceReq = requestBuild.Data;
					InvoiceType invoice = invoiceReq.Invoice ?? new InvoiceType(invoiceReq);

					// Wrap & Add Data to NewInvoice

					InvoiceRequestWrapper wrapper = new InvoiceRequestWrapper(invoiceReq);

					// calculate ProtectedId-ZOI
					if (string.IsNullOrEmpty(invoice.ProtectedId))
						invoice.ProtectedId = await ZOIGen.GenerateZOIAsync(new ZOIGeneratorModel(invoiceDto.IssueDateTime.GetValueOrDefault(),
							Convert.ToInt32(invoice.InvoiceIdentifier.InvoiceNumber), invoice.InvoiceIdentifier.BusinessPremiseId, invoice.InvoiceIdentifier.ElectronicDeviceId,
							invoice.InvoiceAmount, invoice.TaxNumber.ToString()));

					//pridobim vsebino invoice seciji za dopisanim EOR in dablom
					string jsonStrEnd = JsonSerializer.Serialize(wrapper, FURSConverter.Settings);

					DateTime StartTime = DateTime.Now;
					var invResult = await FURSService.SendInvoice(wrapper, forceFail);

					var durationTime = (DateTime.Now - StartTime);

					result.IsOk = invResult.Success;
					result.ZOI = invResult.ProtectedId;
					result.EOR = invResult.UniqueInvoiceId;
					result.Message = FURSService.Message;

					var FursLog = new FURSLogDto { When = DateTime.Now };

					if (TestVAT)
						FursLog.Test = true;
					else
						FursLog.Test = false;
					FursLog.VATNumber = invoice.TaxNumber.ToString();
					FursLog.InvoiceId = invoiceDto.Id;
					FursLog.BuisnessPremiseId = invoice.InvoiceIdentifier.BusinessPremiseId;
					FursLog.ElectronicDeviceId = invoice.InvoiceIdentifier.ElectronicDeviceId;
					FursLog.CompanyId = AppContext.CurrentPosDevice?.CompanyID ?? string.Empty;
					FursLog.MessageId = invoiceReq?.Header.MessageId ?? "";
					FursLog.InternalInvoiceNumber = invoiceReq.IntStevilka;
					FursLog.InvoiceYear = invoiceReq.IntLeto;
					FursLog.InvoiceNumber = invoice.InvoiceIdentifier.InvoiceNumber;
					FursLog.InvoiceDate = invoice.IssueDateTime.Date;
					FursLog.InvoiceZOI = invResult.ProtectedId;
					FursLog.InvoiceEOR = invResult.UniqueInvoiceId;
					FursLog.InvoiceAmount = invoice.InvoiceAmount;
					FursLog.DurationMsec = (decimal)durationTime.TotalMilliseconds;
					FursLog.ErrorCode = FURSService.ErrorCode ?? string.Empty;
					FursLog.ErrorMessage = FURSService.Message ?? string.Empty;
					FursLog.RequestJson = jsonStrEnd;
					FursLog.OperatorVATNumber = invoice.OperatorTaxNumber.ToString() ?? string.Empty;

					// Awaited with the default token, so a failed log write goes to the catch
					// below and the result reports failure even if FURS accepted the invoice.
					await FURSLogService.AddFURSLog(new AddFURSLogCommand { FURSLog = FursLog }, default);


					invoiceDto.EOR = result.EOR;
					if (!string.IsNullOrEmpty(invoiceDto.EOR))
						invoiceDto.VATConfirmationStatus = FiscalizationState.Fiscalized;
				}
				else
				{
					// Here the build error text goes both to the log and into the returned result.
					LogService.AddToLog("Fiscalization", requestBuild.ErrorLines, LogType.Error); ;
					return new FiscalizationResult { IsOk = false, Message = requestBuild.ErrorLines };
				}
			}
			catch (Exception e)
			{
				result.IsOk = false;
				result.Message = e.Message;
				LogService.AddToLog(e.GetType().FullName ?? "Fiscalization", e.Message, LogType.Exception); ;
			}

			return result;
		}

		/// <summary>
		/// Returns a Failure carrying a Slovene message when the cashier, device or premise checks
		/// fail, or when there are no items and fiscalizeAll is false. Exceptions inside the try,
		/// such as a non-numeric company or cashier VAT number passed to Convert.ToInt64, become a
		/// Failure with the exception message. A cashier VatNumber of "X" in any case sets
		/// ForeignOperator instead of OperatorTaxNumber.
		/// </summary>
		private async Task<Result<InvoiceRequest>> BuildInvoiceRequest(InvoiceDto invoiceDto, string CompanyVAT, bool TechnicalCorrection, bool fiscalizeAll = false)
		{
			LogService.AddToLog("Fiscalization", "Request build initializing", LogType.Debug);

			string? ElektronskaNaprava = invoiceDto.ElectronicDeviceId;

			string PoslovniProstor = invoiceDto.BusinessPremiseId;

			// A missing InvoiceNumber becomes "0". This string is later parsed back with
			// Convert.ToInt32 for the ZOI.
			string DablStevilka = invoiceDto.InvoiceNumber.GetValueOrDefault().ToString();

			string Stevilka = string.Empty;
			int Leto = 0;

			decimal PlacilnaVsota;

			Stevilka = invoiceDto.InternalInvoiceNumber;
			Leto = invoiceDto.Year.GetValueOrDefault();

			// The invoice must have a resolvable cashier, because its VAT number becomes the
			// operator tax number.
			var cashier = await CashierService.GetCashier(new GetCashierQuery { Id = invoiceDto.CashierId });

			if (cashier == null)
			{
				LogService.AddToLog("Fiscalization", "Račun nima določenega komercialista", LogType.Error); ;
				return Result<InvoiceRequest>.Failure("Račun nima določenega komercialista");
			}

			// Only an empty string fails this check; a null VatNumber passes it and reaches
			// Convert.ToInt64 further down.
			if (cashier.VatNumber?.ToUpper() == "")
			{
				LogService.AddToLog("Fiscalization", "Komercialist " + cashier.Name + " nima vnešene davčne številke !!! ", LogType.Error); ;
				return Result<InvoiceRequest>.Failure("Komercialist " + cashier.Name + " nima vnešene davčne številke !!! ");
			}

			// The device check runs first; a non-empty device with an empty premise gets the
			// linking message, so the premise check at 355 is reached only with a null device.
			if (ElektronskaNaprava == "")
			{
				LogService.AddToLog("Fiscalization", "Elektronska naprava ali številka serverja ni določena !!! ", LogType.Error); ;
				return Result<InvoiceRequest>.Failure("Elektronska naprava ali številka serverja ni določena !!! ");
			}
			else if (ElektronskaNaprava != "" && PoslovniProstor == "")
			{
				LogService.AddToLog("Fiscalization", "Napaka pri povezavi elektronske naprave na prostor !!!", LogType.Error); ;
				return Result<InvoiceRequest>.Failure("Napaka pri povezavi elektronske naprave na prostor !!!");
			}

			if (PoslovniProstor == "")
			{
				LogService.AddToLog("Fiscalization", "Poslovni prostor ni pravilno nastavljen !!!", LogType.Error); ;
				return Result<InvoiceRequest>.Failure("Poslovni prostor ni pravilno nastavljen !!!");
			}

			// A null TotalPayment becomes 0 and is used as both InvoiceAmount and PaymentAmount.
			PlacilnaVsota = invoiceDto.TotalPayment.GetValueOrDefault();



			// Vracunaj DDV po stopnjah

			List<InvoiceTaxDto> RateList = new List<InvoiceTaxDto>();

			// With fiscalizeAll, an invoice with no items continues with an empty rate list and
			// ends up in the zero-base fallback tax line below.
			if (!invoiceDto.Items.Any() && !fiscalizeAll)
			{
				LogService.AddToLog("Fiscalization", "Račun nima postavk!", LogType.Warning); ;
				return Result<InvoiceRequest>.Failure("Račun nima postavk!");
			}

			LogService.AddToLog("Fiscalization", "Checking items", LogType.Debug);
			foreach (InvoiceItemDto item in invoiceDto.Items)
			{
				LogService.AddToLog("Fiscalization", ("Item " + item.Id), LogType.Debug);
				// Fills a zero or missing base from unit value times quantity, for example 2.50 ×
				// 4 = 10.00; the rate totals below add up VATBase, not this field.
				if (item.BaseValueWithoutVAT.GetValueOrDefault() == 0.0M)
				{
					item.BaseValueWithoutVAT = item.ValueWithoutVAT * item.Quantity;
				}
				var sifraStopnjeDDV = item.VATRateId;


				//Lookup the VAT Rate
				var f = from x in RateList where x.RateId == sifraStopnjeDDV select x;

				// A rate entry is added only when none exists for the code, so the list holds at
				// most one entry per RateId and SingleOrDefault cannot see two.
				InvoiceTaxDto? found = f.SingleOrDefault();

				if (found == null)
				{
					found = new InvoiceTaxDto
					{
						Rate = item.VATRate,
						RateId = item.VATRateId,
						Amount = 0.00M,
						Base = 0.00M,
						VATAmount = 0.00M
					};

					RateList.Add(found);
				}

				// Example: two "S" items with VATBase 100 and 50 and VATAmount 20 and 10 give one
				// "S" entry with Base 150 and VATAmount 30.
				found.Base += item.VATBase;
				found.VATAmount += item.VATAmount;
			}


			LogService.AddToLog("Fiscalization", "Checking VAT rates", LogType.Debug);
			// Iterating a sorted copy while removing and re-adding each entry leaves RateList in
			// ascending Rate order, each with Amount = Base + VATAmount, for example 150 + 30 =
			// 180.
			foreach (InvoiceTaxDto? o in RateList.OrderBy(o => o.Rate).ToList())
			{
				RateList.Remove(o);
				o.Amount = o.Base + o.VATAmount;
				RateList.Add(o);
			}


			// Only these five codes are sent; entries with any other RateId are totalled above but
			// never added to the invoice.
			LogService.AddToLog("Fiscalization", "Searching VAT rates", LogType.Debug);
			// Stopnja S - "Splošna stopnja"
			InvoiceTaxDto? rateS = RateList.Where(w => w.RateId == "S").FirstOrDefault();

			// Stopnja R2  - "Znižana stopnja - 1"
			InvoiceTaxDto? rateR2 = RateList.Where(w => w.RateId == "R2").FirstOrDefault();

			// Stopnja R1 - "Znižana stopnja - 2"
			InvoiceTaxDto? rateR1 = RateList.Where(w => w.RateId == "R1").FirstOrDefault();

			// Stopnja N  - "O"
			InvoiceTaxDto? rateN = RateList.Where(w => w.RateId == "N").FirstOrDefault();

			// Stopnja P - "OE"
			InvoiceTaxDto? rateP = RateList.Where(w => w.RateId == "P").FirstOrDefault();

			try
			{
				LogService.AddToLog("Fiscalization", "Creating invoice request", LogType.Debug);
				InvoiceRequest invoiceReq = FURSService.NewInvoiceRequest(false);

				InvoiceType invoice = invoiceReq.Invoice ?? new InvoiceType(invoiceReq);


				LogService.AddToLog("Fiscalization", "Adding certificate info", LogType.Debug);
				// The certificate alias travels with the request, so the send is tied to the alias
				// the provider returns at build time.
				invoiceReq.CertAlias = CertAlias.GetFURSCertificateAlias();


				LogService.AddToLog("Fiscalization", "Adding invoice info", LogType.Debug);

				invoiceReq.IntStevilka = Stevilka.ToString();
				invoiceReq.IntLeto = Leto;
				invoiceReq.IntTip = 2;  // dodano po DABL standardu za fiskalno blagajno

				// Throws FormatException for a non-numeric company VAT number, which the catch
				// below turns into a Failure.
				invoice.TaxNumber = Convert.ToInt64(CompanyVAT);
				invoice.IssueDateTime = invoiceDto.IssueDateTime.GetValueOrDefault();
				invoice.InvoiceIdentifier.BusinessPremiseId = PoslovniProstor;
				invoice.InvoiceIdentifier.ElectronicDeviceId = ElektronskaNaprava;
				invoice.InvoiceIdentifier.InvoiceNumber = DablStevilka;
				invoice.NumberingStructure = NumberingStructure.B;
				invoice.InvoiceAmount = PlacilnaVsota;
				invoice.PaymentAmount = PlacilnaVsota;

				// noTax becomes true once any tax line is added; if it stays false, one zero-base
				// VAT line is added below.
				var noTax = false;

				// Dodam stopnje DDV, Rate/TaxType
				if (rateS != null && rateS.Base != 0.00M)
				{
					invoice.AddTax(TaxType.VAT, rateS.Base.GetValueOrDefault(), rateS.Rate.GetValueOrDefault(), rateS.VATAmount.GetValueOrDefault());
					noTax = true;
				}

				if (rateR2 != null && rateR2.Base != 0.00M)
				{
					invoice.AddTax(TaxType.VAT, rateR2.Base.GetValueOrDefault(), rateR2.Rate.GetValueOrDefault(), rateR2.VATAmount.GetValueOrDefault());
					noTax = true;
				}

				if (rateR1 != null && rateR1.Base != 0.00M)
				{
					invoice.AddTax(TaxType.VAT, rateR1.Base.GetValueOrDefault(), rateR1.Rate.GetValueOrDefault(), rateR1.VATAmount.GetValueOrDefault());
					noTax = true;
				}

				// Codes N and P are sent as Exempt with only their base; rate and VAT amount are
				// set to zero.
				if (rateN != null && rateN.Base != 0.00M)
				{
					invoice.AddTax(TaxType.Exempt, rateN.Base.GetValueOrDefault(), decimal.Zero, decimal.Zero);
					noTax = true;
				}

				if (rateP != null && rateP.Base != 0.00M)
				{
					invoice.AddTax(TaxType.Exempt, rateP.Base.GetValueOrDefault(), decimal.Zero, decimal.Zero);
					noTax = true;
				}

				// The fallback takes the "S" rate in force on the issue date, or else the first
				// rate the provider lists; if neither exists, the invoice goes out with no tax
				// line.
				if (!noTax)
				{
					var taxItem = await VATProvider.GetVATRate("S", invoiceDto.IssueDateTime.GetValueOrDefault());

					if (taxItem is null)
						taxItem = (await VATProvider.GetVATRates()).FirstOrDefault();

					if (taxItem != null)
						invoice.AddTax(TaxType.VAT, 0.00m, taxItem.Rate.GetValueOrDefault(), decimal.Zero);
				}


				// The customer identification number wins only for a VAT-liable customer;
				// otherwise CustomerVAT is used, and with neither the field is cleared.
				if (!string.IsNullOrEmpty(invoiceDto.CustomerIdentificationNumber) && invoiceDto.CustomerVATLiability is VATLiability.Yes)
				{
					invoice.CustomerVatNumber = invoiceDto.CustomerIdentificationNumber;
				}
				else if (!string.IsNullOrEmpty(invoiceDto.CustomerVAT))
				{
					invoice.CustomerVatNumber = invoiceDto.CustomerVAT;
				}
				else
				{
					invoice.CustomerVatNumber = null;
				}

				// Računovska identifikacijska številka davčnega zavezanca, ki je izdal račun
				if (cashier.VatNumber?.ToUpper() == "X")
					invoice.ForeignOperator = true;
				else
					invoice.OperatorTaxNumber = Convert.ToInt64(cashier.VatNumber);

				// Popravljen račun 
				if (!string.IsNullOrEmpty(invoiceDto.ZOI) && string.IsNullOrEmpty(invoiceDto.EOR))
				{
					// preverjanje ali je popravljen ZOI
					invoice.SubsequentSubmit = true;
				}

				// referenčni račun
				if (invoiceDto.VoidStatus is InvoiceVoidStatus.Voiding)
				{
					// A void points at its original invoice only when all three reference fields
					// are set; a partly filled reference is left out without an error.
					if (!string.IsNullOrEmpty(invoiceDto.RefInvoiceNumber)
						&& !string.IsNullOrEmpty(invoiceDto.RefInvoiceBusinessPremiseId)
						&& !string.IsNullOrEmpty(invoiceDto.RefInvoiceElectroniceDeviceId))
					{
						var InvoiceReferenceItem = new InvoiceReferenceInvoice();

						var i = new IdentifierType()
						{
							InvoiceNumber = invoiceDto.RefInvoiceNumber,
							BusinessPremiseId = invoiceDto.RefInvoiceBusinessPremiseId,
							ElectronicDeviceId = invoiceDto.RefInvoiceElectroniceDeviceId
						};

						InvoiceReferenceItem.ReferenceInvoiceIdentifier = i;
						InvoiceReferenceItem.ReferenceInvoiceIssueDateTime = invoiceDto.RefInvoiceIssueDateTime.GetValueOrDefault();

						if (invoice.ReferenceInvoice == null)
							invoice.ReferenceInvoice = [];

						invoice.ReferenceInvoice.Add(InvoiceReferenceItem);
					}

					// A sales-book reference is added next to, not instead of, an invoice
					// reference when all three sales-book fields are set.
					if (!string.IsNullOrEmpty(invoiceDto.RefSalesBookSetNumber)
						&& !string.IsNullOrEmpty(invoiceDto.RefSalesBookSerialNumber)
						&& !string.IsNullOrEmpty(invoiceDto.RefSalesBookInvoiceNumber))
					{
						var InvoiceReferenceSalesBook = new InvoiceReferenceSalesBook();

						var i = new SalesBookIdentifierType
						{
							InvoiceNumber = invoiceDto.RefSalesBookInvoiceNumber,
							SetNumber = invoiceDto.RefSalesBookSetNumber,
							SerialNumber = invoiceDto.RefSalesBookSerialNumber,
						};

						InvoiceReferenceSalesBook.ReferenceSalesBookIssueDate = invoiceDto.RefSalesBookInvoiceDate.GetValueOrDefault();
						InvoiceReferenceSalesBook.ReferenceSalesBookIdentifier = i;

						if (invoice.ReferenceSalesBook == null)
							invoice.ReferenceSalesBook = new();

						invoice.ReferenceSalesBook.Add(InvoiceReferenceSalesBook);

					}
				}

				// Wrap & Add Data to NewInvoice
				var wrapper = new InvoiceRequestWrapper(invoiceReq);

				// calculate ProtectedId-ZOI
				if (string.IsNullOrEmpty(invoice.ProtectedId))
					invoice.ProtectedId = await ZOIGen.GenerateZOIAsync(new ZOIGeneratorModel(invoiceDto.IssueDateTime.GetValueOrDefault(),
						Convert.ToInt32(invoice.InvoiceIdentifier.InvoiceNumber), invoice.InvoiceIdentifier.BusinessPremiseId, invoice.InvoiceIdentifier.ElectronicDeviceId,
						invoice.InvoiceAmount, invoice.TaxNumber.ToString()));

				// Sequence
				if (invoiceDto.FiscalizationSequence > 0)
				{
					// dodamo referenco na prejšnji eor
					var InvoiceReferenceInvoiceItem = new InvoiceReferenceInvoice();
					// A resend (sequence above 0) refers to the invoice's own number, premise,
					// device and issue date, that is, to the earlier submission of the same
					// invoice.
					var identifier = new IdentifierType
					{
						InvoiceNumber = DablStevilka,
						BusinessPremiseId = PoslovniProstor,
						ElectronicDeviceId = ElektronskaNaprava
					};

					InvoiceReferenceInvoiceItem.ReferenceInvoiceIdentifier = identifier;
					InvoiceReferenceInvoiceItem.ReferenceInvoiceIssueDateTime = invoiceDto.IssueDateTime.GetValueOrDefault();

					if (invoice.ReferenceInvoice == null)
						invoice.ReferenceInvoice = [];

					invoice.ReferenceInvoice.Add(InvoiceReferenceInvoiceItem);

					if (invoiceReq?.Invoice != null)
					{
						var getFursLog = new GetFURSLogQuery
						{
							BusinessPremiseID = invoiceReq.Invoice.InvoiceIdentifier.BusinessPremiseId,
							ElectronicDeviceID = invoiceReq.Invoice.InvoiceIdentifier.ElectronicDeviceId,
							InvoiceNumber = invoiceReq.Invoice.InvoiceIdentifier.InvoiceNumber,
							Year = invoiceReq.IntLeto,
						};

						// Technical corrections skip the duplicate check, so they can be sent
						// again without content changes.
						if (!TechnicalCorrection)
						{
							var fursLog = await FURSLogService.GetFURSLogs(getFursLog);

							if (fursLog is not null)
							{
								// Picks the newest log entry by When; with no entries the JSON is
								// empty and the check is skipped.
								var jsonPrevRequest = fursLog.OrderBy(o => o.When).LastOrDefault()?.RequestJson ?? string.Empty;

								if (!string.IsNullOrWhiteSpace(jsonPrevRequest))
								{
									var prevInvoiceRequest = JsonSerializer.Deserialize<InvoiceRequestWrapper?>(jsonPrevRequest, FURSConverter.Settings);

									if (prevInvoiceRequest != null)
									{
										if (prevInvoiceRequest.InvoiceRequest.Invoice != null)
										{
											// SpecialNotes, SubsequentSubmit and the header are
											// copied from the current request because they change
											// on every send; copying them means only the invoice
											// content is compared.
											prevInvoiceRequest.InvoiceRequest.Invoice.SpecialNotes = invoiceReq.Invoice.SpecialNotes;
											prevInvoiceRequest.InvoiceRequest.Invoice.SubsequentSubmit = invoiceReq.Invoice.SubsequentSubmit;
											prevInvoiceRequest.InvoiceRequest.Header = invoiceReq.Header;

											//omogočim samo v primeru popravljene vsebine izda stornacije. ker so datum, ura in messageID spremenljivi, potem ne bi bilo
											if (DablJsonEqual(prevInvoiceRequest, wrapper))
											{
												// Rejects a resend whose content matches the last
												// logged request.
												LogService.AddToLog("Fiscalization", "Račun je bil že poslan, novih sprememb pa ni", LogType.Error);
												return Result<InvoiceRequest>.Failure("Račun je bil že poslan, novih sprememb pa ni!");
											}
										}
									}
								}
							}
						}
					}

					if (!TechnicalCorrection)
					{
						// Example: sequence 3 gives "CHSEQ#3DT" followed by the local time in
						// yyyy-MM-ddTHH:mm:ss form. The note is set after the comparison above, so
						// it never affects that check.
						var specialNote = $"CHSEQ#{Math.Max(invoiceDto.FiscalizationSequence, 1)}DT{DateTime.Now:yyyy-MM-ddTHH:mm:ss}";

						invoice.SpecialNotes = specialNote;
					}
				}

				// technical correction
				if (TechnicalCorrection)
				{
					// Math.Max makes a sequence of 0 or less appear as 1 in the "T-CHSEQ#" note.
					var specialNote = $"T-CHSEQ#{Math.Max(invoiceDto.FiscalizationSequence, 1)}DT{DateTime.Now:yyyy-MM-ddTHH:mm:ss}";

					invoice.SpecialNotes = specialNote;

					var InvoiceReferenceInvoiceItem = new InvoiceReferenceInvoice();
					var identifier = new IdentifierType
					{
						InvoiceNumber = DablStevilka,
						BusinessPremiseId = PoslovniProstor,
						ElectronicDeviceId = ElektronskaNaprava
					};

					InvoiceReferenceInvoiceItem.ReferenceInvoiceIdentifier = identifier;
					InvoiceReferenceInvoiceItem.ReferenceInvoiceIssueDateTime = invoiceDto.IssueDateTime.GetValueOrDefault();

					// Replaces the whole reference list with one self-reference, dropping any void
					// or sequence references added above.
					invoice.ReferenceInvoice = new List<InvoiceReferenceInvoice>(1) { InvoiceReferenceInvoiceItem };
				}

				if (invoiceReq is not null)
					return Result<InvoiceRequest>.Success(invoiceReq);
				else
					return Result<InvoiceRequest>.Failure("Napaka!");

			}
			catch (Exception e)
			{

				// Exceptions during the build, such as a failed number conversion or ZOI
				// generation, come back as a Failure with the exception message instead of being
				// thrown.
				return Result<InvoiceRequest>.Failure(e.Message);
			}
		}
	}
}
