using miteRen.Common.DTOs;
using miteRen.Common.DTOs.BranchOffice;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.Enumerations.Email;
using miteRen.Common.Models;
using System.Text.Json;
using System.Threading.Tasks;

namespace miteRen.Common.Interfaces
{
	/// <summary>
	/// Read access to store, register and cashier settings; most flags come from the loaded
	/// settings.
	/// </summary>
	public interface ICommonParametersLoader
	{
		/// <summary>
		/// Source for the default AllowsItemCopy.
		/// </summary>
		CommonParamModel CommonParameters { get; }

		/// <summary>
		/// Basic info about the computer the application is currently running on
		/// </summary>
		RegisterInfoDto? Register { get; set; }

		/// <summary>
		/// Info about the store (branchoffice) the user logged in dto
		/// </summary>
		BranchOfficeDto BranchOffice { get; }

		/// <summary>
		/// Show name2 in article tiles on the main screen (for germany mainly)
		/// </summary>
		bool ShowName2OnTiles { get; }

		/// <summary>
		/// From system parameters - allow abort synchronisation
		/// </summary>
		bool AllowSynchronizationCancellation { get; }

		/// <summary>
		/// From pos settings - show pricelist chooser on main screen
		/// </summary>
		bool ShowPricelistChooser { get; }
		/// <summary>
		/// Number of decimals used for prices.
		/// </summary>
		int PriceNumberOfDecimals { get; }

		/// <summary>
		/// From system configs - default email
		/// </summary>
		string? FinishRegisterEmailAddress { get; set; }

		/// <summary>
		/// From system configs - make cashier ask for a reason to reprint the docs
		/// </summary>
		bool AskPrintCopyReason { get; set; }

		/// <summary>
		/// From system configs - show the print choice
		/// </summary>
		bool AskPrintFormat { get; }

		/// <summary>
		/// From system configs
		/// </summary>
		bool ShortcutsAlwaysVisible { get; }

		/// <summary>
		/// From system configs - item mode - of compound items
		/// </summary>
		int CompoundItemMode { get; }

		/// <summary>
		/// From system configs - email provider - via service or mailTo
		/// </summary>
		EmailProvider EmailProvider { get; }

		/// <summary>
		/// From system configs - email signature
		/// </summary>
		string? EmailSignature { get; }

		/// <summary>
		/// From logged in KM days report settings - message content and media to print when x report runs on x day
		/// </summary>
		ReportParamModel? DefaultReports { get; }

		/// <summary>
		/// From logged in cashier permissions
		/// </summary>
		PermissionsDto? Permissions { get; }

		/// <summary>
		/// From system config - show register number text before register name on the footer
		/// </summary>
		bool ShowRegisterTextBeforeName { get; }

		/// <summary>
		/// From sysetm config - If this is true, register is in view/edit mode on registers list, else its in physical register mode
		/// </summary>
		bool AllowViewEditing { get; }

		/// <summary>
		/// Makes the payment screen pop up at the cashier's, if register == view mode
		/// </summary>
		bool IsViewEditMode { get; set; }
		/// <summary>
		/// Allows items to be inserted inline.
		/// </summary>
		bool EnableInlineItemInsert { get; set; }

		/// <summary>
		/// Hide dgDocumentLines control on barcode scan
		/// </summary>
		bool RemoveItemSearchFocusOnEnter { get; }

		/// <summary>
		/// make legal person mandatory if serial number is entered
		/// </summary>
		bool LegalPersonMandatoryWhenSerialNumberEntered { get; }

		/// <summary>
		/// Disable automatic finish/confirm of payment form in the case when we have an error while printing the document or going automatically to the sales screen
		/// </summary>
		bool DisableAutomaticPaymentFinish { get; }

		/// <summary>
		/// When set to true allow only negative quantity, otherwise default logic
		/// </summary>
		bool NegativeQuantityControl { get; }
		
		/// <summary>
		/// Show delivery note shop on removable details
		/// </summary>
		bool ShowDeliveryNoteShop { get; }

		/// <summary>
		/// Loads all the settings (regardless of session)
		/// </summary>
		Task<CommonParamModel> LoadSettings();

		/// <summary>
		/// Reload current settings (cashier's prws config/currency settings/ect..)
		/// </summary>
		Task<CommonParamModel> ReloadSettings();

		/// <summary>
		/// Load only synchronization configuration parameters
		/// </summary>
		Task LoadSynchronizationParameters();

		/// <summary>
		/// Load cachier permissions
		/// </summary>
		/// <param name="cashierId">Cashier ID</param>
		/// <returns>task</returns>
		Task<PermissionsDto> LoadPermissions(string cashierId);

		/// <summary>
		/// True when copying items from any other document type is allowed
		/// </summary>
		bool AllowsItemCopy
		{
			// Default implementation: false before settings are loaded, otherwise true if any
			// copy-from source is enabled.
			get
			{
				if (CommonParameters == null)
				{
					return false;
				}
				return CommonParameters.CopyFromConsigmentNote
					|| CommonParameters.CopyFromCustomerOrder
					|| CommonParameters.CopyFromDeliveryNote
					|| CommonParameters.CopyFromProformaInvoice
					|| CommonParameters.CopyFromWorkOrder;
			}
		}
	}
}
