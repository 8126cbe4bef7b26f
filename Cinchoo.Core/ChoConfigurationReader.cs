using System;
using System.Xml.Linq;

namespace Cinchoo.Core
{
    /// <summary>
    /// Reads the settings elements that stand directly under &lt;configuration&gt; of the
    /// application's configuration file.
    /// </summary>
    internal static class ChoConfigurationReader
    {
        /// <summary>
        /// Returns the named element under &lt;configuration&gt;, or null where it is absent.
        /// </summary>
        public static XElement GetElement(string name)
        {
            return XDocument.Load(ChoApplication.ConfigFilePath).Root.Element(name);
        }

        /// <summary>
        /// Returns the attribute's value, or null where the element or the attribute is absent.
        /// </summary>
        public static string GetValue(XElement element, string attributeName)
        {
            return element == null ? null : (string)element.Attribute(attributeName);
        }

        public static T GetEnumValue<T>(XElement element, string attributeName)
        {
            return (T)Enum.Parse(typeof(T), GetValue(element, attributeName), true);
        }
    }
}
