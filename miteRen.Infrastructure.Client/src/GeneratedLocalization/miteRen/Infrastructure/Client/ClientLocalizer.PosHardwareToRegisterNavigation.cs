using Microsoft.Extensions.Localization;

namespace GeneratedLocalization.miteRen.Infrastructure.Client;

public partial class ClientLocalizer
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareFixPrinter( params object[] arguments )
    {
        return Get( key: "PosHardware.FixPrinter", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareFixPrinterNote( params object[] arguments )
    {
        return Get( key: "PosHardware.FixPrinterNote", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareGraphic( params object[] arguments )
    {
        return Get( key: "PosHardware.Graphic", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareInsert( params object[] arguments )
    {
        return Get( key: "PosHardware.Insert", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareInstructuonSet( params object[] arguments )
    {
        return Get( key: "PosHardware.InstructuonSet", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareInterface( params object[] arguments )
    {
        return Get( key: "PosHardware.Interface", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareInterfaceValidation( params object[] arguments )
    {
        return Get( key: "PosHardware.InterfaceValidation", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareIp( params object[] arguments )
    {
        return Get( key: "PosHardware.Ip", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareIpNoPort( params object[] arguments )
    {
        return Get( key: "PosHardware.IpNoPort", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareIsDefaultPrinter( params object[] arguments )
    {
        return Get( key: "PosHardware.IsDefaultPrinter", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareLineBeforeCut( params object[] arguments )
    {
        return Get( key: "PosHardware.LineBeforeCut", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareLineCharCount( params object[] arguments )
    {
        return Get( key: "PosHardware.LineCharCount", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareLineCharCountValidation( params object[] arguments )
    {
        return Get( key: "PosHardware.LineCharCountValidation", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareMoreSettings( params object[] arguments )
    {
        return Get( key: "PosHardware.MoreSettings", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareName( params object[] arguments )
    {
        return Get( key: "PosHardware.Name", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareNameValidation( params object[] arguments )
    {
        return Get( key: "PosHardware.NameValidation", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareNetwork( params object[] arguments )
    {
        return Get( key: "PosHardware.Network", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareNoA4Printer( params object[] arguments )
    {
        return Get( key: "PosHardware.NoA4Printer", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareNoDevices( params object[] arguments )
    {
        return Get( key: "PosHardware.NoDevices", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareNoReport( params object[] arguments )
    {
        return Get( key: "PosHardware.NoReport", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareNoReportFound( params object[] arguments )
    {
        return Get( key: "PosHardware.NoReportFound", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareOpenRegister( params object[] arguments )
    {
        return Get( key: "PosHardware.OpenRegister", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePaperType( params object[] arguments )
    {
        return Get( key: "PosHardware.PaperType", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosDevices( params object[] arguments )
    {
        return Get( key: "PosHardware.PosDevices", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplay( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplay", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayCommandsCharset( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayCommands.Charset", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayCommandsClear( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayCommands.Clear", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayCommandsCodepage( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayCommands.Codepage", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayCommandsCursor( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayCommands.Cursor", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayCommandsDisableCursor( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayCommands.DisableCursor", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayCommandsEnableCursor( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayCommands.EnableCursor", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayCommandsInitialize( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayCommands.Initialize", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayCommandsSetTime( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayCommands.SetTime", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayDefaultText1( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayDefaultText1", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayDefaultText2( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayDefaultText2", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayLineCount( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayLineCount", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayRows( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayRows", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplays( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplays", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplaySetCommands( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplaySetCommands", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayTotal( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayTotal", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSDisplayWelcomeMessage( params object[] arguments )
    {
        return Get( key: "PosHardware.POSDisplayWelcomeMessage", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSTerminal( params object[] arguments )
    {
        return Get( key: "PosHardware.POSTerminal", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalCancel( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Cancel", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalCheckingConn( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.CheckingConn", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalConnected( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Connected", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalConnError( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.ConnError", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalEnterPin( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.EnterPin", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalError( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Error", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalEstablishingConnection( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.EstablishingConnection", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalLRCNAKError( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.LRCNAKError", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalNAKError( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.NAKError", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalNotConnected( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.NotConnected", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalPassword( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Password", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalPresentCard( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.PresentCard", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalPrint( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Print", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalPrintIssuer( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.PrintIssuer", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalProcessing( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Processing", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalResponseError( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.ResponseError", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalSendError( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.SendError", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalSending( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Sending", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalSlipTitle( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.SlipTitle", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalSuccess( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Success", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalTerminalId( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.TerminalId", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalTimeout( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Timeout", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalTitle( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Title", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalTransactionApproved( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.TransactionApproved", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalType( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Type", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalUnknown( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Unknown", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalUsername( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Username", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePosTerminalWaiting( params object[] arguments )
    {
        return Get( key: "PosHardware.PosTerminal.Waiting", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePOSTerminals( params object[] arguments )
    {
        return Get( key: "PosHardware.POSTerminals", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePrintAreaWidthInMM( params object[] arguments )
    {
        return Get( key: "PosHardware.PrintAreaWidthInMM", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePrinter( params object[] arguments )
    {
        return Get( key: "PosHardware.Printer", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePrinters( params object[] arguments )
    {
        return Get( key: "PosHardware.Printers", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePrinterSettings( params object[] arguments )
    {
        return Get( key: "PosHardware.PrinterSettings", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwarePrintingSettings( params object[] arguments )
    {
        return Get( key: "PosHardware.PrintingSettings", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareProtocol( params object[] arguments )
    {
        return Get( key: "PosHardware.Protocol", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareReconnect( params object[] arguments )
    {
        return Get( key: "PosHardware.Reconnect", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareRegistration( params object[] arguments )
    {
        return Get( key: "PosHardware.Registration", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareReportValidation( params object[] arguments )
    {
        return Get( key: "PosHardware.ReportValidation", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSave( params object[] arguments )
    {
        return Get( key: "PosHardware.Save", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareScannerTest( params object[] arguments )
    {
        return Get( key: "PosHardware.ScannerTest", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSelectBluetooth( params object[] arguments )
    {
        return Get( key: "PosHardware.SelectBluetooth", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSelectSerialPort( params object[] arguments )
    {
        return Get( key: "PosHardware.SelectSerialPort", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSerial( params object[] arguments )
    {
        return Get( key: "PosHardware.Serial", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSerialPortContainerData( params object[] arguments )
    {
        return Get( key: "PosHardware.SerialPortContainer.Data", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSerialPortContainerNoData( params object[] arguments )
    {
        return Get( key: "PosHardware.SerialPortContainer.NoData", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSetDefaultPrinter( params object[] arguments )
    {
        return Get( key: "PosHardware.SetDefaultPrinter", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSettings( params object[] arguments )
    {
        return Get( key: "PosHardware.Settings", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSettingsCommand( params object[] arguments )
    {
        return Get( key: "PosHardware.SettingsCommand", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareShowDefaultReport( params object[] arguments )
    {
        return Get( key: "PosHardware.ShowDefaultReport", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSupportsLF( params object[] arguments )
    {
        return Get( key: "PosHardware.SupportsLF", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareSupportsQR( params object[] arguments )
    {
        return Get( key: "PosHardware.SupportsQR", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareTest( params object[] arguments )
    {
        return Get( key: "PosHardware.Test", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareTestDeviceCommand( params object[] arguments )
    {
        return Get( key: "PosHardware.TestDeviceCommand", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareTestDevicePrompt( params object[] arguments )
    {
        return Get( key: "PosHardware.TestDevicePrompt", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareTestSettings( params object[] arguments )
    {
        return Get( key: "PosHardware.TestSettings", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareTimeoutInMilliseconds( params object[] arguments )
    {
        return Get( key: "PosHardware.TimeoutInMilliseconds", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareType( params object[] arguments )
    {
        return Get( key: "PosHardware.Type", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareTypeValidation( params object[] arguments )
    {
        return Get( key: "PosHardware.TypeValidation", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareWindows( params object[] arguments )
    {
        return Get( key: "PosHardware.Windows", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosHardwareWindowsDriver( params object[] arguments )
    {
        return Get( key: "PosHardware.WindowsDriver", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPostalCodeCity( params object[] arguments )
    {
        return Get( key: "PostalCode.City", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPostalCodeCode( params object[] arguments )
    {
        return Get( key: "PostalCode.Code", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPostalCodeCountry( params object[] arguments )
    {
        return Get( key: "PostalCode.Country", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalErrorBusy( params object[] arguments )
    {
        return Get( key: "PosTerminal.Error.Busy", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalErrorCancel( params object[] arguments )
    {
        return Get( key: "PosTerminal.Error.Cancel", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalErrorConfirmation( params object[] arguments )
    {
        return Get( key: "PosTerminal.Error.Confirmation", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalErrorConn( params object[] arguments )
    {
        return Get( key: "PosTerminal.Error.Conn", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalErrorControl( params object[] arguments )
    {
        return Get( key: "PosTerminal.Error.Control", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalErrorResponse( params object[] arguments )
    {
        return Get( key: "PosTerminal.Error.Response", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalErrorSend( params object[] arguments )
    {
        return Get( key: "PosTerminal.Error.Send", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalErrorTimeout( params object[] arguments )
    {
        return Get( key: "PosTerminal.Error.Timeout", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalLogAmount( params object[] arguments )
    {
        return Get( key: "PosTerminal.Log.Amount", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalLogCard( params object[] arguments )
    {
        return Get( key: "PosTerminal.Log.Card", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalLogError( params object[] arguments )
    {
        return Get( key: "PosTerminal.Log.Error", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalLogPreviewTitle( params object[] arguments )
    {
        return Get( key: "PosTerminal.Log.PreviewTitle", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalLogShow( params object[] arguments )
    {
        return Get( key: "PosTerminal.Log.Show", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalLogTitle( params object[] arguments )
    {
        return Get( key: "PosTerminal.Log.Title", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalLogTransactionId( params object[] arguments )
    {
        return Get( key: "PosTerminal.Log.TransactionId", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPosTerminalLogWhen( params object[] arguments )
    {
        return Get( key: "PosTerminal.Log.When", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPricelistServiceDiscountByBrandGroup( params object[] arguments )
    {
        return Get( key: "PricelistService.DiscountByBrandGroup", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPricelistServiceDiscountByGroup( params object[] arguments )
    {
        return Get( key: "PricelistService.DiscountByGroup", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPricelistServiceDiscountByGroupAndBrandGroup( params object[] arguments )
    {
        return Get( key: "PricelistService.DiscountByGroupAndBrandGroup", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPricelistServiceDiscountByItem( params object[] arguments )
    {
        return Get( key: "PricelistService.DiscountByItem", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPricelistServiceDiscountBySuperGroup( params object[] arguments )
    {
        return Get( key: "PricelistService.DiscountBySuperGroup", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPricelistServicePricelistForcesDiscountToZero( params object[] arguments )
    {
        return Get( key: "PricelistService.PricelistForcesDiscountToZero", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPricelistServiceSpecialOfferByItem( params object[] arguments )
    {
        return Get( key: "PricelistService.SpecialOfferByItem", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPrintDialogPrinter( params object[] arguments )
    {
        return Get( key: "PrintDialog.Printer", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPrintDialogPrinterValidation( params object[] arguments )
    {
        return Get( key: "PrintDialog.PrinterValidation", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPrintDialogReport( params object[] arguments )
    {
        return Get( key: "PrintDialog.Report", arguments );
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPrintDialogReportA4( params object[] arguments )
    {
        return Get( key: "PrintDialog.ReportA4", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPrintDialogReportDialog( params object[] arguments )
    {
        return Get( key: "PrintDialog.ReportDialog", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPrintDialogReportValidation( params object[] arguments )
    {
        return Get( key: "PrintDialog.ReportValidation", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetPrintDialogSaveToContext( params object[] arguments )
    {
        return Get( key: "PrintDialog.SaveToContext", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterCashManagementCashBalance( params object[] arguments )
    {
        return Get( key: "RegisterCashManagement.CashBalance", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterCashManagementSynchronize( params object[] arguments )
    {
        return Get( key: "RegisterCashManagement.Synchronize", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterCashManagementTotal( params object[] arguments )
    {
        return Get( key: "RegisterCashManagement.Total", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterCashManagementUntransferredCash( params object[] arguments )
    {
        return Get( key: "RegisterCashManagement.UntransferredCash", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisteredDevicesListBusinessPremise( params object[] arguments )
    {
        return Get( key: "RegisteredDevicesList.BusinessPremise", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisteredDevicesListNoCompanyName( params object[] arguments )
    {
        return Get( key: "RegisteredDevicesList.NoCompanyName", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisteredDevicesListNoRegisters( params object[] arguments )
    {
        return Get( key: "RegisteredDevicesList.NoRegisters", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisteredDevicesListRegisters( params object[] arguments )
    {
        return Get( key: "RegisteredDevicesList.Registers", arguments );
    }

    public virtual string GetRegisteredDevicesListSalesPointList( params object[] arguments )
    {
        return Get( key: "RegisteredDevicesList.SalesPointList", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisteredDevicesListSelect( params object[] arguments )
    {
        return Get( key: "RegisteredDevicesList.Select", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisteredDevicesListSelectOrganization( params object[] arguments )
    {
        return Get( key: "RegisteredDevicesList.SelectOrganization", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishLannezoMessage( params object[] arguments )
    {
        return Get( key: "RegisterFinish.Lannezo.Message", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishLannezoTitle( params object[] arguments )
    {
        return Get( key: "RegisterFinish.Lannezo.Title", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishBookedBalance( params object[] arguments )
    {
        return Get( key: "RegisterFinish.BookedBalance", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishBookInvoices( params object[] arguments )
    {
        return Get( key: "RegisterFinish.BookInvoices", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishBookInvoicesTitle( params object[] arguments )
    {
        return Get( key: "RegisterFinish.BookInvoicesTitle", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishCashierAll( params object[] arguments )
    {
        return Get( key: "RegisterFinish.CashierAll", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishCashierReport( params object[] arguments )
    {
        return Get( key: "RegisterFinish.CashierReport", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishEnterExpense( params object[] arguments )
    {
        return Get( key: "RegisterFinish.EnterExpense", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishEntryData( params object[] arguments )
    {
        return Get( key: "RegisterFinish.EntryData", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishEntryView( params object[] arguments )
    {
        return Get( key: "RegisterFinish.EntryView", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishErrorNoData( params object[] arguments )
    {
        return Get( key: "RegisterFinish.ErrorNoData", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishErrorTitle( params object[] arguments )
    {
        return Get( key: "RegisterFinish.ErrorTitle", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishExpenseEntered( params object[] arguments )
    {
        return Get( key: "RegisterFinish.ExpenseEntered", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishForDate( params object[] arguments )
    {
        return Get( key: "RegisterFinish.ForDate", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishFromDate( params object[] arguments )
    {
        return Get( key: "RegisterFinish.FromDate", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGeneralInformation( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GeneralInformation", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsAmount( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Amount", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsCards( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Cards", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsCash( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Cash", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsDate( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Date", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsExpense( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Expense", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsExpenseType( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.ExpenseType", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsFURSNumber( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.FURSNumber", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsId( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Id", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsInflow( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Inflow", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsNote( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Note", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsNumber( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Number", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsRegisterId( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.RegisterId", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsSequenceNumber( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.SequenceNumber", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsType( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Type", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsValue( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Value", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsWarehouse( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Warehouse", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGridFieldsYear( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GridFields.Year", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishGroupCashier( params object[] arguments )
    {
        return Get( key: "RegisterFinish.GroupCashier", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishLastSync( params object[] arguments )
    {
        return Get( key: "RegisterFinish.LastSync", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishNewStateTitle( params object[] arguments )
    {
        return Get( key: "RegisterFinish.NewStateTitle", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishNoData( params object[] arguments )
    {
        return Get( key: "RegisterFinish.NoData", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishNotSyncedYet( params object[] arguments )
    {
        return Get( key: "RegisterFinish.NotSyncedYet", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishPaperError( params object[] arguments )
    {
        return Get( key: "RegisterFinish.PaperError", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishPeriod( params object[] arguments )
    {
        return Get( key: "RegisterFinish.Period", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishPrint( params object[] arguments )
    {
        return Get( key: "RegisterFinish.Print", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishPrinted( params object[] arguments )
    {
        return Get( key: "RegisterFinish.Printed", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishPrintEntryData( params object[] arguments )
    {
        return Get( key: "RegisterFinish.PrintEntryData", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishPrinterSettingsError( params object[] arguments )
    {
        return Get( key: "RegisterFinish.PrinterSettingsError", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishRegister( params object[] arguments )
    {
        return Get( key: "RegisterFinish.Register", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishRegisterExpense( params object[] arguments )
    {
        return Get( key: "RegisterFinish.RegisterExpense", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishRegisterInflow( params object[] arguments )
    {
        return Get( key: "RegisterFinish.RegisterInflow", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishReportError( params object[] arguments )
    {
        return Get( key: "RegisterFinish.ReportError", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishShowAllInvoices( params object[] arguments )
    {
        return Get( key: "RegisterFinish.ShowAllInvoices", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishSubject( params object[] arguments )
    {
        return Get( key: "RegisterFinish.Subject", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishTitle( params object[] arguments )
    {
        return Get( key: "RegisterFinish.Title", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishToBook( params object[] arguments )
    {
        return Get( key: "RegisterFinish.ToBook", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishToDate( params object[] arguments )
    {
        return Get( key: "RegisterFinish.ToDate", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishTotalBalance( params object[] arguments )
    {
        return Get( key: "RegisterFinish.TotalBalance", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishTransferWorldlineSales( params object[] arguments )
    {
        return Get( key: "RegisterFinish.TransferWorldlineSales", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishUnbookedBalance( params object[] arguments )
    {
        return Get( key: "RegisterFinish.UnbookedBalance", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishUnsupportedError( params object[] arguments )
    {
        return Get( key: "RegisterFinish.UnsupportedError", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishViewEntryData( params object[] arguments )
    {
        return Get( key: "RegisterFinish.ViewEntryData", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterFinishWarning( params object[] arguments )
    {
        return Get( key: "RegisterFinish.Warning", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationCashManagement( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.CashManagement", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationDailyTakings( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.DailyTakings", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationDeliveryNoteFinish( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.DeliveryNoteFinish", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationExit( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.Exit", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationExitPrompt( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.ExitPrompt", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationInvoiceFinish( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.InvoiceFinish", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationInvoiceWithNumber( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.InvoiceWithNumber", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationIssuedDeliveryNotes( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.IssuedDeliveryNotes", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationIssuedInvoices( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.IssuedInvoices", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationLogout( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.Logout", arguments );
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute( "PublicResXFileCodeGenerator", "18.0.0.0" )]
    public virtual string GetRegisterNavigationLogoutDialogTitle( params object[] arguments )
    {
        return Get( key: "RegisterNavigation.LogoutDialogTitle", arguments );
    }
}
