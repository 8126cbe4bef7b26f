/*
 * Builds the Windows service installers from settings read at construction, so that installutil
 * run against this assembly registers the service it hosts. The constructor sets up the component
 * container and initializes the application and service discovery against this assembly's
 * location. It then fills a ServiceProcessInstaller and a ServiceInstaller from the discovered
 * installer settings. The process installer's eight install lifecycle events are each forwarded to
 * the discovered service application object when it implements IChoServiceProcessInstaller, so
 * that object can take part in install, commit, rollback and uninstall.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Configuration.Install;
using System.ServiceProcess;
using Cinchoo.Core;
using Cinchoo.Core.Security.Cryptography;
using Cinchoo.Core.ServiceHost;

namespace ChoServiceHost
{
    /// <summary>
    /// Setting the attribute to true lets installutil find and run this installer when it loads the
    /// assembly.
    /// </summary>
    [System.ComponentModel.RunInstallerAttribute(true)]
	public class ChoServiceHostInstaller : System.Configuration.Install.Installer
	{
        #region Instance Data Memebers

        /// <summary>
        /// Set in SelfInstall, and stays null when the discovered service application object does
        /// not implement the interface. Every event handler checks for null before forwarding.
        /// </summary>
        private IChoServiceProcessInstaller _serviceProcessInstallerObj = null;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created with the instance so SelfInstall can subscribe to it and configure it. The same
        /// object is passed to the forwarded callbacks as the installer argument.
        /// </summary>
        private ServiceProcessInstaller _serviceProcessInstaller = new ServiceProcessInstaller();

        #endregion

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            // The container owns any components added to it, so it is disposed only on an explicit
            // Dispose and not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Constructors

        public ChoServiceHostInstaller()
        {
            InitializeComponent();

            // Runs in the constructor, so the settings are read and both installers are added
            // before installutil calls Install or Uninstall.
            SelfInstall();
        }

        #endregion

        #region Instance Members

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        private void SelfInstall()
        {
            // Both initialize calls use this assembly's location, so configuration and service
            // discovery are resolved for the host executable.
            ChoApplication.Initialize(Assembly.GetExecutingAssembly().Location, "ServiceInstallerLog", "ServiceInstaller");
            ChoServiceDiscovery.Initialize(Assembly.GetExecutingAssembly().Location);

            ChoServiceDiscovery serviceObj = ChoServiceDiscovery.Me;

            _serviceProcessInstallerObj = serviceObj.ServiceApplicationObj as IChoServiceProcessInstaller;

            ServiceInstaller serviceInstaller = new ServiceInstaller();
            // The handlers are attached before the installer is added to Installers, so every
            // lifecycle event reaches them.
            SubscribeToEvents(_serviceProcessInstaller);
            _serviceProcessInstaller.Account = serviceObj.ServiceHostInstallerSettings.ServiceAccountInfo.ServiceAccount;
            // Only the User account gets credentials here. For any other account the username and
            // password stay unset.
            switch (_serviceProcessInstaller.Account)
            {
                case ServiceAccount.User:
                    _serviceProcessInstaller.Username = serviceObj.ServiceHostInstallerSettings.ServiceAccountInfo.UserName;
                    using (ChoAESCryptography crypto = new ChoAESCryptography())
                    {
                        // The configured password is stored encrypted and is decrypted with a
                        // default ChoAESCryptography, as the -encrypt command line option uses. A
                        // value produced by that option can therefore be placed in the settings.
                        _serviceProcessInstaller.Password = crypto.Decrypt(serviceObj.ServiceHostInstallerSettings.ServiceAccountInfo.EncryptedPassword);
                    }
                    break;
            }
            serviceInstaller.DisplayName = serviceObj.ServiceHostInstallerSettings.ServiceDisplayName;
            serviceInstaller.ServiceName = serviceObj.ServiceHostInstallerSettings.ServiceName;
            serviceInstaller.Description = serviceObj.ServiceHostInstallerSettings.ServiceDescription;
            serviceInstaller.StartType = serviceObj.ServiceHostInstallerSettings.ServiceStartMode;
            // Both installers must be in Installers for installutil to act on them. The process
            // installer supplies the account under which the service installer registers the
            // service.
            Installers.AddRange(new Installer[] { _serviceProcessInstaller, serviceInstaller });
        }

        private void SubscribeToEvents(ServiceProcessInstaller serviceProcessInstaller)
        {
            serviceProcessInstaller.AfterInstall += new InstallEventHandler(serviceProcessInstaller_AfterInstall);
            serviceProcessInstaller.AfterRollback += new InstallEventHandler(serviceProcessInstaller_AfterRollback);
            serviceProcessInstaller.AfterUninstall += new InstallEventHandler(serviceProcessInstaller_AfterUninstall);
            serviceProcessInstaller.BeforeInstall += new InstallEventHandler(serviceProcessInstaller_BeforeInstall);
            serviceProcessInstaller.BeforeRollback += new InstallEventHandler(serviceProcessInstaller_BeforeRollback);
            serviceProcessInstaller.BeforeUninstall += new InstallEventHandler(serviceProcessInstaller_BeforeUninstall);
            serviceProcessInstaller.Committed += new InstallEventHandler(serviceProcessInstaller_Committed);
            serviceProcessInstaller.Committing += new InstallEventHandler(serviceProcessInstaller_Committing);
        }

        /// <summary>
        /// Each handler below passes the call through only when a service application object
        /// implementing IChoServiceProcessInstaller was found. It hands that object the process
        /// installer and the original event arguments.
        /// </summary>
        void serviceProcessInstaller_Committing(object sender, InstallEventArgs e)
        {
            if (_serviceProcessInstallerObj != null)
                _serviceProcessInstallerObj.OnCommitting(_serviceProcessInstaller, e);
        }

        void serviceProcessInstaller_Committed(object sender, InstallEventArgs e)
        {
            if (_serviceProcessInstallerObj != null)
                _serviceProcessInstallerObj.OnCommitted(_serviceProcessInstaller, e);
        }

        void serviceProcessInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            if (_serviceProcessInstallerObj != null)
                _serviceProcessInstallerObj.OnBeforeUninstall(_serviceProcessInstaller, e);
        }

        void serviceProcessInstaller_BeforeRollback(object sender, InstallEventArgs e)
        {
            if (_serviceProcessInstallerObj != null)
                _serviceProcessInstallerObj.OnBeforeRollback(_serviceProcessInstaller, e);
        }

        void serviceProcessInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {
            if (_serviceProcessInstallerObj != null)
                _serviceProcessInstallerObj.OnBeforeInstall(_serviceProcessInstaller, e);
        }

        void serviceProcessInstaller_AfterUninstall(object sender, InstallEventArgs e)
        {
            if (_serviceProcessInstallerObj != null)
                _serviceProcessInstallerObj.OnAfterUninstall(_serviceProcessInstaller, e);
        }

        void serviceProcessInstaller_AfterRollback(object sender, InstallEventArgs e)
        {
            if (_serviceProcessInstallerObj != null)
                _serviceProcessInstallerObj.OnAfterRollback(_serviceProcessInstaller, e);
        }

        void serviceProcessInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            if (_serviceProcessInstallerObj != null)
                _serviceProcessInstallerObj.OnAfterInstall(_serviceProcessInstaller, e);
        }

        #endregion
    }
}
