using miteRen.Common.Localization.Shared.Interfaces;

namespace miteRen.Common.Localization.Shared.Services
{
    /// <summary>
    /// Factory class for creating JsonStringLocalizers
    /// </summary>
    public class JsonStringLocalizerFactory : IZenmerexStringLocalizerFactory
    {
        /// <summary>
        /// Additional params for localization source contructor, mostly lang (but not needed at all)
        /// </summary>

        private object[] createParams;

        /// <summary>
        /// Passed to every localizer this factory creates.
        /// </summary>
        private readonly Microsoft.Extensions.Caching.Distributed.IDistributedCache _cache;

        public JsonStringLocalizerFactory(Microsoft.Extensions.Caching.Distributed.IDistributedCache cache)
        {
            _cache = cache;
            // With null parameters, Create(Type) needs a parameterless constructor on the loader
            // type unless SetParams is called first.
            createParams = null;


        }
        public IZenmerexStringLocalizer Create(Type resourceSource)
        {
            // Only types that implement ILocalizationLoader directly or through a base class are
            // accepted; anything else throws.
            var implementedInterface = resourceSource.GetInterfaces().Contains(typeof(ILocalizationLoader));
            if (implementedInterface)
            {
                // Uses whatever SetParams last set, so the loader type needs a constructor
                // matching those arguments.
                var obj = Activator.CreateInstance(resourceSource, createParams);
                var loader = obj as ILocalizationLoader;
                return new JsonStringLocalizer(_cache, loader!);
            }
            else
            {
                throw new ArgumentException("Inferred type must implement ILocalizationLoader");
            }
        }

        /// <summary>
        /// baseName and location are ignored; the localizer gets no loader.
        /// </summary>
        public IZenmerexStringLocalizer Create(string baseName, string location)
        {
            return new JsonStringLocalizer(_cache);
        }

        /// <summary>
        /// Creates a new instance of Localization class
        /// </summary>
        /// <param name="resourceSource">type of class that contains <see cref="ILocalizationLoader.ReadJson()"/> method for json file traversal</param>
        /// <param name="cultureCode">culture code</param>
        /// <returns>new instance of <see cref="JsonStringLocalizer"/></returns>
        public IZenmerexStringLocalizer Create(Type resourceSource, string cultureCode)
        {
            var implementedInterface = resourceSource.GetInterfaces().Contains(typeof(ILocalizationLoader));
            if (implementedInterface)
            {
                // The loader type must have a constructor taking one string culture code, or the
                // call throws.
                var obj = Activator.CreateInstance(resourceSource, new object[] { cultureCode });
                var loader = obj as ILocalizationLoader;
                return new JsonStringLocalizer(_cache, loader!);
            }
            else
            {
                throw new ArgumentException("Inferred type must implement ILocalizationLoader");
            }
        }

        public object[] GetParams()
        {
            return createParams;
        }

        /// <param name="args"> parameters which are needed for local resource file instantiation</param>
        public void SetParams(params object[] args)
        {
            // Shared by every later Create(Type) call on this factory.
            createParams = args;
        }
    }
}
