/*
 * Turns each piece of client UI text into a lookup by a fixed dotted key: every member here hands
 * one string literal and its caller's arguments to the class's Get member and returns Get's string
 * unchanged. None of these members holds state, branches or calls anything but Get, so all lookups
 * here share one path and one behaviour. The partial modifier lets ClientLocalizer span several
 * declarations. These members are grouped by the first key segment, from RegisterNavigation
 * through Warehouse, so a new key goes beside its siblings.
 */
namespace GeneratedLocalization.miteRen.Infrastructure.Client
{
    public partial class ClientLocalizer
    {
        /// <summary>
        /// A member's name is Get followed by its key with the dots removed, so
        /// RegisterNavigation.LogoutPrompt is read by GetRegisterNavigationLogoutPrompt. Only the
        /// literal reaches the lookup: renaming a member alone leaves its text as it was, while
        /// editing the literal changes which entry is read. Because the member is virtual, a
        /// subclass can override it to return other text without touching Get or any other key.
        /// </summary>
        public virtual string GetRegisterNavigationLogoutPrompt(params object[] arguments) => Get("RegisterNavigation.LogoutPrompt", arguments);
        /// <summary>
        /// With no arguments, C# passes an empty array to params. A single explicit null passes a
        /// null array reference rather than an array holding null. In both cases arguments reaches
        /// Get exactly as received, because no member here inspects, copies or formats it, so any
        /// placeholder filling happens in Get or later.
        /// </summary>
        public virtual string GetRegisterNavigationNavigationTitle(params object[] arguments) => Get("RegisterNavigation.NavigationTitle", arguments);
        /// <summary>
        /// Keys in this group all start with "RegisterNavigation.", and the rest of each key is
        /// exactly the member's suffix. For example, GetRegisterNavigationNewInvoice reads
        /// RegisterNavigation.NewInvoice, and GetRegisterNavigationNavigationTitle keeps the
        /// repeated word in both places.
        /// </summary>
        public virtual string GetRegisterNavigationNewInvoice(params object[] arguments) => Get("RegisterNavigation.NewInvoice", arguments);
        public virtual string GetRegisterNavigationPaymentOptions(params object[] arguments) => Get("RegisterNavigation.PaymentOptions", arguments);
        public virtual string GetRegisterNavigationRegisterFinish(params object[] arguments) => Get("RegisterNavigation.RegisterFinish", arguments);
        public virtual string GetRegisterNavigationReports(params object[] arguments) => Get("RegisterNavigation.Reports", arguments);
        public virtual string GetRegisterNavigationSaleOfGoods(params object[] arguments) => Get("RegisterNavigation.SaleOfGoods", arguments);
        public virtual string GetRegisterNavigationSettings(params object[] arguments) => Get("RegisterNavigation.Settings", arguments);
        public virtual string GetRegisterNavigationSynchronization(params object[] arguments) => Get("RegisterNavigation.Synchronization", arguments);

        /// <summary>
        /// The RegisterPaymentMethods group has eighteen members, one per key, each holding a
        /// second segment after "RegisterPaymentMethods.". Card, CardEdit and CardTitle are three
        /// separate literals, so changing the text for one of them leaves the other two untouched.
        /// </summary>
        public virtual string GetRegisterPaymentMethodsAmount(params object[] arguments) => Get("RegisterPaymentMethods.Amount", arguments);
        public virtual string GetRegisterPaymentMethodsCard(params object[] arguments) => Get("RegisterPaymentMethods.Card", arguments);
        public virtual string GetRegisterPaymentMethodsCardEdit(params object[] arguments) => Get("RegisterPaymentMethods.CardEdit", arguments);
        public virtual string GetRegisterPaymentMethodsCardTitle(params object[] arguments) => Get("RegisterPaymentMethods.CardTitle", arguments);
        /// <summary>
        /// Cash and IsCash are separate keys, so the two texts can differ even though their names
        /// overlap.
        /// </summary>
        public virtual string GetRegisterPaymentMethodsCash(params object[] arguments) => Get("RegisterPaymentMethods.Cash", arguments);
        public virtual string GetRegisterPaymentMethodsForPayment(params object[] arguments) => Get("RegisterPaymentMethods.ForPayment", arguments);
        public virtual string GetRegisterPaymentMethodsId(params object[] arguments) => Get("RegisterPaymentMethods.Id", arguments);
        public virtual string GetRegisterPaymentMethodsIsCash(params object[] arguments) => Get("RegisterPaymentMethods.IsCash", arguments);
        public virtual string GetRegisterPaymentMethodsMethod(params object[] arguments) => Get("RegisterPaymentMethods.Method", arguments);
        public virtual string GetRegisterPaymentMethodsName(params object[] arguments) => Get("RegisterPaymentMethods.Name", arguments);
        public virtual string GetRegisterPaymentMethodsOther(params object[] arguments) => Get("RegisterPaymentMethods.Other", arguments);
        /// <summary>
        /// Received and ReceivedAmount are separate literals, one a prefix of the other. Nothing in
        /// these members falls back from one key to the other; each returns only what Get gives for
        /// its own string.
        /// </summary>
        public virtual string GetRegisterPaymentMethodsReceived(params object[] arguments) => Get("RegisterPaymentMethods.Received", arguments);
        public virtual string GetRegisterPaymentMethodsReceivedAmount(params object[] arguments) => Get("RegisterPaymentMethods.ReceivedAmount", arguments);
        /// <summary>
        /// RemainingPayment and RemainingPaymentEntry also share a prefix and stay independent. A
        /// caller that wants the entry text must call the longer member by name.
        /// </summary>
        public virtual string GetRegisterPaymentMethodsRemainingPayment(params object[] arguments) => Get("RegisterPaymentMethods.RemainingPayment", arguments);
        public virtual string GetRegisterPaymentMethodsRemainingPaymentEntry(params object[] arguments) => Get("RegisterPaymentMethods.RemainingPaymentEntry", arguments);
        public virtual string GetRegisterPaymentMethodsReturn(params object[] arguments) => Get("RegisterPaymentMethods.Return", arguments);
        public virtual string GetRegisterPaymentMethodsType(params object[] arguments) => Get("RegisterPaymentMethods.Type", arguments);
        public virtual string GetRegisterPaymentMethodsValueToPay(params object[] arguments) => Get("RegisterPaymentMethods.ValueToPay", arguments);

        /// <summary>
        /// The RegisterReport group lists keys in case-insensitive order. For example,
        /// RegisterReport.Day comes after RegisterReport.DateTo, because comparing "Dat" with "Day"
        /// places t before y. Keeping that order makes duplicates easy to spot when adding a key.
        /// </summary>
        public virtual string GetRegisterReportAmount(params object[] arguments) => Get("RegisterReport.Amount", arguments);
        public virtual string GetRegisterReportCashier(params object[] arguments) => Get("RegisterReport.Cashier", arguments);
        public virtual string GetRegisterReportDateFrom(params object[] arguments) => Get("RegisterReport.DateFrom", arguments);
        public virtual string GetRegisterReportDateTo(params object[] arguments) => Get("RegisterReport.DateTo", arguments);
        public virtual string GetRegisterReportDay(params object[] arguments) => Get("RegisterReport.Day", arguments);
        public virtual string GetRegisterReportEndOfDayData(params object[] arguments) => Get("RegisterReport.EndOfDayData", arguments);
        /// <summary>
        /// The literal keeps the uppercase run FURS exactly as it appears in the member name, so
        /// the key is spelled RegisterReport.FURSNumber with no change of case.
        /// </summary>
        public virtual string GetRegisterReportFURSNumber(params object[] arguments) => Get("RegisterReport.FURSNumber", arguments);
        public virtual string GetRegisterReportInvoicesOnDay(params object[] arguments) => Get("RegisterReport.InvoicesOnDay", arguments);
        public virtual string GetRegisterReportName(params object[] arguments) => Get("RegisterReport.Name", arguments);
        /// <summary>
        /// NoVAT, VAT and WithVAT are three distinct keys in this group, so each can carry its own
        /// wording on the same report.
        /// </summary>
        public virtual string GetRegisterReportNoVAT(params object[] arguments) => Get("RegisterReport.NoVAT", arguments);
        public virtual string GetRegisterReportNumberOfInvoices(params object[] arguments) => Get("RegisterReport.NumberOfInvoices", arguments);
        public virtual string GetRegisterReportOutput(params object[] arguments) => Get("RegisterReport.Output", arguments);
        public virtual string GetRegisterReportPaymentSummary(params object[] arguments) => Get("RegisterReport.PaymentSummary", arguments);
        /// <summary>
        /// PaymentSummaryOnDay and VATSummaryOnDay are separate from PaymentSummary and VATSummary,
        /// giving four report headings, each with its own key.
        /// </summary>
        public virtual string GetRegisterReportPaymentSummaryOnDay(params object[] arguments) => Get("RegisterReport.PaymentSummaryOnDay", arguments);
        public virtual string GetRegisterReportPercent(params object[] arguments) => Get("RegisterReport.Percent", arguments);
        public virtual string GetRegisterReportPrint(params object[] arguments) => Get("RegisterReport.Print", arguments);
        public virtual string GetRegisterReportPrinter(params object[] arguments) => Get("RegisterReport.Printer", arguments);
        public virtual string GetRegisterReportRate(params object[] arguments) => Get("RegisterReport.Rate", arguments);
        public virtual string GetRegisterReportTime(params object[] arguments) => Get("RegisterReport.Time", arguments);
        public virtual string GetRegisterReportVAT(params object[] arguments) => Get("RegisterReport.VAT", arguments);
        public virtual string GetRegisterReportVATSummary(params object[] arguments) => Get("RegisterReport.VATSummary", arguments);
        public virtual string GetRegisterReportVATSummaryOnDay(params object[] arguments) => Get("RegisterReport.VATSummaryOnDay", arguments);
        public virtual string GetRegisterReportWithVAT(params object[] arguments) => Get("RegisterReport.WithVAT", arguments);

        /// <summary>
        /// The four RemoteAccess keys pair an error title and an error message with an opening text
        /// and a title. Each member looks up its own key, so a caller showing the error needs two
        /// calls.
        /// </summary>
        public virtual string GetRemoteAccessErrorMessage(params object[] arguments) => Get("RemoteAccess.ErrorMessage", arguments);
        public virtual string GetRemoteAccessErrorTitle(params object[] arguments) => Get("RemoteAccess.ErrorTitle", arguments);
        public virtual string GetRemoteAccessOpening(params object[] arguments) => Get("RemoteAccess.Opening", arguments);
        public virtual string GetRemoteAccessTitle(params object[] arguments) => Get("RemoteAccess.Title", arguments);

        /// <summary>
        /// This key has three segments, and the member name flattens both dots. The nesting in
        /// Reports.Inventory.Title exists only in the literal, so no other member is derived from
        /// it.
        /// </summary>
        public virtual string GetReportsInventoryTitle(params object[] arguments) => Get("Reports.Inventory.Title", arguments);
        public virtual string GetReportsName(params object[] arguments) => Get("Reports.Name", arguments);
        /// <summary>
        /// The key segment NoA4 is used as it stands, and the member name repeats it with no
        /// separator.
        /// </summary>
        public virtual string GetReportsNoA4(params object[] arguments) => Get("Reports.NoA4", arguments);
        public virtual string GetReportsPrint(params object[] arguments) => Get("Reports.Print", arguments);
        public virtual string GetReportsPrinters(params object[] arguments) => Get("Reports.Printers", arguments);
        public virtual string GetReportsSelectPrinter(params object[] arguments) => Get("Reports.SelectPrinter", arguments);
        public virtual string GetReportsTitle(params object[] arguments) => Get("Reports.Title", arguments);

        /// <summary>
        /// Every SerialNumber key begins with "SerialNumber.". Entered, Error, ErrorTitle and
        /// QuantityError are separate entries, so each message and title pair is fetched with two
        /// calls.
        /// </summary>
        public virtual string GetSerialNumberEntered(params object[] arguments) => Get("SerialNumber.Entered", arguments);
        public virtual string GetSerialNumberError(params object[] arguments) => Get("SerialNumber.Error", arguments);
        public virtual string GetSerialNumberErrorTitle(params object[] arguments) => Get("SerialNumber.ErrorTitle", arguments);
        /// <summary>
        /// Seven members, from Date through Used, share the three-segment prefix
        /// "SerialNumber.Grid.". GetSerialNumberGridSerialNumber therefore reads
        /// SerialNumber.Grid.SerialNumber, with the group word repeated at its end.
        /// </summary>
        public virtual string GetSerialNumberGridDate(params object[] arguments) => Get("SerialNumber.Grid.Date", arguments);
        public virtual string GetSerialNumberGridDocumentId(params object[] arguments) => Get("SerialNumber.Grid.DocumentId", arguments);
        public virtual string GetSerialNumberGridDocumentType(params object[] arguments) => Get("SerialNumber.Grid.DocumentType", arguments);
        public virtual string GetSerialNumberGridLegalPersonId(params object[] arguments) => Get("SerialNumber.Grid.LegalPersonId", arguments);
        public virtual string GetSerialNumberGridLegalPersonName(params object[] arguments) => Get("SerialNumber.Grid.LegalPersonName", arguments);
        public virtual string GetSerialNumberGridSerialNumber(params object[] arguments) => Get("SerialNumber.Grid.SerialNumber", arguments);
        public virtual string GetSerialNumberGridUsed(params object[] arguments) => Get("SerialNumber.Grid.Used", arguments);
        public virtual string GetSerialNumberItem(params object[] arguments) => Get("SerialNumber.Item", arguments);
        public virtual string GetSerialNumberQuantityError(params object[] arguments) => Get("SerialNumber.QuantityError", arguments);
        public virtual string GetSerialNumberSearch(params object[] arguments) => Get("SerialNumber.Search", arguments);
        /// <summary>
        /// SearchGrid is a two-segment key, SerialNumber.SearchGrid, not part of the
        /// SerialNumber.Grid family above. The position of the dots, not the member name, sets
        /// where an entry sits.
        /// </summary>
        public virtual string GetSerialNumberSearchGrid(params object[] arguments) => Get("SerialNumber.SearchGrid", arguments);
        public virtual string GetSerialNumberSearchManual(params object[] arguments) => Get("SerialNumber.SearchManual", arguments);
        public virtual string GetSerialNumberSelected(params object[] arguments) => Get("SerialNumber.Selected", arguments);
        public virtual string GetSerialNumberTitle(params object[] arguments) => Get("SerialNumber.Title", arguments);

        /// <summary>
        /// Settings is the largest group here, with seventy-two members. Some of its keys are flat,
        /// such as Settings.BasicSettings, while others add a sub-segment such as
        /// CompanyInformation, Device, FURS or Upgrade.
        /// </summary>
        public virtual string GetSettingsBasicSettings(params object[] arguments) => Get("Settings.BasicSettings", arguments);
        public virtual string GetSettingsButtonSchema(params object[] arguments) => Get("Settings.ButtonSchema", arguments);
        public virtual string GetSettingsCertificate(params object[] arguments) => Get("Settings.Certificate", arguments);
        /// <summary>
        /// Sixteen members, from Address through Website, read keys under
        /// "Settings.CompanyInformation.". DeserializationError sits among the field labels under
        /// the same prefix.
        /// </summary>
        public virtual string GetSettingsCompanyInformationAddress(params object[] arguments) => Get("Settings.CompanyInformation.Address", arguments);
        public virtual string GetSettingsCompanyInformationCity(params object[] arguments) => Get("Settings.CompanyInformation.City", arguments);
        public virtual string GetSettingsCompanyInformationCountryCode(params object[] arguments) => Get("Settings.CompanyInformation.CountryCode", arguments);
        public virtual string GetSettingsCompanyInformationDeserializationError(params object[] arguments) => Get("Settings.CompanyInformation.DeserializationError", arguments);
        public virtual string GetSettingsCompanyInformationEmail(params object[] arguments) => Get("Settings.CompanyInformation.Email", arguments);
        public virtual string GetSettingsCompanyInformationIBAN(params object[] arguments) => Get("Settings.CompanyInformation.IBAN", arguments);
        public virtual string GetSettingsCompanyInformationLongName(params object[] arguments) => Get("Settings.CompanyInformation.LongName", arguments);
        public virtual string GetSettingsCompanyInformationName(params object[] arguments) => Get("Settings.CompanyInformation.Name", arguments);
        public virtual string GetSettingsCompanyInformationPostalCode(params object[] arguments) => Get("Settings.CompanyInformation.PostalCode", arguments);
        public virtual string GetSettingsCompanyInformationRegistrationNumber(params object[] arguments) => Get("Settings.CompanyInformation.RegistrationNumber", arguments);
        public virtual string GetSettingsCompanyInformationStreetNumber(params object[] arguments) => Get("Settings.CompanyInformation.StreetNumber", arguments);
        public virtual string GetSettingsCompanyInformationTel(params object[] arguments) => Get("Settings.CompanyInformation.Tel", arguments);
        public virtual string GetSettingsCompanyInformationTitle(params object[] arguments) => Get("Settings.CompanyInformation.Title", arguments);
        public virtual string GetSettingsCompanyInformationVAT(params object[] arguments) => Get("Settings.CompanyInformation.VAT", arguments);
        public virtual string GetSettingsCompanyInformationVATLiability(params object[] arguments) => Get("Settings.CompanyInformation.VATLiability", arguments);
        public virtual string GetSettingsCompanyInformationWebsite(params object[] arguments) => Get("Settings.CompanyInformation.Website", arguments);
        public virtual string GetSettingsContinueToLogin(params object[] arguments) => Get("Settings.ContinueToLogin", arguments);
        public virtual string GetSettingsDefaultButtonSchema(params object[] arguments) => Get("Settings.DefaultButtonSchema", arguments);
        /// <summary>
        /// Six members read keys under "Settings.Device.", from ArchiveInDays through
        /// SmallAdjustmentMode.
        /// </summary>
        public virtual string GetSettingsDeviceArchiveInDays(params object[] arguments) => Get("Settings.Device.ArchiveInDays", arguments);
        public virtual string GetSettingsDeviceLogging(params object[] arguments) => Get("Settings.Device.Logging", arguments);
        public virtual string GetSettingsDeviceParameters(params object[] arguments) => Get("Settings.Device.Parameters", arguments);
        public virtual string GetSettingsDeviceSave(params object[] arguments) => Get("Settings.Device.Save", arguments);
        public virtual string GetSettingsDeviceScannerHotkey(params object[] arguments) => Get("Settings.Device.ScannerHotkey", arguments);
        public virtual string GetSettingsDeviceSmallAdjustmentMode(params object[] arguments) => Get("Settings.Device.SmallAdjustmentMode", arguments);
        /// <summary>
        /// Settings.Finish is placed before Settings.FURS.Fail because the order ignores case. In
        /// ordinal order the uppercase U would sort first, so a new key belongs where a
        /// case-insensitive comparison puts it.
        /// </summary>
        public virtual string GetSettingsFinish(params object[] arguments) => Get("Settings.Finish", arguments);
        /// <summary>
        /// Four members read keys under "Settings.FURS.". Ping and PingServer are separate entries,
        /// as are Fail and Success.
        /// </summary>
        public virtual string GetSettingsFURSFail(params object[] arguments) => Get("Settings.FURS.Fail", arguments);
        public virtual string GetSettingsFURSPing(params object[] arguments) => Get("Settings.FURS.Ping", arguments);
        public virtual string GetSettingsFURSPingServer(params object[] arguments) => Get("Settings.FURS.PingServer", arguments);
        public virtual string GetSettingsFURSSuccess(params object[] arguments) => Get("Settings.FURS.Success", arguments);
        public virtual string GetSettingsInputType(params object[] arguments) => Get("Settings.InputType", arguments);
        public virtual string GetSettingsOther(params object[] arguments) => Get("Settings.Other", arguments);
        public virtual string GetSettingsParameters(params object[] arguments) => Get("Settings.Parameters", arguments);
        /// <summary>
        /// ParametersRefreshed and ParametersSaved are flat keys, not children of
        /// Settings.Parameters, so the three can be changed independently.
        /// </summary>
        public virtual string GetSettingsParametersRefreshed(params object[] arguments) => Get("Settings.ParametersRefreshed", arguments);
        public virtual string GetSettingsParametersSaved(params object[] arguments) => Get("Settings.ParametersSaved", arguments);
        public virtual string GetSettingsPresetView(params object[] arguments) => Get("Settings.PresetView", arguments);
        public virtual string GetSettingsPrintersAndScanners(params object[] arguments) => Get("Settings.PrintersAndScanners", arguments);
        public virtual string GetSettingsRefresh(params object[] arguments) => Get("Settings.Refresh", arguments);
        public virtual string GetSettingsRefreshServerParameters(params object[] arguments) => Get("Settings.RefreshServerParameters", arguments);
        public virtual string GetSettingsSelectLanguage(params object[] arguments) => Get("Settings.SelectLanguage", arguments);
        public virtual string GetSettingsSendData(params object[] arguments) => Get("Settings.SendData", arguments);
        /// <summary>
        /// The names GetSettingsServerParameters and GetSettingsServerCertificate look alike, yet
        /// their keys are Settings.Server.Parameters and Settings.ServerCertificate. A key
        /// therefore cannot be rebuilt from a member name by inserting dots at capitals; read the
        /// literal.
        /// </summary>
        public virtual string GetSettingsServerParameters(params object[] arguments) => Get("Settings.Server.Parameters", arguments);
        public virtual string GetSettingsServerCertificate(params object[] arguments) => Get("Settings.ServerCertificate", arguments);
        public virtual string GetSettingsServerSetCertificate(params object[] arguments) => Get("Settings.ServerSetCertificate", arguments);
        public virtual string GetSettingsSetupFinished(params object[] arguments) => Get("Settings.SetupFinished", arguments);
        public virtual string GetSettingsTaxOffice(params object[] arguments) => Get("Settings.TaxOffice", arguments);
        public virtual string GetSettingsTileColumnCount(params object[] arguments) => Get("Settings.TileColumnCount", arguments);
        /// <summary>
        /// All seven TileSchema keys are flat, in the form Settings.TileSchemaX, with no third
        /// segment. GetSettingsTileSchemaName therefore reads Settings.TileSchemaName.
        /// </summary>
        public virtual string GetSettingsTileSchemaCannotDelete(params object[] arguments) => Get("Settings.TileSchemaCannotDelete", arguments);
        public virtual string GetSettingsTileSchemaCannotSave(params object[] arguments) => Get("Settings.TileSchemaCannotSave", arguments);
        public virtual string GetSettingsTileSchemaDeleteConfirmation(params object[] arguments) => Get("Settings.TileSchemaDeleteConfirmation", arguments);
        public virtual string GetSettingsTileSchemaDiscardChanges(params object[] arguments) => Get("Settings.TileSchemaDiscardChanges", arguments);
        public virtual string GetSettingsTileSchemaGroupNameRequired(params object[] arguments) => Get("Settings.TileSchemaGroupNameRequired", arguments);
        public virtual string GetSettingsTileSchemaName(params object[] arguments) => Get("Settings.TileSchemaName", arguments);
        public virtual string GetSettingsTileSchemaSaved(params object[] arguments) => Get("Settings.TileSchemaSaved", arguments);
        public virtual string GetSettingsTitle(params object[] arguments) => Get("Settings.Title", arguments);
        /// <summary>
        /// Thirteen members read keys under "Settings.Upgrade.". UpToDate follows UpgradeProgram
        /// because case-insensitive comparison puts g before T.
        /// </summary>
        public virtual string GetSettingsUpgradeBackendIncompatible(params object[] arguments) => Get("Settings.Upgrade.BackendIncompatible", arguments);
        public virtual string GetSettingsUpgradeCheckCompatibility(params object[] arguments) => Get("Settings.Upgrade.CheckCompatibility", arguments);
        public virtual string GetSettingsUpgradeCheckFailed(params object[] arguments) => Get("Settings.Upgrade.CheckFailed", arguments);
        public virtual string GetSettingsUpgradeCheckingForUpdate(params object[] arguments) => Get("Settings.Upgrade.CheckingForUpdate", arguments);
        public virtual string GetSettingsUpgradeCheckingMayTakeSomeTime(params object[] arguments) => Get("Settings.Upgrade.CheckingMayTakeSomeTime", arguments);
        public virtual string GetSettingsUpgradeCompatible(params object[] arguments) => Get("Settings.Upgrade.Compatible", arguments);
        public virtual string GetSettingsUpgradeManualUpdateRequired(params object[] arguments) => Get("Settings.Upgrade.ManualUpdateRequired", arguments);
        public virtual string GetSettingsUpgradeNoUpdate(params object[] arguments) => Get("Settings.Upgrade.NoUpdate", arguments);
        public virtual string GetSettingsUpgradeServerVersion(params object[] arguments) => Get("Settings.Upgrade.ServerVersion", arguments);
        public virtual string GetSettingsUpgradeUpdateExists(params object[] arguments) => Get("Settings.Upgrade.UpdateExists", arguments);
        public virtual string GetSettingsUpgradeUpgrade(params object[] arguments) => Get("Settings.Upgrade.Upgrade", arguments);
        public virtual string GetSettingsUpgradeUpgradeProgram(params object[] arguments) => Get("Settings.Upgrade.UpgradeProgram", arguments);
        public virtual string GetSettingsUpgradeUpToDate(params object[] arguments) => Get("Settings.Upgrade.UpToDate", arguments);
        /// <summary>
        /// Version and View are flat Settings keys that end the group, after the Upgrade family.
        /// </summary>
        public virtual string GetSettingsVersion(params object[] arguments) => Get("Settings.Version", arguments);
        public virtual string GetSettingsView(params object[] arguments) => Get("Settings.View", arguments);

        /// <summary>
        /// The six Shop keys are flat. Name1 and Name2 are separate literals, so the two labels can
        /// differ.
        /// </summary>
        public virtual string GetShopAddress(params object[] arguments) => Get("Shop.Address", arguments);
        public virtual string GetShopId(params object[] arguments) => Get("Shop.Id", arguments);
        public virtual string GetShopLegalPersonId(params object[] arguments) => Get("Shop.LegalPersonId", arguments);
        public virtual string GetShopName1(params object[] arguments) => Get("Shop.Name1", arguments);
        public virtual string GetShopName2(params object[] arguments) => Get("Shop.Name2", arguments);
        public virtual string GetShopPostNumber(params object[] arguments) => Get("Shop.PostNumber", arguments);

        /// <summary>
        /// This is the one key here with no dot, so it belongs to no group and its member name
        /// matches the literal exactly.
        /// </summary>
        public virtual string GetStateNotImplemented(params object[] arguments) => Get("StateNotImplemented", arguments);

        /// <summary>
        /// Synchronization.DuringSync, Synchronization.Start and Synchronization.Title are
        /// independent keys, each read by the member of the same suffix.
        /// </summary>
        public virtual string GetSynchronizationDuringSync(params object[] arguments) => Get("Synchronization.DuringSync", arguments);
        public virtual string GetSynchronizationStart(params object[] arguments) => Get("Synchronization.Start", arguments);
        public virtual string GetSynchronizationTitle(params object[] arguments) => Get("Synchronization.Title", arguments);

        /// <summary>
        /// The Text keys Content, Id and Title each map one to one onto their members.
        /// </summary>
        public virtual string GetTextContent(params object[] arguments) => Get("Text.Content", arguments);
        public virtual string GetTextId(params object[] arguments) => Get("Text.Id", arguments);
        public virtual string GetTextTitle(params object[] arguments) => Get("Text.Title", arguments);

        /// <summary>
        /// The Update keys sit under their own "Update." prefix, separate from the Settings.Upgrade
        /// family, so text shown while downloading does not share entries with the upgrade
        /// settings.
        /// </summary>
        public virtual string GetUpdateDownloading(params object[] arguments) => Get("Update.Downloading", arguments);
        public virtual string GetUpdateTitle(params object[] arguments) => Get("Update.Title", arguments);

        /// <summary>
        /// The four VATRate keys use N, R1, R2 and S as they stand. There is one member per key and
        /// no member accepts a rate code, so a further rate needs its own literal and member.
        /// </summary>
        public virtual string GetVATRateN(params object[] arguments) => Get("VATRate.N", arguments);
        public virtual string GetVATRateR1(params object[] arguments) => Get("VATRate.R1", arguments);
        public virtual string GetVATRateR2(params object[] arguments) => Get("VATRate.R2", arguments);
        public virtual string GetVATRateS(params object[] arguments) => Get("VATRate.S", arguments);

        /// <summary>
        /// The last group, Warehouse, has two flat keys, Code and Name, each read by one member.
        /// </summary>
        public virtual string GetWarehouseCode(params object[] arguments) => Get("Warehouse.Code", arguments);
        public virtual string GetWarehouseName(params object[] arguments) => Get("Warehouse.Name", arguments);
    }
}
