/*
 * Routes UI strings through one translation callback held by a lazily created singleton. Until
 * SetTranslationCallback supplies a delegate, Translate returns its input unchanged.
 */
using System.Text;
using System;

namespace EvdeVik.Utilities
{
    public class Translator
    {
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Auto)]

        public delegate void TranslatorDelegate(string data, StringBuilder result, Int32 capcity);
        TranslatorDelegate TranslateString;

        private static readonly Lazy<Translator> lazyInstance = new Lazy<Translator>(
            () => new Translator());

        public static Translator Instance
        {
            get { return lazyInstance.Value; }
        }

        public static void SetTranslationCallback(TranslatorDelegate del)
        {
            Instance.TranslateString = del;
        }

        public static String Translate(String value)
        {
            // quick out
            if (Instance.TranslateString == null)
                return value;

            // Ampersands are checked before the marker is prefixed. If the input had none, any in
            // the result are stripped at the end.
            var hasAmpersands = value.Contains("&");
            if (value.IndexOf("(*v*)") != 0)
                value = "(*v*)" + value;

            // The buffer starts out holding the prefixed input, with the same 1024 capacity that
            // is passed to the callback.
            StringBuilder result = new StringBuilder(value, 1024);
            Instance.TranslateString(value, result, 1024);
            value = result.ToString();
            if (!hasAmpersands)
                value = value.Replace("&", "");
            return value;
        }
        
        
    }
}
