/*
 * Reads the service's name, display name, description, start mode and account from the
 * ServiceHostInstallerSettings element, once, when the object is constructed.
 * ChoApplication.Initialize must have set ConfigFilePath before that.
 */
using System.ServiceProcess;
using System.Xml.Linq;

namespace Cinchoo.Core.ServiceHost.Settings
{
    /// <summary>
    /// How the service is installed, from &lt;ServiceHostInstallerSettings …&gt;.
    /// </summary>
    public class ChoServiceHostInstallerSettings
    {
        #region Constructors

        public ChoServiceHostInstallerSettings()
        {
            XElement element = ChoConfigurationReader.GetElement("ServiceHostInstallerSettings");
            ServiceName = ChoConfigurationReader.GetValue(element, "serviceName");
            ServiceDisplayName = ChoConfigurationReader.GetValue(element, "serviceDisplayName");
            ServiceDescription = ChoConfigurationReader.GetValue(element, "serviceDescription");
            // An absent attribute or element hands Enum.Parse a null, which throws, so
            // serviceStartMode is required. Case is ignored, so "manual" reads as Manual.
            ServiceStartMode = ChoConfigurationReader.GetEnumValue<ServiceStartMode>(element, "serviceStartMode");
            // A missing ServiceAccountInfo passes null here, but ChoServiceAccountInfo parses its
            // serviceAccount the same way and throws.
            ServiceAccountInfo = new ChoServiceAccountInfo(element == null ? null : element.Element("ServiceAccountInfo"));
        }

        #endregion

        #region Properties

        public string ServiceName { get; private set; }

        public string ServiceDisplayName { get; private set; }

        public string ServiceDescription { get; private set; }

        public ServiceStartMode ServiceStartMode { get; private set; }

        public ChoServiceAccountInfo ServiceAccountInfo { get; private set; }

        #endregion
    }
}
