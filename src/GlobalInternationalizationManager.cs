/*
 * The language file is read once, when the static Language property is initialised, and Get
 * searches its root's Text elements by their Domain, Form and Key attributes.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Garretor.Internationalization
{
    /// <summary>
    /// The texts of the language file Languages/{Language}.xml that App.config names.
    /// </summary>
    public sealed class GlobalInternationalizationManager
    {
        public static GlobalInternationalizationManager Language { get; } = new GlobalInternationalizationManager(ConfigurationManager.AppSettings["Language"]);

        private readonly XDocument _document;

        private GlobalInternationalizationManager(string language)
        {
            this._document = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages", language + ".xml"));
        }

        public string Get(string domain, string form, string key)
        {
            // First throws InvalidOperationException when no Text element matches all three; an
            // absent attribute casts to null, so it never matches a non-null argument.
            return this._document.Root.Elements("Text").First(text =>
                (string)text.Attribute("Domain") == domain && (string)text.Attribute("Form") == form && (string)text.Attribute("Key") == key).Value;
        }
    }
}
