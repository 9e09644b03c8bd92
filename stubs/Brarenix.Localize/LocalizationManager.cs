// Stand-in for the maker's localisation library Brarenix.Localize (not served). Written from its callers in
// 001 FileShuffler and 002 ClipArtViewer: texts come marked "(*v*)"; the text for the language is taken from
// the ResourceManager handed to Initialize (the entry whose neutral value is the text), else the text without
// its marker. A host may set a Localizer that translates what the resources do not hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace Brarenix.Localize
{
    /// <summary>What a host hands LocalizationManager to translate texts (002's loader base).</summary>
    public interface ILocalizer
    {
        string LocalizeString(string text);
    }

    public class LocalizationManager : IDisposable
    {
        private const string Marker = "(*v*)";
        private static readonly LocalizationManager instance = new LocalizationManager();
        public static LocalizationManager Instance { get { return instance; } }

        public ILocalizer Localizer { get; set; }
        private ResourceManager resources;
        private CultureInfo culture = CultureInfo.InvariantCulture;
        private Dictionary<string, string> keyByText = new Dictionary<string, string>();

        public static string Localize(string text) { return Instance.LocalizeString(text); }

        /// <summary>lang: "en", "de", or the host's "enX" form (its first two letters name the language).</summary>
        public void Initialize(string lang, string app, ResourceManager resourceManager)
        {
            resources = resourceManager;
            culture = CultureInfo.InvariantCulture;
            if (!string.IsNullOrEmpty(lang) && lang.Length >= 2)
                try { culture = CultureInfo.GetCultureInfo(lang.Substring(0, 2)); } catch (CultureNotFoundException) { }
            keyByText = new Dictionary<string, string>();
            var neutral = resourceManager?.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            if (neutral == null) return;
            foreach (DictionaryEntry e in neutral)
                if (e.Value is string s && !keyByText.ContainsKey(s)) keyByText[s] = (string)e.Key;
        }

        public string LocalizeString(string text)
        {
            if (text == null) return null;
            string plain = text.StartsWith(Marker) ? text.Substring(Marker.Length) : text;
            string key;
            if (resources != null && keyByText.TryGetValue(plain, out key))
                return resources.GetString(key, culture) ?? plain;
            return Localizer != null ? Localizer.LocalizeString(plain) : plain;
        }

        public void Dispose()
        {
            resources = null;
            keyByText = new Dictionary<string, string>();
        }
    }
}
