/*
 * Fiscalizes invoices by building a signed SOAP request and posting it to a fiscalization web
 * service, then turning the reply into a result that holds the protective code and the returned
 * identifier. FiscalizeInvoice loads company data and decides from the company tax number whether
 * to use the test or production endpoint. It then gets a signing certificate and hands off to
 * SendRequest, which builds either a new-invoice or a change-of-data request, signs it with
 * XML-DSig, wraps it in an envelope, posts it and logs the attempt. Company info is cached lazily.
 * The Test flag is set in FiscalizeInvoice and later read through CurrentBaseUrl during the send,
 * so it must be set before any request goes out.
 */
namespace miteRen.Infrastructure.Client.Services
{
    using GeneratedLocalization.miteRen.Infrastructure.Client;
    using miteRen.Common;
    using miteRen.Common.DTOs;
    using miteRen.Common.DTOs.Document.Invoice;
    using miteRen.Common.Enumerations;
    using miteRen.Common.Helpers;
    using miteRen.Infrastructure.Client.Helpers;
    using miteRen.Core.Application.Client;
    using miteRen.Core.Application.Client.Features.FURS.Commands;
    using miteRen.Core.Application.Client.Features.FURS.Model;
    using miteRen.Core.Application.Client.Features.FURS.Services;
    using miteRen.Core.Application.Client.Features.Parameter.Queries;
    using miteRen.Core.Application.Client.Features.PUHR.Model;
    using miteRen.Core.Application.Client.Services;
    using miteRen.Logger.Interfaces;
    using System.Globalization;
    using System.Linq;
    using System.Runtime;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Text;
    using System.Text.Json;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    public class CroatianFiscalizationService : ICroatianFiscalizationService
    {
        /// <summary>
        /// Company tax numbers in this list switch FiscalizeInvoice to the test endpoint. Every
        /// other number uses production.
        /// </summary>
        public static readonly string[] TestTaxNumbers = ["42584526821"];
        private readonly ICertificateProvider CertProvider;
        private readonly IPosAppContext Context;
        private readonly ICodeTableCacheService CodeTableCacheService;
        private readonly IParameterService ParamService;
        private readonly IFURSLogService FURSLogService;
        private readonly ILogger LogService;
        private readonly GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc;
        private const string TestUrl = "https://cistest.apis-it.hr:8449/FiskalizacijaServiceTest";
        private const string ProdUrl = "https://cis.porezna-uprava.hr:8449/FiskalizacijaService";
        /// <summary>
        /// Read when the request is posted, so it reflects whatever Test held at that moment. The
        /// chosen constant is passed through FiscalAddressSettings.CIS rather than used directly.
        /// </summary>
        protected string CurrentBaseUrl => FiscalAddressSettings.CIS(Test ? TestUrl : ProdUrl);

        /// <summary>
        /// Public and settable, but FiscalizeInvoice overwrites it on every call from the company
        /// tax number, so a value set from outside does not survive a fiscalization.
        /// </summary>
        public bool Test { get; set; }
        private CompanyInfoDto? _companyInfo;
        /// <summary>
        /// Loads through GetCompanyInfo on first access and keeps only a non-null result. While the
        /// parameter is missing, every access queries the parameter service again.
        /// </summary>
        private CompanyInfoDto CompanyInfo
        {
            get
            {
                if (_companyInfo == null)
                {
                    _companyInfo = this.GetCompanyInfo();
                }
                return _companyInfo;
            }
        }

        public CroatianFiscalizationService(ICertificateProvider certProvider,
                                            IPosAppContext context,
                                            ICodeTableCacheService codeTableCacheService,
                                            IParameterService paramService,
                                            IFURSLogService fursLogService,
                                            ILogger logService,
                                            GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer loc)
        {
            CertProvider = certProvider;
            Context = context;
            CodeTableCacheService = codeTableCacheService;
            ParamService = paramService;
            FURSLogService = fursLogService;
            LogService = logService;
            Loc = loc;
        }

        /// <summary>
        /// Entry point. Returns a failed result without throwing when company info is missing, but
        /// throws when no certificate is found. With forceFail it computes a protective code
        /// locally and sends nothing.
        /// </summary>
        public async Task<FiscalizationResult> FiscalizeInvoice(InvoiceDto invoice, bool forceFail = false, bool fiscalizeAll = false)
        {
            if (CompanyInfo == null)
            {
                LogService.AddToLog("Fiscalization", "Manjkajo podatki o podjetju!", miteRen.Common.Enumerations.LogType.Warning);
                return new FiscalizationResult()
                {
                    IsOk = false,
                    Message = "Manjkajo podatki o podjetju!"
                };
            }

            var companyTaxNumber = CompanyInfo.VATNumber;
            // The flag is reset before the check so a previous call's test mode cannot leak into
            // this one.
            Test = false;
            if (TestTaxNumbers.Contains(companyTaxNumber))
            {
                Test = true;
            }

            // Looked up before the forceFail branch, because the local protective code also needs
            // the private key.
            X509Certificate2 cert = GetCert() ?? throw new Exception("Certificate not found.");
            if (forceFail)
            {
                var failedResult = new FiscalizationResult()
                {
                    IsOk = false,
                    Message = "Force fail",
                };

                // The issue date is formatted with a space here. An invoice number that is
                // null counts as 1, as in BuildRequest.
                failedResult.ZOI = CalculateZastKod(
                    cert,
                    companyTaxNumber,
                    invoice.IssueDateTime.GetValueOrDefault().ToString("dd.MM.yyyy HH:mm:ss"),
                    invoice.InvoiceNumber.GetValueOrDefault(1).ToString(),
                    invoice.BusinessPremiseId,
                    invoice.ElectronicDeviceId,
                    invoice.TotalAmount.GetValueOrDefault().ToString("F2", CultureInfo.InvariantCulture) ?? "");
                return failedResult;
            }

            // Any exception from building, signing or posting the request propagates out of this
            // method unchanged.
            var result = await SendRequest(invoice, cert, Test, fiscalizeAll);

            string EOR = string.Empty;
            // Read before sending because a failed change-of-data request must not report codes:
            // the ZOI and EOR assignments below blank both in that case.
            var isDataChangeRequest = invoice.VATConfirmationStatus == FiscalizationState.DataChangePending;

            if (result.isOk)
            {
                // Only a reply with a RacunOdgovor/Jir element yields a value here. A
                // change-of-data reply has none, so EOR stays empty and the invoice's stored EOR
                // is kept further down.
                EOR = ParseSuccessResponse(result.message) ?? string.Empty;
            }

            var fRes = new FiscalizationResult()
            {
                IsOk = result.isOk,
                Message = result.message
            };

            // Prefers the code that was just sent and falls back to the invoice's stored ZOI when
            // it is empty. Example: a change-of-data request that succeeds sends invoice.ZOI, so
            // the same code comes back.
            fRes.ZOI = (isDataChangeRequest && !result.isOk) ? string.Empty : (string.IsNullOrEmpty(result.zoi) ? invoice.ZOI : result.zoi) ?? string.Empty;
            fRes.EOR = isDataChangeRequest && !result.isOk ? string.Empty : string.IsNullOrEmpty(EOR) ? invoice.EOR : EOR;

            return fRes;
        }

        /// <summary>
        /// Chooses the request type from the confirmation status. FullFiscalization (not yet fiscalized) builds a new invoice
        /// request, DataChangePending builds a change-of-data request, and any other status is
        /// logged as already fiscalized and is then sent as a new invoice request. Returns the
        /// outcome together with the protective code that was sent.
        /// </summary>
        private async Task<(bool isOk, string message, string zoi)> SendRequest(InvoiceDto invoice, X509Certificate2 certificate, bool isTest, bool fiscalizeAll = false)
        {
            // Only one of the two request variables is filled. Later, the non-null one decides
            // which request is logged and whose ZastKod is returned.
            RacunZahtjev? invoiceRequest = null;
            PromijeniPodatkeRacunaZahtjev? invoiceDataChangeRequest = null;
            string signedInvoice = string.Empty;

            if (invoice.VATConfirmationStatus == FiscalizationState.FullFiscalization)
            {
                invoiceRequest = BuildRequest(invoice, certificate);
                // Serialization and signing happen before the envelope is built, so the signature
                // covers only the request element and not the SOAP wrapper.
                signedInvoice = SignInvoiceXml(invoiceRequest, certificate);
            }
            else if (invoice.VATConfirmationStatus == FiscalizationState.DataChangePending)
            {
                invoiceDataChangeRequest = BuildInvoiceDataChangeRequest(invoice);
                signedInvoice = SignInvoiceXml(invoiceDataChangeRequest, certificate);
            }
            else
            {
                LogService.AddToLog("Fiscalization", "Račun je označen kot že fiskaliziran!", miteRen.Common.Enumerations.LogType.Error);
                invoiceRequest = BuildRequest(invoice, certificate);
                signedInvoice = SignInvoiceXml(invoiceRequest, certificate);
            }

            var soapEnvelope = WrapInSoapEnvelope(signedInvoice);
            // The duration is measured with wall-clock time around the HTTP round trip only and is
            // stored in the log in milliseconds.
            var startTime = DateTime.Now;
            var response = await SendSoapRequestAsync(soapEnvelope);
            var duration = DateTime.Now - startTime;

            // An HTTP success is not enough for a change of data: the body must also carry the
            // expected message code. Otherwise the response is downgraded to failed, while the
            // original body is kept.
            if (invoiceDataChangeRequest != null && response.isOk)
            {
                response = (IsSuccessfulInvoiceDataChangeResponse(response.message), response.message);
            }

            if (invoice.VATConfirmationStatus == FiscalizationState.FullFiscalization && invoiceRequest != null)
            {
                await AddFursLog(invoice, invoiceRequest, soapEnvelope, response, (decimal)duration.TotalMilliseconds, isTest);
                return (response.isOk, response.message, invoiceRequest.Racun.ZastKod);
            }
            else if (invoice.VATConfirmationStatus == FiscalizationState.DataChangePending && invoiceDataChangeRequest != null)
            {
                await AddFursLog(invoice, invoiceDataChangeRequest, soapEnvelope, response, (decimal)duration.TotalMilliseconds, isTest);
                return (response.isOk, response.message, invoiceDataChangeRequest.Racun.ZastKod);
            }

            // Reached for statuses other than the two handled above, where invoiceRequest was
            // filled by the else branch of the first decision.
            await AddFursLog(invoice, invoiceRequest!, soapEnvelope, response, (decimal)duration.TotalMilliseconds, isTest);
            return (response.isOk, response.message, invoiceRequest!.Racun.ZastKod);
        }

        /// <summary>
        /// Requires a current POS device and throws if it is missing. Also throws when the company
        /// or cashier tax number is unavailable.
        /// </summary>
        private RacunZahtjev BuildRequest(InvoiceDto invoice, X509Certificate2 certificate)
        {
            if (Context.CurrentPosDevice == null)
            {
                throw new Exception("Context must be set");
            }

            // F2 with the invariant culture always gives two decimals and a dot, e.g. a total of
            // 12.5 becomes "12.50". The same string is used in the request and in the protective
            // code.
            var iznosUkupnoStr = invoice.TotalAmount.GetValueOrDefault().ToString("F2", CultureInfo.InvariantCulture) ?? "";
            // The operator tax number comes from the cached cashier map. An unknown cashier id
            // leaves it null, and building the request throws further down.
            var OperVatNumber = CodeTableCacheService.CashiersMap.TryGetValue(invoice.CashierId, out var cashierDto) ? cashierDto?.VatNumber : null;
            // The return fee is the sum of fee times quantity over all items, e.g. a fee of 0.10
            // on quantity 3 plus 0.05 on quantity 2 gives 0.40. A total of zero omits the Naknade
            // block entirely.
            var returnFee = invoice.Items.Sum(s => s.ReturnFee.GetValueOrDefault() * s.Quantity.GetValueOrDefault());
            var buyerCountry = GetBuyerCountry(invoice.CustomerCountry);
            // The buyer counts as registered only when the country resolves to Croatia and the
            // customer tax number passes IsCroatianTax. Only then, and with VAT liability Yes, is
            // the buyer's number sent.
            var isBuyerVatRegistered = buyerCountry == Country.Croatia && invoice.CustomerVAT.IsCroatianTax();
            // When a sales-book number is present, its date becomes the request date. The
            // protective code below still uses IssueDateTime.
            var issueDateTime = string.IsNullOrEmpty(invoice.SalesBookInvoiceNumber) ? invoice.IssueDateTime : invoice.SalesBookInvoiceDate;

            var racunZahtjev = new RacunZahtjev()
            {
                Id = "racunId",
                Racun = new Racun
                {
                    Oib = CompanyInfo?.VATNumber ?? throw new Exception("Davčna številka podjetja je obvezna!"),
                    USustPdv = CompanyInfo?.VATLiability ?? false,
                    DatVrijeme = issueDateTime.GetValueOrDefault().ToString("dd.MM.yyyyTHH:mm:ss"),
                    OznSlijed = "N",
                    BrRac = new BrRac()
                    {
                        OznPosPr = Context.CurrentPosDevice.BusinessPremiseID,
                        OznNapUr = Context.CurrentPosDevice.ElectronicDeviceID,
                        BrOznRac = invoice.InvoiceNumber ?? 1,
                    },
                    Pdv = new Pdv
                    {
                        Porez = [.. invoice.Items
                            .GroupBy(f => new
                            {
                                f.VATRateId,
                                f.VATRate,
                            })
                            .Select(t => new Porez
                            {
                                Iznos = t.Sum(s => s.VATAmount)?.ToString("F2", CultureInfo.InvariantCulture) ?? "",
                                Osnovica = t.Sum(s => s.VATBase)?.ToString("F2", CultureInfo.InvariantCulture) ?? "",
                                Stopa = t.Key.VATRate.GetValueOrDefault().ToString("F2", CultureInfo.InvariantCulture) ?? "",
                            })]
                    },
                    Naknade = returnFee != decimal.Zero
                    ? new Naknade()
                    {
                        Naknada = [new Naknada()
                        {
                            NazivN = "Povratna naknada",
                            IznosN = returnFee.ToString("F2", CultureInfo.InvariantCulture) ?? "",
                        }]
                    } : null,
                    IznosUkupno = iznosUkupnoStr,
                    NacinPlac = GetPaymentMethodValue(invoice.Payments),
                    OibOper = OperVatNumber ?? throw new Exception("Davčna številka blagajnika je obvezna!"),
                    NakDost = invoice.FURSLogs.Any(),
                    ZastKod = CalculateZastKod(
                        certificate,
                        Context.CurrentPosDevice.VATNumber,
                        invoice.IssueDateTime.GetValueOrDefault().ToString("dd.MM.yyyy HH:mm:ss"),
                        (invoice.InvoiceNumber ?? 1).ToString(),
                        Context.CurrentPosDevice.BusinessPremiseID,
                        Context.CurrentPosDevice.ElectronicDeviceID,
                        iznosUkupnoStr),
                    OibPrimateljaRacuna = invoice.CustomerVATLiability == VATLiability.Yes && isBuyerVatRegistered
                    ? invoice.CustomerVAT : null,
                    ParagonBrRac = !string.IsNullOrEmpty(invoice.SalesBookInvoiceNumber) ? invoice.SalesBookInvoiceNumber : null,
                }
            };
            return racunZahtjev;
        }

        /// <summary>
        /// Builds a change-of-data request that resends the invoice under its stored protective
        /// code. It carries both the original and the changed payment method and buyer number.
        /// </summary>
        private PromijeniPodatkeRacunaZahtjev BuildInvoiceDataChangeRequest(InvoiceDto invoice)
        {
            if (Context.CurrentPosDevice == null)
            {
                throw new Exception("Context must be set");
            }

            var iznosUkupnoStr = invoice.TotalAmount.GetValueOrDefault().ToString("F2", CultureInfo.InvariantCulture) ?? "";
            var OperVatNumber = CodeTableCacheService.CashiersMap.TryGetValue(invoice.CashierId, out var cashierDto) ? cashierDto?.VatNumber : null;
            var returnFee = invoice.Items.Sum(s => s.ReturnFee.GetValueOrDefault() * s.Quantity.GetValueOrDefault());

            string? changedPaymentMethodValue = null;
            var paymentMethodValue = string.Empty;
            // For a pending change, the original method is taken from the change rows with
            // Sequence 0, and the current payments become the changed method. Any other status
            // sends the current payments as the only method.
            if (invoice.VATConfirmationStatus == FiscalizationState.DataChangePending)
            {
                paymentMethodValue = GetOriginalPaymentMethodValue(
                    [.. invoice.PaymentsChanges.Where(f => f.Sequence == 0)]);
                changedPaymentMethodValue = GetPaymentMethodValue(invoice.Payments);
            }
            else
            {
                paymentMethodValue =
                    GetPaymentMethodValue(invoice.Payments);
            }

            var buyerCountry = GetBuyerCountry(invoice.CustomerCountry);
            var isBuyerVatRegistered = buyerCountry == Country.Croatia && invoice.CustomerVAT.IsCroatianTax();
            var changedVatReceiverNumber = invoice.CustomerVATLiability == VATLiability.Yes && isBuyerVatRegistered
                    ? invoice.CustomerVAT : null;

            var changeDataRequest = new PromijeniPodatkeRacunaZahtjev
            {
                Zaglavlje = new Zaglavlje
                {
                    DatumVrijeme = DateTime.Now.ToString("dd.MM.yyyyTHH:mm:ss"),
                },
                Id = "racunPromId",
                Racun = new Racun
                {
                    Oib = CompanyInfo?.VATNumber ?? throw new Exception("Davčna številka podjetja je obvezna!"),
                    USustPdv = CompanyInfo?.VATLiability ?? false,
                    DatVrijeme = invoice.IssueDateTime.GetValueOrDefault().ToString("dd.MM.yyyyTHH:mm:ss"),
                    OznSlijed = "N",
                    BrRac = new BrRac()
                    {
                        OznPosPr = Context.CurrentPosDevice.BusinessPremiseID,
                        OznNapUr = Context.CurrentPosDevice.ElectronicDeviceID,
                        BrOznRac = invoice.InvoiceNumber ?? 1,
                    },
                    Pdv = new Pdv
                    {
                        Porez = [.. invoice.Items
                            .GroupBy(f => new
                            {
                                f.VATRateId,
                                f.VATRate,
                            })
                            .Select(t => new Porez
                            {
                                Iznos = t.Sum(s => s.VATAmount)?.ToString("F2", CultureInfo.InvariantCulture) ?? "",
                                Osnovica = t.Sum(s => s.VATBase)?.ToString("F2", CultureInfo.InvariantCulture) ?? "",
                                Stopa = t.Key.VATRate.GetValueOrDefault().ToString("F2", CultureInfo.InvariantCulture) ?? "",
                            })]
                    },
                    Naknade = returnFee != decimal.Zero
                    ? new Naknade()
                    {
                        Naknada = [new Naknada()
                        {
                            NazivN = "Povratna naknada",
                            IznosN = returnFee.ToString("F2", CultureInfo.InvariantCulture) ?? "",
                        }]
                    } : null,
                    IznosUkupno = iznosUkupnoStr,
                    NacinPlac = paymentMethodValue,
                    OibOper = OperVatNumber ?? throw new Exception("Davčna številka blagajnika je obvezna!"),
                    NakDost = invoice.FURSLogs.Any(),
                    ZastKod = invoice.ZOI,
                    ParagonBrRac = !string.IsNullOrEmpty(invoice.SalesBookInvoiceNumber) ? invoice.SalesBookInvoiceNumber : null,
                    OibPrimateljaRacuna = changedVatReceiverNumber,
                    PromijenjeniNacinPlac = changedPaymentMethodValue,
                    PromijenjeniOibPrimateljaRacuna = changedVatReceiverNumber ?? string.Empty,
                }
            };
            return changeDataRequest;
        }

        /// <summary>
        /// Builds an enveloped XML-DSig signature over the element whose Id matches referenceId. It
        /// uses SHA-256 digests, exclusive canonicalization and RSA-SHA256, and embeds the
        /// certificate with issuer and serial in KeyInfo.
        /// </summary>
        private static XmlElement CreateSignature(XmlDocument xmlDoc, X509Certificate2 cert, string referenceId)
        {
            var signedXml = new SignedXml(xmlDoc)
            {
                SigningKey = cert.GetRSAPrivateKey()
            };
            var reference = new Reference("#" + referenceId)
            {
                DigestMethod = SignedXml.XmlDsigSHA256Url
            };
            // The enveloped transform excludes the signature itself from the digest, which is
            // required because the signature is later appended inside the signed element.
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);

            if (signedXml.SignedInfo != null)
            {
                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
                signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            }

            var keyInfo = new KeyInfo();
            var keyInfoData = new KeyInfoX509Data(cert);
            keyInfoData.AddIssuerSerial(cert.Issuer, cert.SerialNumber);
            keyInfo.AddClause(keyInfoData);
            signedXml.KeyInfo = keyInfo;

            // Throws if the certificate has no accessible RSA private key, because SigningKey is
            // then null.
            signedXml.ComputeSignature();
            return signedXml.GetXml();
        }

        /// <summary>
        /// Serializes the request without an XML declaration, BOM or indentation. It signs the
        /// loaded document and returns the whole document with the signature as the request
        /// element's last child.
        /// </summary>
        private static string SignInvoiceXml(PUHRRequest zahtjev, X509Certificate2 cert)
        {
            // Only the two known request types can be serialized. Any other subclass throws before
            // anything is written.
            var serializer = zahtjev switch
            {
                RacunZahtjev => new XmlSerializer(typeof(RacunZahtjev)),
                PromijeniPodatkeRacunaZahtjev => new XmlSerializer(typeof(PromijeniPodatkeRacunaZahtjev)),
                _ => throw new InvalidOperationException("Unknown request type: " + zahtjev.GetType().Name)
            };
            var ns = new XmlSerializerNamespaces();
            ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            // The tns prefix matters: the signature is later located by the qualified tag name
            // "tns:" plus the class name.
            ns.Add("tns", "http://www.apis-it.hr/fin/2012/types/f73");
            var settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                Indent = false,
                OmitXmlDeclaration = true
            };
            var xmlDoc = new XmlDocument();
            using (var ms = new MemoryStream())
            using (var writer = XmlWriter.Create(ms, settings))
            {
                serializer.Serialize(writer, zahtjev, ns);

                // The stream is rewound before reading back, since serializing leaves the position
                // at the end.
                ms.Position = 0;
                xmlDoc.Load(ms);
            }

            var signature = CreateSignature(xmlDoc, cert, zahtjev.Id);
            // If the root element's name does not equal "tns:" plus the request class name,
            // nothing is found and the XML is returned without a signature.
            var requestNode = xmlDoc.GetElementsByTagName("tns:" + zahtjev.GetType().Name)[0];
            requestNode?.AppendChild(xmlDoc.ImportNode(signature, true));

            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Inserts the signed XML verbatim into the body, so it must not carry its own XML
        /// declaration. SignInvoiceXml omits one for this reason.
        /// </summary>
        private static string WrapInSoapEnvelope(string signedXml) =>
$@"<?xml version=""1.0"" encoding=""UTF-8""?>
<soapenv:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"">
  <soapenv:Body>
    {signedXml}
  </soapenv:Body>
</soapenv:Envelope>";

        /// <summary>
        /// Posts to CurrentBaseUrl with a fresh client per call. A non-success status is not
        /// thrown: its body, often a fault with an error element, is returned with false. Network
        /// failures still throw.
        /// </summary>
        private async Task<(bool isOk, string message)> SendSoapRequestAsync(string soapXml)
        {
            using var handler = new HttpClientHandler
            {
                ClientCertificateOptions = ClientCertificateOption.Manual
            };

            using var httpClient = new HttpClient(handler);

            using var content = new StringContent(soapXml, Encoding.UTF8, "text/xml");

            // An empty SOAPAction header is sent explicitly rather than left out.
            content.Headers.Add("SOAPAction", "");

            var response = await httpClient.PostAsync(CurrentBaseUrl, content);
            var responseContent = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                return (false, responseContent);
            }

            return (true, responseContent);
        }

        /// <summary>
        /// Returns the single-letter code only when the valid payments use exactly one method.
        /// Example: cash plus card, or no valid payments at all, gives "O".
        /// </summary>
        private string? GetPaymentMethodValue(List<InvoicePaymentDto> Payments)
        {
            // Extract valid payment methods from CodeTableCacheService
            var validPaymentMethodIds = new HashSet<string?>(CodeTableCacheService.PaymentMethods.Select(s => s.Id));

            // Retrieve distinct payment methods for the current payments
            var distinctMethods = Payments
                .Where(p => validPaymentMethodIds.Contains(p.PaymentMethod)) // Ensure only valid payment methods are included
                .Select(p => CodeTableCacheService.PaymentMethods.FirstOrDefault(f => f.Id.Equals(p.PaymentMethod)))
                .Distinct()
                .ToList();

            // Check if there's only one payment method; return or calculate accordingly
            if (distinctMethods.Count == 1)
            {
                var foundMethod = distinctMethods.First();
                return GetCharForPaymentMethod(foundMethod);
            }

            // Fallback default
            return "O";
        }

        /// <summary>
        /// Same rule as GetPaymentMethodValue, applied to the payment change rows that describe the
        /// original payments.
        /// </summary>
        private string? GetOriginalPaymentMethodValue(List<InvoiceChangesDto> Payments)
        {
            // Extract valid payment methods from CodeTableCacheService
            var validPaymentMethodIds = new HashSet<string?>(CodeTableCacheService.PaymentMethods.Select(s => s.Id));

            // Retrieve distinct payment methods for the current payments
            var distinctMethods = Payments
                .Where(p => validPaymentMethodIds.Contains(p.PaymentMethod)) // Ensure only valid payment methods are included
                .Select(p => CodeTableCacheService.PaymentMethods.FirstOrDefault(f => f.Id.Equals(p.PaymentMethod)))
                .Distinct()
                .ToList();

            // Check if there's only one payment method; return or calculate accordingly
            if (distinctMethods.Count == 1)
            {
                var foundMethod = distinctMethods.First();
                return GetCharForPaymentMethod(foundMethod);
            }

            // Fallback default
            return "O";
        }

        /// <summary>
        /// IsCash is checked before the card type, so a method flagged as cash yields "G" even if
        /// its type is Card. Null and every other type give "O".
        /// </summary>
        public static string GetCharForPaymentMethod(PaymentMethodDto? paymentMethod)
        {
            if (paymentMethod == null)
            {
                return "O";
            }
            if (paymentMethod.IsCash)
            {
                return "G";
            }
            if (paymentMethod.Type == PaymentMethodType.Card)
            {
                return "K";
            }
            return "O";
        }

        /// <summary>
        /// Signs the concatenated fields with RSA, SHA-256 and PKCS#1 v1.5, then returns the MD5 of
        /// the signature as 32 lowercase hex characters. Without an RSA private key it returns an
        /// empty string.
        /// </summary>
        public static string CalculateZastKod(X509Certificate2 certificate, string oib, string datVrijeme, string brOznRac, string oznPosPr, string oznNapUr, string iznosUkupno)
        {
            // Step 1: Concatenate the raw data
            string rawData = $"{oib}{datVrijeme}{brOznRac}{oznPosPr}{oznNapUr}{iznosUkupno}";

            // Step 2: Sign the concatenated data using RSA with SHA256
            using var rsa = certificate.GetRSAPrivateKey();
            if (rsa != null)
            {
                byte[] dataBytes = Encoding.UTF8.GetBytes(rawData);
                byte[] signedData = rsa.SignData(dataBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                // Step 3: Apply MD5 to the signed data
                string fiscalSignature = GetMd5Hash(MD5.Create(), signedData);

                return fiscalSignature;
            }

            return string.Empty;
        }

        /// <summary>
        /// Each byte becomes two lowercase hex digits, e.g. 0x0A gives "0a", so a 16-byte MD5 hash
        /// yields 32 characters.
        /// </summary>
        private static string GetMd5Hash(MD5 md5Hash, byte[] input)
        {
            byte[] data = md5Hash.ComputeHash(input);
            StringBuilder sBuilder = new();

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// Records one log entry per attempt, successful or not, with the request, the codes sent
        /// and received, any parsed error and the duration.
        /// </summary>
        private async Task AddFursLog(InvoiceDto invoice, PUHRRequest invoiceRequest, string request, (bool isOk, string message) response, decimal? duration, bool isTest)
        {
            var fursLog = new FURSLogDto()
            {
                When = DateTime.Now
            };

            if (isTest)
            {
                fursLog.Test = true;
            }
            else
            {
                fursLog.Test = false;
            }

            // The company tax number is logged, not the device number used in the protective code.
            fursLog.VATNumber = CompanyInfo?.VATNumber ?? string.Empty;
            fursLog.InvoiceId = invoice.Id;
            fursLog.BuisnessPremiseId = invoiceRequest.Racun.BrRac.OznPosPr;
            fursLog.ElectronicDeviceId = invoiceRequest.Racun.BrRac.OznNapUr;
            fursLog.CompanyId = Context.CurrentPosDevice?.CompanyID ?? string.Empty;
            fursLog.MessageId = invoice.InternalInvoiceNumber;
            fursLog.InvoiceYear = invoice.Year;
            // Combines the internal number and the year with a dot, e.g. 57 and year value Y give
            // "57.Y".
            fursLog.InternalInvoiceNumber = $"{invoice.InternalInvoiceNumber}.{invoice.Year}";

            fursLog.InvoiceNumber = invoiceRequest.Racun.BrRac.BrOznRac.ToString();
            fursLog.InvoiceDate = invoice.IssueDateTime;
            fursLog.InvoiceZOI = invoiceRequest.Racun.ZastKod ?? string.Empty;

            // Parsed regardless of outcome. A failed or change-of-data reply has no Jir element
            // and logs an empty EOR.
            fursLog.InvoiceEOR = ParseSuccessResponse(response.message) ?? string.Empty;

            fursLog.InvoiceAmount = invoice.TotalAmount;
            // Replaces the internal invoice number assigned to MessageId above, so the stored
            // value is the request header's message id.
            fursLog.MessageId = invoiceRequest.Zaglavlje.IdPoruke;
            fursLog.DurationMsec = duration;

            if (!response.isOk)
            {
                var (ErrorCode, ErrorMessage) = ParseErrorResponse(response.message);
                fursLog.ErrorCode = ErrorCode ?? string.Empty;
                fursLog.ErrorMessage = ErrorMessage ?? string.Empty;
            }
            // Despite the field name, this stores the full SOAP envelope as XML.
            fursLog.RequestJson = request;
            fursLog.OperatorVATNumber = invoiceRequest.Racun.OibOper ?? string.Empty;

            await FURSLogService.AddFURSLog(new AddFURSLogCommand()
            {
                FURSLog = fursLog,
            });
        }

        /// <summary>
        /// Reads the first Greska element anywhere in the reply and returns its trimmed code and
        /// message. Malformed XML or a reply without Greska gives two nulls.
        /// </summary>
        internal static (string? errorCode, string? errorMessage) ParseErrorResponse(string xml)
        {
            try
            {
                var doc = XDocument.Parse(xml);
                XNamespace ns = "http://www.apis-it.hr/fin/2012/types/f73";

                var error = doc.Descendants(ns + "Greska").FirstOrDefault();
                if (error != null)
                {
                    var errorCode = error.Element(ns + "SifraGreske")?.Value?.Trim();
                    var description = error.Element(ns + "PorukaGreske")?.Value?.Trim();
                    return (errorCode, description);
                }
            }
            catch (XmlException)
            {
                // ignore parsing issues
            }

            return (null, null);
        }

        /// <summary>
        /// Returns the trimmed Jir under RacunOdgovor, or null when it is absent or the text is not
        /// XML.
        /// </summary>
        private static string? ParseSuccessResponse(string xml)
        {
            try
            {
                var doc = XDocument.Parse(xml);
                XNamespace ns = "http://www.apis-it.hr/fin/2012/types/f73";

                var jir = doc.Descendants(ns + "RacunOdgovor")
                    .Elements(ns + "Jir")
                    .FirstOrDefault();

                if (jir != null)
                {
                    return jir.Value.Trim();
                }
            }
            catch (XmlException)
            {
                // ignore parsing issues
            }

            return null;
        }

        /// <summary>
        /// A reply counts as successful only if it has no Greska element and its change-of-data
        /// message code equals "p005", compared case-insensitively. A missing code or unparsable
        /// XML gives false.
        /// </summary>
        internal static bool IsSuccessfulInvoiceDataChangeResponse(string xml)
        {
            try
            {
                var doc = XDocument.Parse(xml);
                XNamespace ns = "http://www.apis-it.hr/fin/2012/types/f73";

                var error = doc.Descendants(ns + "Greska").FirstOrDefault();
                if (error != null)
                {
                    return false;
                }

                var messageCode = doc.Descendants(ns + "PromijeniPodatkeRacunaOdgovor")
                    .Elements(ns + "PorukaOdgovora")
                    .Elements(ns + "SifraPoruke")
                    .Select(element => element.Value.Trim())
                    .FirstOrDefault();

                return string.Equals(messageCode, "p005", StringComparison.OrdinalIgnoreCase);
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null without a context or POS device, or when the stored parameter is empty.
        /// Otherwise the JSON is deserialized, and malformed JSON throws.
        /// </summary>
        public CompanyInfoDto? GetCompanyInfo()
        {
            if (Context.HasContext && Context.CurrentPosDevice != null)
            {
                // Blocks on the async parameter query, because it is called from the synchronous
                // CompanyInfo getter.
                var param = ParamService.GetParameterAsync(new GetParameterQuery
                {
                    Name = nameof(CompanyInfoDto),
                }).Result;
                var paramStr = param?.Value ?? null;
                if (string.IsNullOrEmpty(paramStr))
                    return null;

                return JsonSerializer.Deserialize<CompanyInfoDto>(paramStr);
            }
            return null;
        }

        /// <summary>
        /// A device flagged to use the server certificate gets it from the provider. Otherwise the
        /// current user's personal store is searched for a serial number equal to the device alias.
        /// Any failure surfaces as a UserFriendlyException with a localized message.
        /// </summary>
        private X509Certificate2? GetCert()
        {
            try
            {
                X509Store store = new X509Store(StoreName.My);
                var device = this.Context.CurrentPosDevice;
                if (device == null)
                {
                    // No device means no certificate, and FiscalizeInvoice then throws.
                    return null;
                }

                if (device.UsesServerCertificate && CertProvider != null)
                {
                    return CertProvider.Get(true).Result;
                }

                store.Open(OpenFlags.ReadOnly);
                var certCollection = store.Certificates;
                foreach (var c in certCollection)
                {
                    try
                    {
                        // The comparison is an exact, case-sensitive string match against the
                        // certificate's serial number.
                        if (c.SerialNumber == device.CertificateAliasID)
                        {
                            return c;
                        }
                    }
                    catch
                    {
                        // ignore
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new UserFriendlyException(ex.Message, Loc.GetCertificateErrorReading());
            }
        }

        /// <summary>
        /// Accepts the country only if the cached country table holds that exact code, compared
        /// case-sensitively, and then maps it through CountryHelper. A null or unknown code gives
        /// null, so the buyer is not treated as Croatian.
        /// </summary>
        private Country? GetBuyerCountry(string customerCountry)
        {
            var codeString = CodeTableCacheService.Countries
                    .FirstOrDefault(f => f.Code.Equals(customerCountry))?.Code;
            if (!string.IsNullOrEmpty(codeString))
            {
                return CountryHelper.GetByStringCode(codeString);
            }
            return null;
        }
    }
}
