/*
 * Base class for loaders that read one culture's phrases from a JSON resource embedded in the
 * subclass's own assembly. Subclasses supply the base key and the resource name prefix. The
 * culture comes from the current thread's UI culture, checked against the list configured in
 * CultureRepository.
 */
using miteRen.Common.Localization.Shared.Interfaces;
using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;

namespace miteRen.Common.Localization.Shared.Services
{
    public abstract class BaseLocalizationLoader : ILocalizationLoader
    {
        public abstract string BaseKey { get; }
        public abstract string GetResourceNamePrefix();

        public BaseLocalizationLoader()
        {
        }

        public virtual string CultureId
        {
            get
            {
                // Requires CultureRepository.Languages to be set before the first read.
                List<string> cultures = CultureRepository.GetLanguages().ToList();

                if (cultures.Contains(Thread.CurrentThread.CurrentUICulture.Name))
                {
                    return Thread.CurrentThread.CurrentUICulture.Name;
                }
                else
                {
                    // Side effect: an unlisted UI culture, e.g. de-DE, switches the whole thread
                    // to en-US.
                    Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
                    return Thread.CurrentThread.CurrentUICulture.Name;
                }
            }
        }


        public virtual JsonNode? ReadJson()
        {
            return ReadJson(CultureId ?? "");
        }
        public virtual JsonNode? ReadJson(string cultureId)
        {
            var assembly = Assembly.GetAssembly(this.GetType());

            // E.g. prefix App.Text and culture fr-FR give the name App.Text-fr-FR.loc.
            string resourceName = GetResourceNamePrefix()
              + "-" + cultureId + ".loc";

            var resourceNames = assembly?.GetManifestResourceNames();

            using Stream? resource = assembly?.GetManifestResourceStream(resourceName);
            // A missing resource yields null rather than an exception.
            if (resource != null)
            {
                return JsonNode.Parse(resource);
            }

            return null;
        }


    }
}
