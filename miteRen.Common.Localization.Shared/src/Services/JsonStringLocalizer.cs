using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Localization;
using miteRen.Common.Localization.Shared.Interfaces;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json.Nodes;

namespace miteRen.Common.Localization.Shared.Services
{
    /// <summary>
    /// Localization class responsible for returning culture phrases
    /// </summary>
    public class JsonStringLocalizer : IZenmerexStringLocalizer
    {
        /// <summary>
        /// It acts as a cache of already used files with phrases. Key is a concat of loader type name and culture code {loaderTypeName_cultureCode}
        /// </summary>
        private static readonly ConcurrentDictionary<string, Dictionary<string, object>> languagesObjects =
            new ConcurrentDictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// Holds single phrases under keys of the form "locale_{cultureId}_{key}".
        /// </summary>
        private readonly IDistributedCache _cache;

        private readonly ILocalizationLoader? _loader;

        /// <summary>
        /// Constructor without a localization loader
        /// </summary>
        public JsonStringLocalizer(IDistributedCache cache)
        {

            _cache = cache;
        }


        public JsonStringLocalizer(IDistributedCache cache, ILocalizationLoader loader)
        {
            _cache = cache;
            _loader = loader;
        }

        /// <summary>
        /// Searches localization resources for desired phrase
        /// </summary>
        /// <param name="name">phrase key</param>
        /// <returns>localized content</returns>
        public LocalizedString this[string name]
        {
            get
            {
                // get the text
                if (_loader != null && (!string.IsNullOrEmpty(_loader.BaseKey)))
                {
                    // With a BaseKey of "Sales", the name "Title" is looked up as "Sales.Title".
                    var value = GetString(_loader.BaseKey + "." + name);

                    // return the text
                    return new LocalizedString(_loader.BaseKey + "." + name, value ?? _loader.BaseKey + "." + name, resourceNotFound: value == null);
                }
                else
                {
                    // get the text
                    var value = GetString(name);

                    // return the text
                    return new LocalizedString(name, value ?? name, resourceNotFound: value == null);
                }


            }
        }

        /// <summary>
        /// Searches localization resources for desired phrase
        /// </summary>
        /// <param name="name">phrase key</param>
        /// <param name="defaultValue">default value to be returned in case desired phrase is not found</param>
        /// <param name="arguments"></param>
        /// <returns>localized content</returns>
        public LocalizedString this[string name, string defaultValue, params object[] arguments]
        {
            get
            {
                // get the text
                if (_loader != null && (!string.IsNullOrEmpty(_loader.BaseKey)))
                {
                    // A missing phrase falls back to defaultValue, but the arguments are still
                    // formatted into it.
                    var fmt = GetString(_loader.BaseKey + "." + name);                    

                    // return the text

                    return new LocalizedString(_loader.BaseKey + "." + name, string.Format(fmt ?? defaultValue, arguments), resourceNotFound: fmt == null);
                }
                else
                {
                    // get the text
                    var fmt = GetString(name);

                    // return the text

                    return new LocalizedString(name, string.Format(fmt ?? defaultValue, arguments), resourceNotFound: fmt == null);
                }

            }
        }
        /// <summary>
        /// Searches localization resources for desired phrase and uses string.Format method to format it
        /// </summary>
        /// <param name="name">phrase key</param>
        /// <param name="arguments"></param>
        /// <returns>localized content</returns>
        public LocalizedString this[string name, params object[] arguments]
        {
            // Delegates to the single-name indexer, so BaseKey is prefixed there; the result name
            // here is the unprefixed name.
            get
            {
                // get the text
                var str = this[name];
                // return the text
                return !str.ResourceNotFound ? new LocalizedString(name, string.Format(str.Value, arguments), false) : str;
            }
        }



        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        {
            if (_loader == null)
            {
                var assembly = Assembly.GetExecutingAssembly();
                string resourceName = $"miteRen.Common.Localization.Localization.{Thread.CurrentThread.CurrentUICulture.Name}.loc";

                using Stream? resource = assembly.GetManifestResourceStream(resourceName);
                if (resource != null)
                {
                    JsonNode? jsonNode = JsonNode.Parse(resource);

                    return GetAllStringsFromJsonObject(jsonNode, new List<LocalizedString>(), string.Empty);
                }
            }
            else
            {
                return GetAllStringsFromJsonObject(_loader?.ReadJson(), new List<LocalizedString>(), string.Empty);

            }
            return Array.Empty<LocalizedString>();
        }

        /// <summary>
        /// Flattens nested objects into dotted names, for example {"A":{"B":"x"}} gives "A.B"; the
        /// list is sorted by name on every level of the recursion.
        /// </summary>
        private static List<LocalizedString> GetAllStringsFromJsonObject(JsonNode? jsonNode, List<LocalizedString> list, string Key)
        {
            if (jsonNode != null)
            {
                foreach (var item in jsonNode.AsObject())
                {
                    if (item.Value != null)
                    {
                        // Only exact JsonObject nodes recurse; arrays give no phrase, as in ParseJson.
                        if (item.Value.GetType() == typeof(JsonObject))
                        {
                            var json = item.Value.AsObject();

                            if (string.IsNullOrEmpty(Key))
                                GetAllStringsFromJsonObject(json, list, item.Key ?? "");
                            else
                                GetAllStringsFromJsonObject(json, list, Key + "." + item.Key);

                        }
                        else if (item.Value is JsonValue)
                        {
                            var localizedString = new LocalizedString(string.IsNullOrEmpty(Key) ? item.Key : Key + "." + item.Key,
                                item.Value.AsValue().ToString());
                            list.Add(localizedString);
                        }
                    }
                }
            }

            var orderedList = new List<LocalizedString>();
            orderedList.AddRange(list.OrderBy(o => o.Name));

            return orderedList;
        }

        /// <summary>
        /// Gets the value of the property with the specified "key" in the localization json
        /// </summary>
        /// <param name="key">Cocatenated property names delimited by "."</param>
        /// <returns>string value of the found prop, or null if key is not found</returns>
        private string GetString(string key)
        {
            // The static cache key joins loader type name and culture, for example
            // "SalesLoader_de-DE", so loaders of different types never share parsed files.
            languagesObjects.TryGetValue(_loader?.GetType().Name + "_" + _loader?.CultureId, out var languageObject);


            if (languageObject == null)
            {
                if (_loader == null)
                {
                    var assembly = Assembly.GetExecutingAssembly();
                    string resourceName = $"miteRen.Common.Localization.Localization.{Thread.CurrentThread.CurrentUICulture.Name}.loc";

                    using Stream? resource = assembly.GetManifestResourceStream(resourceName);
                    if (resource != null)
                    {
                        string key1 = $"locale_{_loader?.CultureId}_{key}";

                        string? value1 = _cache.GetString(key1);
                        if (!string.IsNullOrEmpty(value1))
                        {
                            return value1;
                        }
                        else
                        {
                            JsonNode? jsonNode = JsonNode.Parse(resource);
                            return GetStringResult(jsonNode, key);
                        }
                    }
                }
                else
                {
                    // First use per loader and culture parses the file; GetStringResult stores it
                    // in the static dictionary.
                    return GetStringResult(_loader.ReadJson(), key);
                }

            }
            else
            {
                // Later calls walk the cached dictionary without reading the resource again.
                var value = GetValueFromJSON(key, languageObject);

                if (!string.IsNullOrEmpty(value))
                {
                    string key1 = $"locale_{_loader?.CultureId}_{key}";
                    _cache.SetString(key1, value);
                }
                return value;

            }
            return null;
        }
        private string? GetStringResult(JsonNode? jsonNode, string key)
        {
            if (jsonNode != null)
            {

                string key1 = $"locale_{_loader?.CultureId}_{key}";

                var languageObject = ParseJson(jsonNode, new Dictionary<string, object>());
                // TryAdd keeps the first parsed copy if two threads parse the same file at once.
                languagesObjects.TryAdd(_loader?.GetType().Name + "_" + _loader?.CultureId, languageObject);
                string? value = GetValueFromJSON(key, languageObject);

                if (!string.IsNullOrEmpty(value))
                {
                    _cache.SetString(key1, value);
                }
                return value;

            }
            else return null;

        }


        /// <summary>
        /// Converts given Json object to Dictionary
        /// </summary>
        /// <param name="jsonNode">json object for conversion to Dictionary</param>
        /// <param name="dictionary">accumulator for json transformation to Dictionary</param>
        /// <returns>Dictionary that represents only strings or another Dictionaries converted by this method</returns>
        private static Dictionary<string, object> ParseJson(JsonNode jsonNode, Dictionary<string, object> dictionary)
        {


            // Only an object root is read; any other root gives an empty dictionary.
            if (jsonNode.GetType() == typeof(JsonObject))
            {
                JsonObject jsonObject = jsonNode.AsObject();

                foreach (var item in jsonObject)
                {
                    if (item.Value != null && item.Key != null)
                    {
                        if (item.Value.GetType() == typeof(JsonObject) || item.Value.GetType() == typeof(JsonArray))
                        {

                            // Arrays are also passed on, but yield empty dictionaries because
                            // ParseJson reads only objects.
                            dictionary[item.Key] = ParseJson(item.Value, new Dictionary<string, object>());
                        }
                        else
                        {
                            dictionary[item.Key] = item.Value;
                        }
                    }
                }
            }


            return dictionary;
        }

        /// <summary>
        /// Finds the value as a string from json for desired propertyName
        /// </summary>
        /// <param name="propertyName">property name whose value needs to be found</param>
        /// <param name="phrasesObject">json object that contains the desired property</param>
        /// <returns>if the property is found, its value, if not, null</returns>
        private static string? GetValueFromJSON(string propertyName, Dictionary<string, object> phrasesObject)
        {
            if (propertyName == null)
                return null;

            // "A.B.C" becomes the trail ["A","B","C"]; an empty name gives [""].
            var propertyNames = propertyName.Split(".").ToList();

            string? propVal = FindValueInDictionary(phrasesObject, propertyNames);

            if (propVal == null) return null;

            return propVal;
        }

        /// <summary>
        /// Searches through dictionary for the desired phrase by its key
        /// </summary>
        /// <param name="phrasesObject">Dictionary that contains desired phrase</param>
        /// <param name="propertyTrail">Property trail that leads to the desired phrase</param>
        /// <returns>localized phrase</returns>
        private static string? FindValueInDictionary(Dictionary<string, object> phrasesObject, List<string> propertyTrail)
        {
            // The trail is consumed as it is walked, so callers must pass a list they do not
            // reuse.
            var first = propertyTrail.First();
            propertyTrail.RemoveAt(0);

            phrasesObject.TryGetValue(first, out var property);

            if (property != null)
            {
                if (propertyTrail.Count == 0)
                {
                    // A key that ends on a nested object is treated as not found.
                    if (property.GetType() != typeof(Dictionary<string, object>))
                    {
                        return property.ToString();
                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    // Walking deeper needs every middle step to be an object, since the cast
                    // assumes a dictionary.
                    Dictionary<string, object> properties = (Dictionary<string, object>)property;
                    return FindValueInDictionary(properties, propertyTrail);
                }
            }

            return null;
        }

    }
}
