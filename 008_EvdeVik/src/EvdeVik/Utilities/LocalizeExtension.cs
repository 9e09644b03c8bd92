using System;
using System.Windows.Markup;
using EvdeVik.Properties;

namespace EvdeVik.Utilities
{
    /// <summary>
    /// Markupextension supports localization of texts and lists in app
    /// context where standard methods fails.
    /// usage: < object Key="{l:Localize keyname}"
    /// </summary>
    public class LocalizeExtension : MarkupExtension
    {

        /// <summary>
        /// Lets the positional form {l:Localize keyname} set Key through the one-argument
        /// constructor.
        /// </summary>
        [ConstructorArgument("key")]
        public string Key
        {
            get;
            set;
        }


        public LocalizeExtension()
        {
            this.Key = "";
        }

        public LocalizeExtension(string key)
        {
            this.Key = key;
        }

        /// <summary>
        /// Looks up the resource string for Key and then passes it through the runtime translator;
        /// a key that isn't in the resources gives a null string to Translate.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return (Translator.Translate(Resources.ResourceManager.GetString(this.Key)));
        }



    }
}
