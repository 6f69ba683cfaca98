using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace CruiserLocalization
{
    public static class CruiserLocalization
    {
        /// <summary>
        /// The module's strings for the current UI culture, from Languages/{culture}/{module}.xaml,
        /// or the English ones where the culture has none.
        /// </summary>
        public static ResourceDictionary Loadlanguage(string module)
        {
            try
            {
                return Load(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, module);
            }
            catch (IOException)
            {
                return Load("en", module);
            }
        }

        private static ResourceDictionary Load(string culture, string module)
        {
            Uri uri = new Uri(string.Format("/CruiserUtility;component/Languages/{0}/{1}.xaml", culture, module), UriKind.Relative);
            return (ResourceDictionary)Application.LoadComponent(uri);
        }
    }
}
