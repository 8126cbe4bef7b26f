using System;

namespace Cinchoo.Core.ServiceHost.Settings
{
    /// <summary>
    /// The host's settings, from &lt;ServiceHostSettings exitCode="…"/&gt;.
    /// </summary>
    public class ChoServiceHostSettings
    {
        #region Shared Data Members

        private static ChoServiceHostSettings _me = null;

        #endregion

        #region Constructors

        private ChoServiceHostSettings()
        {
            string exitCode = ChoConfigurationReader.GetValue(ChoConfigurationReader.GetElement("ServiceHostSettings"), "exitCode");
            ExitCode = exitCode == null ? 0 : Int32.Parse(exitCode);
        }

        #endregion

        #region Properties

        public static ChoServiceHostSettings Me
        {
            get { return _me ?? (_me = new ChoServiceHostSettings()); }
        }

        /// <summary>
        /// The installutil exit code after which Install mode starts the service; 0 where absent.
        /// </summary>
        public int ExitCode { get; private set; }

        #endregion
    }
}
