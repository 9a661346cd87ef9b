/*
 * Typed wrapper that builds its inner localizer through the factory from the loader type parameter
 * and forwards every lookup to it. Each indexer rejects a null name before forwarding, so the
 * inner localizer never receives one. The indexer that takes a default also rejects a null
 * default. The constructor with cultureId passes the culture through the factory to the loader's
 * constructor.
 */
using miteRen.Common.Localization.Shared.Interfaces;
using Microsoft.Extensions.Localization;

namespace miteRen.Common.Localization.Shared.Services
{
    /// <summary>
    /// SampleClass which makes the JsonStringLocalizer tick.
    /// </summary>
    public class JsonStringLocalizer<TResourceSource> : IZenmerexStringLocalizer<TResourceSource>
        where TResourceSource : ILocalizationLoader
    {

        private readonly IZenmerexStringLocalizer _localizer;
        public JsonStringLocalizer(IZenmerexStringLocalizerFactory factory)
        {
            ArgumentNullException.ThrowIfNull(factory, nameof(factory));

            // With JsonStringLocalizerFactory, the loader is built from the parameters last passed
            // to SetParams.
            _localizer = factory.Create(typeof(TResourceSource));
        }

        public JsonStringLocalizer(IZenmerexStringLocalizerFactory factory, string cultureId)
        {
            ArgumentNullException.ThrowIfNull(factory, nameof(factory));
            // With JsonStringLocalizerFactory, TResourceSource then needs a constructor taking the
            // culture string.
            _localizer = factory.Create(typeof(TResourceSource), cultureId);
        }

        public virtual LocalizedString this[string name]
        {
            get
            {
                return name != null ? _localizer[name] : throw new ArgumentNullException(nameof(name));
            }
        }




        public virtual LocalizedString this[string name, params object[] arguments]
        {
            get
            {
                if (name == null)
                {
                    throw new ArgumentNullException(nameof(name));
                }

                // With the inner JsonStringLocalizer, arguments are applied through string.Format
                // only when the phrase is found; a missing key comes back unformatted.
                return _localizer[name, arguments];
            }
        }

        public LocalizedString this[string name, string defaultValue, params object[] arguments]
        {
            get
            {
                ArgumentNullException.ThrowIfNull(name, nameof(name));
                if (defaultValue == null)
                {
                    throw new ArgumentNullException(nameof(defaultValue), "Default value cannot be null!");
                }

                // When the key is missing, the default acts as the format string, e.g. default "Hi
                // {0}" with argument "Ann" gives "Hi Ann".
                return _localizer[name, defaultValue, arguments];
            }
        }
        /// <inheritdoc />
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => _localizer.GetAllStrings(includeParentCultures);
    }
}
