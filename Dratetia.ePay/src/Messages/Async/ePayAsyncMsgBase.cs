/*
 * Decodes unsolicited terminal status messages from fields that have already been split. Each
 * subclass overrides DecodeInternal of ePayResponseBase and reads field 1 as the terminal id and
 * field 2 as an integer code, followed by message-specific fields; field 0 is never read here. The
 * enum properties are casts of the stored codes, with no check that the code is defined. The
 * ToString overrides build one-line summaries and choose a different wording depending on whether
 * optional data is present.
 */
namespace Dratetia.ePay.Messages.Async;

public abstract class ePayAsyncMsgBase : ePayResponseBase, IePayAsnycMessage, IePayResponse
{
    /// <summary>
    /// The constructor is internal, so subclasses can only be declared inside this assembly; every
    /// async message passes the same two flags to the base.
    /// </summary>
    internal ePayAsyncMsgBase() : base(false, true)
    {
    }
}

public class ePayCardReaderStatusMsg : ePayAsyncMsgBase
{
    public string TerminalId { get; private set; }

    /// <summary>
    /// An undefined code passes through unchanged, e.g. 5 gives a Status that prints as "5".
    /// </summary>
    public CardReaderStatus Status { get { return (CardReaderStatus)Code; } }
    public enum CardReaderStatus
    {
        InsertCard                  = 1,
        UsingMagnaticStripe         = 3,
        UsingChip                   = 4,
        RemoveCard                  = 7,
        PresentCard                 = 8,
        PresentOneCardOnly          = 9,
        UseOtherCard                = 10,
        SeePhoneForInstructions     = 11,
        TryNfcAgain                 = 12
    }
    public int Code { get; private set; }

    public CardReaderStatusV2 StatusV2 { get { return (CardReaderStatusV2)CodeV2; } }
    public enum CardReaderStatusV2
    {
        NotDefined = 0,
        PresentCard = 1,
        InsertOrSwipeCard = 2,
        InsertCard = 3,
        SwipeCard = 4,
        PresentCard_NfcOnly = 5,
        TryNfcAgain = 6,
        RemoveCardFromReader = 7,
        RemoveCardFromNfc = 8,
        PresentOneNfcCardOnly = 9,
        UseOtherCard = 10,
        SeePhone = 11
    }
    public int CodeV2 { get; private set; }

    /// <summary>
    /// Needs at least three fields; int.Parse throws FormatException when a code is not numeric.
    /// </summary>
    protected override void DecodeInternal(string[] msgParts)
    {
        TerminalId = msgParts[1];
        Code = int.Parse(msgParts[2]);

        // If the fourth field is absent, CodeV2 falls back to NotDefined (0), which switches
        // ToString to the V1 wording.
        if (msgParts.Length > 3)
        {
            CodeV2 = int.Parse(msgParts[3]);
        }
        else
        {
            CodeV2 = (int)CardReaderStatusV2.NotDefined;
        }
    }

    public override string ToString()
    {
        // Example: fields [_, "T1", "1", "3"] give "CardReader V2: 3=InsertCard.", while [_, "T1",
        // "7"] give "CardReader V1: 7=RemoveCard."; an explicit V2 code of 0 is also reported as
        // V1.
        if (CodeV2 == (int)CardReaderStatusV2.NotDefined)
        {
            return string.Format("CardReader V1: {0}={1}.", Code, Status);
        }
        else
        {
            return string.Format("CardReader V2: {0}={1}.", CodeV2, StatusV2);
        }
    }

}

public class ePayConfirmAmountReq : ePayAsyncMsgBase
{
    public string TerminalId { get; private set; }
    public int MinAmount { get; private set; }
    public int MaxAmount { get; private set; }
    public int? CurrentAmount { get; private set; }
    public string CardName { get; private set; }
    public string PAN { get; private set; }
    public bool IsEmv { get; private set; }
    public string CustomData { get; private set; }
    public List<string> CustomDataList { get; private set; }
    public bool CanAmountChange { get; private set; }
    public bool? IsMultiTid { get; private set; }
    public string PosData { get; private set; }

    /// <summary>
    /// The list starts empty so ToString can test Count; CanAmountChange stays true when the
    /// message has no ninth field.
    /// </summary>
    public ePayConfirmAmountReq()
    {
        CustomDataList = new List<string>();
        CanAmountChange = true;
    }

    /// <summary>
    /// The first eight fields are required, and the maximum amount comes before the minimum; only
    /// the exact string "1" marks EMV, and any other value means false.
    /// </summary>
    protected override void DecodeInternal(string[] msgParts)
    {
        TerminalId = msgParts[1];
        MaxAmount = int.Parse(msgParts[2]);
        MinAmount = int.Parse(msgParts[3]);
        CardName = msgParts[4];
        PAN = msgParts[5];
        IsEmv = msgParts[6] == "1";

        CustomData = msgParts[7];
        // CustomData keeps the raw string, while the list drops empty pieces, e.g. "A,,B," gives
        // ["A","B"].
        CustomDataList.AddRange(msgParts[7].Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
        // The optional trailing fields are read in order, each only if the message is long enough;
        // missing ones leave CurrentAmount, IsMultiTid and PosData null.
        if (msgParts.Length > 8)
        {
            CanAmountChange = msgParts[8] == "1";
        }
        if (msgParts.Length > 9)
        {
            CurrentAmount = int.Parse(msgParts[9]);
        }
        if (msgParts.Length > 10)
        {
            IsMultiTid = msgParts[10] == "1";
        }
        if (msgParts.Length > 11)
        {
            PosData = msgParts[11];
        }
    }

    public override string ToString()
    {
        if (CustomDataList.Count == 0)
        {
            return string.Format("Amount confirm request for card {0}.", CardName);
        }
        else
        {
            return string.Format("Amount confirm request for card {0} and custom data '{1}'.", CardName, CustomData);
        }
    }

}

public class ePayInfoMsg : ePayAsyncMsgBase
{
    /// <summary>
    /// Matches the four fields (indexes 0 to 3) that DecodeInternal consumes; anything after them
    /// counts as an extra field.
    /// </summary>
    private const int ExtraFieldOffset = 4;

    public string TerminalId { get; private set; }
    public EventType Event { get { return (EventType)Code; } }
    public enum EventType
    {
        Processing = 1,
        ExecutingBatchUpload = 2,
        WaitingForUser = 3,
        WaitingForAcquirer = 4,
        WaitingForTerminal = 5,
        ClearScreen = 6,
        SelectEmvApplication = 7,
        SelectEmvLanguage = 8,
        ProcessingAnotherRequest = 9,
        ProcessingDailyBatchUpload = 10,
        RestartingTransaction = 11,
        KeyPressed = 12,
        FormShown = 13,
        DCCPrompt = 14,
        InstalmentPrompt = 15,
        VoiceReferralPrompt = 16,
        CardDataObtained = 17,
        Printing = 18,
        DirectPaymentDetails = 19,
        ScanQRCode = 20
    }
    public int Code { get; private set; }
    public string Additional { get; private set; }

    public bool HasExtraFields
    {
        get { return ActualMessageFields.Count > ExtraFieldOffset; }
    }
    public List<string> ExtraFields
    {
        // Copies every field from index 4 onward, e.g. six fields give items 4 and 5; with fewer
        // than four fields the negative count makes GetRange throw ArgumentOutOfRangeException.
        get { return ActualMessageFields.GetRange(ExtraFieldOffset, ActualMessageFields.Count - ExtraFieldOffset); }
    }

    /// <summary>
    /// Needs at least four fields; an empty Additional field makes ToString leave out the
    /// additional-info clause.
    /// </summary>
    protected override void DecodeInternal(string[] msgParts)
    {
        TerminalId = msgParts[1];
        Code = int.Parse(msgParts[2]);
        Additional = msgParts[3];
    }

    public override string ToString()
    {
        if (string.IsNullOrEmpty(Additional))
        {
            return string.Format("Info message with event {0} ({1}).", Event, Code);
        }
        else
        {
            return string.Format("Info message with event {0} ({1}) and additional info '{2}'.", Event, Code, Additional);
        }
    }
}

public class ePayPinPadStatusMsg : ePayAsyncMsgBase
{
    public string TerminalId { get; private set; }
    public PinPadStatus Status { get { return (PinPadStatus)Code; } }
    public enum PinPadStatus
    {
        EnterPin = 2,
        DigitPressed = 3,
        CommandCancelPressed = 4,
        CommandOkPressed = 6,
        CommandCorrectPressed = 7
    }
    public int Code { get; private set; }
    public string Message { get; private set; }


    /// <summary>
    /// Uses the same layout as the info message: terminal id, integer code, then a message that may
    /// be empty.
    /// </summary>
    protected override void DecodeInternal(string[] msgParts)
    {
        TerminalId = msgParts[1];
        Code = int.Parse(msgParts[2]);
        Message = msgParts[3];
    }

    public override string ToString()
    {
        if (string.IsNullOrEmpty(Message))
        {
            return string.Format("Pinpad status is {0} ({1}).", Status, Code);
        }
        else
        {
            return string.Format("Pinpad status is {0} ({1}) and message '{2}'.", Status, Code, Message);
        }
    }

}
