using System.Text.Json.Nodes;

namespace miteRen.Common.Localization.Shared.Interfaces
{
	/// <summary>
	/// This class loads resorce files as json from specified type
	/// </summary>
	public interface ILocalizationLoader
	{
		/// <summary>
		/// Base key for root properties for the phrases in json.
		/// If not null, all keys for phrases will be combined in format:
		/// BaseKey.PropertyName.PropertyName ...
		/// </summary>
		public string BaseKey { get; }

        /// <summary>
        /// Gets culture identifier of the loaded resource
        /// </summary>
        public string CultureId { get; }


        /// <summary>
        /// Gets resource as a JsonNode
        /// </summary>
        /// <returns>JsonNode representing resource file</returns>
        JsonNode? ReadJson();


        /// <summary>
        /// Reads the phrase file for the given culture instead of the current one; returns null
        /// when there is none.
        /// </summary>
        JsonNode? ReadJson(string cultureId);
    }
}
