using System.ServiceProcess;
using System.Xml.Linq;

namespace Cinchoo.Core.ServiceHost.Settings
{
    /// <summary>
    /// The account the service runs under, from &lt;ServiceAccountInfo …/&gt;.
    /// </summary>
    public class ChoServiceAccountInfo
    {
        #region Constructors

        internal ChoServiceAccountInfo(XElement element)
        {
            ServiceAccount = ChoConfigurationReader.GetEnumValue<ServiceAccount>(element, "serviceAccount");
            UserName = ChoConfigurationReader.GetValue(element, "userName");
            EncryptedPassword = ChoConfigurationReader.GetValue(element, "encryptedPassword");
        }

        #endregion

        #region Properties

        public ServiceAccount ServiceAccount { get; private set; }

        public string UserName { get; private set; }

        /// <summary>
        /// The password as ChoAESCryptography encrypts it.
        /// </summary>
        public string EncryptedPassword { get; private set; }

        #endregion
    }
}
