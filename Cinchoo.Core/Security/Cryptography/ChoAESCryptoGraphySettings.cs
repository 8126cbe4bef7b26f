using System.Xml.Linq;

namespace Cinchoo.Core.Security.Cryptography
{
    /// <summary>
    /// The AES key and vector, as Base64, from the &lt;AESCryptoSettings key="…" vector="…"/&gt;
    /// line that the host's -g switch prints.
    /// </summary>
    public class ChoAESCryptoGraphySettings
    {
        #region Constructors

        public ChoAESCryptoGraphySettings()
        {
            XElement element = ChoConfigurationReader.GetElement("AESCryptoSettings");
            Key = ChoConfigurationReader.GetValue(element, "key");
            Vector = ChoConfigurationReader.GetValue(element, "vector");
        }

        #endregion

        #region Properties

        public string Key { get; private set; }

        public string Vector { get; private set; }

        #endregion
    }
}
