namespace miteRen.Common.Models.Actions
{
	/// <summary>
	/// Result of reading an input value, possibly from a barcode scanner
	/// </summary>
	public class ScannerResult
	{
		/// <summary>
		/// True when the value came from a scanner instead of typed input.
		/// </summary>
		public bool IsScanner { get; set; }

		public string Value { get; set; } = string.Empty;

		public string EANValue { get; set; } = string.Empty;
	}
}
