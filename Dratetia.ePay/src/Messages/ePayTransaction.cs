using System;
using System.Globalization;
using Dratetia.ePay.Messages;

namespace Dratetia.ePay.Messages
{
#region ePayTransactionConfirmResponse

  public sealed class ePayTransactionConfirmResponse
  {
    private const String _name = "ePayInterface";

    public ePayTransactionConfirmResponse(IePayResponse rsp)
    {
      if (rsp == null)
      {
        throw new ArgumentNullException("rsp");
      }

      this.ActualResponse = rsp;

      // An error reply is kept as is. Any other type except ePayTrConfirmRsp becomes error code -2
      // and is logged, so HasErrorOccured is then true.
      if (rsp is ePayErrorMsg)
      {
        this.ErrorMessage = rsp as ePayErrorMsg;
      }
      else if (rsp is ePayTrConfirmRsp)
      {
        ePayTrConfirmRsp confirmRsp = rsp as ePayTrConfirmRsp;
        this.WasConfirmed = confirmRsp.Confirmed;
      }
      else
      {
        this.ErrorMessage = new ePayErrorMsg(-2, null);
        Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
      }
    }

    public bool WasConfirmed { get; private set; }

    public bool HasErrorOccured
    {
      get
      {
        return this.ErrorMessage != null;
      }
    }

    public ePayErrorMsg ErrorMessage { get; private set; }

    public IePayResponse ActualResponse { get; private set; }

    /// <summary>
    /// Builds a failed result without a terminal reply: code -3 when force is set, otherwise -1.
    /// </summary>
    internal static ePayTransactionConfirmResponse CommunicationFailure(bool force)
    {
      return new ePayTransactionConfirmResponse(new ePayErrorMsg(force ? -3 : -1, null));
    }
  }

  #endregion //ePayTransactionConfirmResponse

#region ePayTransactionRejectResponse

  public sealed class ePayTransactionRejectResponse
  {
    private const String _name = "ePayInterface";

    public ePayTransactionRejectResponse(IePayResponse rsp)
    {
      if (rsp == null)
      {
        throw new ArgumentNullException("rsp");
      }

      this.ActualResponse = rsp;

      // The same mapping as the confirm response: an error reply is kept as is, and an
      // unrecognised type becomes code -2.
      if (rsp is ePayErrorMsg)
      {
        this.ErrorMessage = rsp as ePayErrorMsg;
      }
      else if (rsp is ePayTrConfirmRsp)
      {
        ePayTrConfirmRsp confirmRsp = rsp as ePayTrConfirmRsp;
        this.WasRejected = confirmRsp.Confirmed;
      }
      else
      {
        this.ErrorMessage = new ePayErrorMsg(-2, null);
        Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
      }
    }

    public bool WasRejected { get; private set; }

    public bool HasErrorOccured
    {
      get
      {
        return this.ErrorMessage != null;
      }
    }

    public ePayErrorMsg ErrorMessage { get; private set; }

    public IePayResponse ActualResponse { get; private set; }

    /// <summary>
    /// Code -3 when force is set, otherwise -1.
    /// </summary>
    internal static ePayTransactionRejectResponse CommunicationFailure(bool force)
    {
      return new ePayTransactionRejectResponse(new ePayErrorMsg(force ? -3 : -1, null));
    }
  }

  #endregion //ePayTransactionRejectResponse

#region ePayTransactionResponse

  /// <summary>
  /// ErrorMessage is set only for an error reply. A null rsp is accepted here and leaves both the
  /// error and the details null.
  /// </summary>
  public class ePayResponseBaseEx
  {
    public ePayResponseBaseEx(IePayResponse rsp)
    {
      this.ActualResponse = rsp;

      if (rsp is ePayErrorMsg)
      {
        this.ErrorMessage = rsp as ePayErrorMsg;
      }
    }

    public bool HasErrorOccured
    {
      get
      {
        return this.ErrorMessage != null;
      }
    }

    public ePayErrorMsg ErrorMessage { get; internal set; }

    public IePayResponse ActualResponse { get; internal set; }
  }

  public sealed class ePayTransactionResponse : ePayResponseBaseEx
  {
    private const String _name = "ePayInterface";

    public ePayTransactionResponse(IePayResponse rsp)
      : base(rsp)
    {
      if (rsp is ePayTrRsp)
      {
        this.TransactionDetails = rsp as ePayTrRsp;
      }
    }

    public ePayTrRsp TransactionDetails { get; private set; }

    public override string ToString()
    {
      // Assumes the reply is either an error or a TRRSP. For any other reply, TransactionDetails
      // is null at this point.
      if (this.HasErrorOccured)
      {
        return this.ErrorMessage.ToString();
      }

      return this.TransactionDetails.ToString();
    }
  }

  #endregion //ePayTransactionResponse

  #region ePayTrConfirmRsp (TRCONFIRM)

  public sealed class ePayTrConfirmRsp : ePayResponseBase
  {
    public ePayTrConfirmRsp()
      : base(true, false)
    {
    }

    public bool Confirmed { get; set; }

    protected override void DecodeInternal(String[] msgParts)
    {
      // Only "1" in field 2 counts as confirmed. Any other value, including empty, gives false.
      this.Confirmed = msgParts[2] == "1";
    }
  }

  #endregion //ePayTrConfirmRsp (TRCONFIRM)

  #region ePayTrRsp (TRRSP)

  public sealed class ePayTrRsp  : ePayResponseBase
  {
    public string TerminalId { get; set; }

    public TransactionType Type { get; set; }

    public int  RequestedAmount { get; set; }

    public int  AuthorizedAmount { get; set; }

    public string CurrencyLabel { get; set; }

    public string PAN { get; set; }

    public string CardExpirationDate { get; set; }

    public int  InvoiceNumber { get; set; }

    public int  BatchNumber { get; set; }

    public string ApprovalCode { get; set; }

    public string AuthorizationSequence { get; set; }

    public TransactionStatus Status { get; set; }

    public DateTime TransactionDate { get; set; }

    public string CardName { get; set; }

    public string HostLogicalId { get; set; }

    public string  MID { get; set; }

    public CardholderVerificationMethod VerificationMethod { get; set; }

    public ePayTrRspEMV EmvData { get; set; }

    public bool ContactlessDevice { get; set; }

    /// <summary>
    /// Elements of the merchant's address for inclusion on all printed receipts.
    /// </summary>
    public class ePayTrRspMerchant
    {
      public string Title { get; set; }

      public string Name { get; set; }

      public string Address1 { get; set; }

      public string Address2 { get; set; }

      public string City { get; set; }

      public string PostCode { get; set; }

      public string Country { get; set; }

      public string Phone { get; set; }
    }

    public ePayTrRspMerchant Merchant { get; set; }

    /// <summary>
    /// If the payment is not authorized, host will return the reason. If the transfer is approved, this parameter will not be returned, but ApprovalCode parameter is returned containing an authorization number. Valid only for Sale and Refund, Preauthorisation and Completion transactions.
    /// </summary>
    public string AuthorizationMessage { get; set; }

    public string AcquirerResponseCode { get; set; }

    /// <summary>
    /// Identification of the merchant that performed the transaction (only for Sale, Refund, Preauthorisation and Completion). This is intended for the Acquirer for card reconciliation & dispute solution.
    /// </summary>
    public string CardIssuerMerchantId { get; set; }

    /// <summary>
    /// Identifies if the display of the Authorization Result Code is required on receipts.
    /// </summary>
    public bool PrintAuthorizationResultCode { get; set; }

    /// <summary>
    /// A unique string for each transaction status, approve/decline reason etc. Only returnd if the field "TransactionResultCode" was set in the TRREQ.
    /// </summary>
    public string AuthorizationResultCode { get; set; }

    /// <summary>
    /// A string corresponding to the transaction status that can be printed on receipt or display to the merchant/shopper. Only returnd if the field "TransactionResultCodeString" was set in the TRREQ.
    /// </summary>
    public string AuthorizationResultCodeString { get; set; }

    public int InstalmentCount { get; set; }

    public class ePayTrRspDCC
    {
      public int Amount { get; set; }

      public string CurrencyCode { get; set; }

      /// <summary>
      /// Currency label that was displayed to the shopper for approval of the transaction.
      /// </summary>
      public string CurrencyLabel { get; set; }

      /// <summary>
      /// Exchange rate between base and dcc currency for Domestic Currency Conversion (DCC) transactions
      /// </summary>
      public decimal ExchangeRate { get; set; }

      /// <summary>
      /// Exchange margin for Domestic Currency Conversion (DCC) transactions  in percent points (e.g. for 3% margin value will be 3)
      /// </summary>
      public decimal ExchangeMargin { get; set; }

      /// <summary>
      /// Unique identification for referencing. This field will be returned only in PaySys AZ DCC service.
      /// </summary>
      public string ReferenceNumber { get; set; }

      /// <summary>
      /// DCC provider
      /// </summary>
      [Obsolete("DCC Acquiring Bank is in field DCC Acquirer, DCC Provider is in field DCC ProviderInstitution.")]
      public string Provider { get; set; }

      /// <summary>
      /// DCC Acquirer
      /// </summary>
      public string Acquirer { get; set; }

      /// <summary>
      /// DCC Provider
      /// </summary>
      public string ProviderInstitution { get; set; }

      /// <summary>
      /// Exchange margin for Domestic Currency Conversion (DCC) transactions in percent points (e.g. for 3,75% margin value will be 3,75)
      /// </summary>
      public decimal ExchangeMarginPercent { get; set; }
    }

    /// <summary>
    /// Response object for DCC specific fields.
    /// </summary>
    public ePayTrRspDCC DCC { get; set; }

    /// <summary>
    /// Language chosen by cardholder
    /// </summary>
    public string SelectedLanguage { get; set; }

    public int? NfcAvailableOfflineSpendingAmount { get; set; }

    public class ePayTrRspRbica
    {
      public int? Balance { get; set; }

      public string ApprovalCode { get; set; }
    }

    /// <summary>
    /// Object containing Rbica response data
    /// </summary>
    public ePayTrRspRbica Rbica { get; set; }

    /// <summary>
    /// PIN BLOCK. Valid only if ISO TPDU is included in the request
    /// </summary>
    public string PinBlock { get; set; }

    /// <summary>
    /// Name of the acquiring bank (showed if Acquirer name printed on receipt option is set for that bak in ebbpos configuration).
    /// </summary>
    public string AcquirerName { get; set; }

    /// <summary>
    /// Used for distinction between card transactions and direct payment (BBPOS BarCode Direct Debit functionality). By default value is 1, for direct payment it is 2.
    /// </summary>
    public TransactionPaymentMethod PaymentMethod { get; set; }

    /// <summary>
    /// Grace period in days for Installment transactions
    /// </summary>
    public int? GracePeriod { get; set; }

    /// <summary>
    /// Unique transaction reference number
    /// </summary>
    public string ReferenceNumber { get; set; }

    /// <summary>
    /// Disco additional information
    /// </summary>
    public string AdditionalCardInfo { get; set; }

    /// <summary>
    /// Cashback amount
    /// </summary>
    public int? CashbackAmount { get; set; }

    /// <summary>
    /// Host sets field with balance on acquirer account
    /// </summary>
    public int? AccountBalance { get; set; }

    /// <summary>
    /// Host sets field if ReversalStatus was originally requested
    /// </summary>
    public TransactionReversalStatus? ReversalStatus { get; set; }

    /// <summary>
    /// Set in TRRSP if TipAmount was sent in TRREQ
    /// </summary>
    public int? TipAmount { get; set; }

    /// <summary>
    /// Set in TRRSP if DiscountAmount was sent in TRREQ
    /// </summary>
    public int? DiscountAmount { get; set; }

    /// <summary>
    /// Name of the acquiring bank to be displayed on POS.
    /// </summary>
    public string AcquirerDisplayName { get; set; }

    /// <summary>
    /// Acquirer Ticket (Receipt) Text.
    /// </summary>
    public string AcquirerTicketText { get; set; }

    /// <summary>
    /// Method to safely retrieve value for "AcquirerDisplayName" property. If field is not set, it returns value of "AcquirerName" property.
    /// </summary>
    /// <returns>Name of the acquiring bank to be displayed on POS</returns>
    public string GetAcquirerDisplayName()
    {
      // An empty AcquirerDisplayName also falls back, not only a null one.
      if (string.IsNullOrEmpty(this.AcquirerDisplayName))
      {
        return this.AcquirerName;
      }
      else
      {
        return this.AcquirerDisplayName;
      }
    }

    /// <summary>
    /// Merchant is created up front so decoding can fill Name and Address1 without a null check.
    /// </summary>
    public ePayTrRsp()
    : base(false, false)
    {
      this.Merchant = new ePayTrRspMerchant();
    }

    protected override void DecodeInternal(String[] msgParts)
    {
      this.TerminalId = msgParts[1];
      // Type must be set before the amount fallback and the Rbica branch, because both read it.
      // Int32.Parse throws on an empty or non-numeric field. Numbers outside the enum still cast
      // without error.
      this.Type = (TransactionType) Int32.Parse(msgParts[13]);
      this.RequestedAmount = Int32.Parse(msgParts[2]);
      Int32 authorizedAmount;
      // Field 88 takes precedence over field 3 when the reply has at least 89 parts and that field
      // parses as an integer. Otherwise field 3 is used.
      if(msgParts.Length > 88 &&  Int32.TryParse(msgParts[88], out authorizedAmount))
      {
        this.AuthorizedAmount = authorizedAmount;
      }
      else
      {
        // will be there only for transaction amount zero
        this.AuthorizedAmount = Int32.Parse(msgParts[3]);
        // Outside preauthorization and completion, a zero from field 3 is replaced by the
        // requested amount. For example, requested 1500 with field 3 "0" gives 1500.
        // Preauthorization and completion keep the zero.
        if (Type != TransactionType.Completion
            && Type != TransactionType.Preauthorization
            && this.AuthorizedAmount == 0)
        {
          this.AuthorizedAmount = this.RequestedAmount;
        }
      }
      this.CurrencyLabel = msgParts[5];
      this.PAN = msgParts[6];
      this.InvoiceNumber = Int32.Parse(msgParts[7]);
      this.CardExpirationDate = msgParts[8];
      this.ApprovalCode = msgParts[9];
      this.AcquirerResponseCode = msgParts[10];
      this.AuthorizationMessage = msgParts[11];
      this.Status = (TransactionStatus) Int32.Parse(msgParts[12]);

      // Date and time come from fields 15 and 16 joined by a space, with a two-digit year and the
      // invariant culture. Any other shape throws FormatException.
      this.TransactionDate = DateTime.ParseExact(
        msgParts[15] + " " + msgParts[16], "yy/MM/dd HH:mm:ss",
        System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);

      this.PinBlock = msgParts[17];
      this.CardName = msgParts[18];
      this.HostLogicalId = msgParts[19];
      Int32 batchNo;
      // A batch number that is not numeric or is empty is ignored, and BatchNumber stays 0.
      if (Int32.TryParse(msgParts[22], out batchNo))
      {
        this.BatchNumber = batchNo;
      }
      this.AuthorizationSequence = msgParts[24];
      this.MID = msgParts[25];
      this.Merchant.Name = msgParts[26];
      this.Merchant.Address1 = msgParts[27];
      // EMV fields 31 to 41 are read only when field 29 is "1". Otherwise EmvData stays null.
      if(msgParts[29] == "1")
      {
        EmvData = new ePayTrRspEMV();
        EmvData.AID = msgParts[31];
        EmvData.Cryptogram = msgParts[32];
        EmvData.TVR = msgParts[33];
        EmvData.CVR = msgParts[34];
        EmvData.CryptoInfoData = msgParts[36];
        EmvData.IssuerApplicationData = msgParts[37];
        EmvData.UnpredictedNumber = msgParts[38];
        EmvData.AppTransactionNumber = msgParts[39];
        EmvData.TransactionType = msgParts[40];
        EmvData.ApplicationName = msgParts[41];
        // TSI is read only when the reply has at least 45 parts.
        if (msgParts.Length > 44)
        {
          EmvData.TSI = msgParts[44];
        }
      }

      // Field 35 is always parsed, whether or not EMV data is present. A value of 3 is folded to 2
      // so that it maps to PinVerified.
      Int32 method = Int32.Parse(msgParts[35]);
      if (method == 3)
      {
        // BBPOS sends "3" when it is PIN as "Confirmation as Verification Method"
        method = 2;
      }

      this.VerificationMethod = (CardholderVerificationMethod) method;
      this.ContactlessDevice = false;

      // From here on, each field is guarded by the part count, so shorter replies still decode. A
      // field past the end leaves its property at its default or null.
      if (msgParts.Length > 43)
      {
        this.AdditionalCardInfo = msgParts[43];
      }

      if (msgParts.Length > 45)
      {
        this.ContactlessDevice = msgParts[45] == "1" ? true : false;
      }

      if (msgParts.Length > 46)
      {
        this.Merchant.Title = msgParts[46];
      }

      if (msgParts.Length > 47)
      {
        this.Merchant.Address2 = msgParts[47];
      }

      if (msgParts.Length > 48)
      {
        this.Merchant.City = msgParts[48];
      }

      if (msgParts.Length > 49)
      {
        this.Merchant.PostCode = msgParts[49];
      }

      if (msgParts.Length > 50)
      {
        this.Merchant.Country = msgParts[50];
      }

      if (msgParts.Length > 51)
      {
        this.Merchant.Phone = msgParts[51];
      }

      if (msgParts.Length > 52)
      {
        this.CardIssuerMerchantId = msgParts[52];
      }

      if (msgParts.Length > 53)
      {
        this.PrintAuthorizationResultCode = msgParts[53] == "1" ? true : false;
      }

      if (msgParts.Length > 54)
      {
        this.AuthorizationResultCode = msgParts[54];
      }

      if (msgParts.Length > 55)
      {
        this.AuthorizationResultCodeString = msgParts[55];
      }

      if (msgParts.Length > 56)
      {
        // InstalmentCount uses Int32.Parse, so an empty field 56 throws instead of defaulting to
        // zero.
        this.InstalmentCount = Int32.Parse(msgParts[56]);
      }

      Int32 i;
      decimal d;

      // The DCC object exists only when field 57 is "1". Every later DCC assignment checks for
      // null, so DCC stays null for non-DCC replies.
      if (msgParts.Length > 57 && msgParts[57] == "1")
      {
        this.DCC = new ePayTrRspDCC();

        if (msgParts.Length > 58)
        {
          //note that in documentation (Appendix A) this is listed as DCCReferenceAmount
          this.DCC.Amount = Int32.Parse(msgParts[58]);
        }

        if (msgParts.Length > 59)
        {
          this.DCC.CurrencyCode = msgParts[59];
        }

        if (msgParts.Length > 60)
        {
          this.DCC.CurrencyLabel = msgParts[60];
        }

        // Decimals are parsed with the invariant culture, so "1.2345" reads as 1.2345 whatever the
        // local culture is. A value that fails to parse leaves the rate at zero.
        if (msgParts.Length > 61 && decimal.TryParse(msgParts[61], NumberStyles.Number, CultureInfo.InvariantCulture, out d))
        {
          this.DCC.ExchangeRate = d;
        }

        if (msgParts.Length > 62 && decimal.TryParse(msgParts[62], NumberStyles.Number, CultureInfo.InvariantCulture, out d))
        {
          this.DCC.ExchangeMargin = d;
        }
        else if (msgParts.Length > 62 && Int32.TryParse(msgParts[62], out i))
        {
          this.DCC.ExchangeMargin = i;
        }

        if (msgParts.Length > 63)
        {
          this.DCC.ReferenceNumber = msgParts[63];
        }
      }

      if (msgParts.Length > 64)
      {
        this.SelectedLanguage = msgParts[64];
      }

      // An empty or non-numeric field 65 leaves the offline amount null rather than zero.
      if (msgParts.Length > 65
        && !string.IsNullOrEmpty(msgParts[65]))
      {
        if (Int32.TryParse(msgParts[65], out i))
          this.NfcAvailableOfflineSpendingAmount = i;
      }

      if (msgParts.Length > 66)
      {
        // The meaning of field 66 depends on the type: it is an approval code for Rbica and a
        // balance for RbicaInquiry. All other types ignore it. An inquiry balance that is not
        // numeric leaves Balance null.
        bool rbicaBalance = (Type == TransactionType.Rbica || Type == TransactionType.RbicaInquiry);
        if (rbicaBalance)
        {
          this.Rbica = new ePayTrRspRbica();
          if (Type == TransactionType.Rbica)
            this.Rbica.ApprovalCode = msgParts[66];
          int balance;
          if (Type == TransactionType.RbicaInquiry)
            if (Int32.TryParse(msgParts[66], out balance))
              this.Rbica.Balance = balance;
        }
      }

      if (msgParts.Length > 67)
      {
        this.AcquirerName = msgParts[67];
      }

      PaymentMethod = TransactionPaymentMethod.Unknown;

      // Replies without field 68 are treated as card payments, so Unknown only survives if the
      // terminal sends 0.
      if (msgParts.Length > 68)
      {
        PaymentMethod = (TransactionPaymentMethod)Int32.Parse(msgParts[68]);
      }
      else
      {
        // fallback on previous defaults
        PaymentMethod = TransactionPaymentMethod.CardOrSimilarDevice;
      }

      if (msgParts.Length > 69
        && DCC != null)
      {
        DCC.Acquirer = msgParts[69];
        // The obsolete Provider property mirrors Acquirer for callers that still read it.
        DCC.Provider = DCC.Acquirer;
      }

      // An empty field 70 leaves GracePeriod null, but a non-numeric value throws.
      if (msgParts.Length > 70)
      {
        if(!string.IsNullOrEmpty(msgParts[70]))
        this.GracePeriod = Int32.Parse(msgParts[70]);
      }

      if (msgParts.Length > 71)
      {
        if (!string.IsNullOrEmpty(msgParts[71]))
        this.ReferenceNumber = msgParts[71];
      }

      if (msgParts.Length > 76)
      {
        if (Int32.TryParse(msgParts[76], out i))
          this.CashbackAmount = i;
      }

      // When the reply has no field 77, a DCC provider institution of "ECB" is assumed.
      if (msgParts.Length > 77 && DCC != null)
      {
        DCC.ProviderInstitution = msgParts[77];
      }
      else if (msgParts.Length <= 77 && DCC != null)
      {
        DCC.ProviderInstitution = "ECB";
      }

      if (msgParts.Length > 78 && DCC != null && decimal.TryParse(msgParts[78], NumberStyles.Number, CultureInfo.InvariantCulture, out d))
      {
        DCC.ExchangeMarginPercent = d;
      }
      else if (msgParts.Length <= 78
        && DCC != null && AuthorizedAmount != 0)
      {
        DCC.ExchangeMarginPercent = (DCC.ExchangeMargin / AuthorizedAmount) * 100M;
      }

      if (msgParts.Length > 82)
      {
        if (Int32.TryParse(msgParts[82], out i))
          this.AccountBalance = i;
      }

      if (msgParts.Length > 84)
      {
        var j = 0;
        if (Int32.TryParse(msgParts[84], out j))
          this.ReversalStatus = (TransactionReversalStatus)j;
      }

      if (msgParts.Length > 86 && !string.IsNullOrEmpty(msgParts[86]))
      {
        var j = 0;
        if (Int32.TryParse(msgParts[86], out j))
          this.TipAmount = j;
      }

      if (msgParts.Length > 87 && !string.IsNullOrEmpty(msgParts[87]))
      {
        var j = 0;
        if (Int32.TryParse(msgParts[87], out j))
          this.DiscountAmount = j;
      }

      if (msgParts.Length > 92)
      {
        this.AcquirerDisplayName = msgParts[92];
      }

      if (msgParts.Length > 93)
      {
        this.AcquirerTicketText = msgParts[93];
      }
      if (msgParts.Length > 92)
      {
        this.AcquirerDisplayName = msgParts[92];
      }

      if (msgParts.Length > 93)
      {
        this.AcquirerTicketText = msgParts[93];
      }
    }

    public override string ToString()
    {
      return String.Format("Transaction details: InvoiceNumber: {0}, Status: {1}, ApprovalCode: {2}",
        this.InvoiceNumber, this.Status, this.ApprovalCode);
    }

    public class ePayTrRspEMV
    {
      public string AID { get; set; }
      public string ApplicationName { get; set; }
      public string CVR { get; set; }
      public string Cryptogram { get; set; }
      public string CryptoInfoData { get; set; }
      public string TVR { get; set; }
      public string IssuerApplicationData { get; set; }
      public string AppTransactionNumber { get; set; }
      public string TransactionType { get; set; }
      public string TSI { get; set; }
      public string UnpredictedNumber { get; set; }
    }

    public enum TransactionReversalStatus
    {
      NotReversed = 0,
      Reversed = 1,
    }

    public enum TransactionPaymentMethod
    {
      Unknown = 0,          
      CardOrSimilarDevice = 1,
      DirectPayment = 2
    }

    public enum TransactionType
    {
      Sale = 1,
      Refund = 2,
      Preauthorization = 3,
      Completion = 4,
      VoiceAuthorisation = 5,
      Void = 6,
      Rbica = 8,
      RbicaInquiry = 9,
      ZalnoDex = 10,
      DirectPayment = 12,
      CrossTerminalCompletion = 14,
      SaleWithCashback = 15,
      MonriLoyaltyBalance = 16,
      MonriLoyaltyTopup = 17,
      MonriLoyaltyPayment = 18,
      MonriLoyaltyVoid = 19,
      MonriLoyaltyActivate = 22,
      MonriLoyaltyPayout = 23,

      /// <summary>
      /// Same functionality as OperatorBalanceInquiry, but with the request from POS
      /// </summary>
      BalanceInquiry = 24,
    }

    public enum CardholderVerificationMethod
    {
      NoVerification = 0,
      SignatureRequired = 1,
      PinVerified = 2,
      ConfirmationCodeVerified = 4
    }
    public enum TransactionStatus
    {
      /// <summary>
      /// Transaction was approved by the host. Usually, AuthorizationMessage field will contain text "APPROVED".
      /// </summary>
      Approved = 1,
      /// <summary>
      /// Transaction was declined by the host. AuthorizationMessage contains the reason for the decline. Note that ePay will always return ApprovalCode, even when the transaction was declined by the host.
      /// </summary>
      Declined = 2,

      Referral = 3,

      ApprovedPartialAmount = 4,

      Pending = 5

    }
  }

  #endregion //ePayTrRsp (TRRSP)

}
