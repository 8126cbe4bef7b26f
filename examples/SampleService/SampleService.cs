/*
 * A minimal service application that logs through ChoApplication.Trace. ChoServiceDiscovery finds
 * it as the concrete ServiceBase subclass among the DLLs beside the host and drives OnStart and
 * OnStop. Each process-installer event is traced together with the installer's account. The tests
 * look for these exact lines, so changing their text breaks them.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using Cinchoo.Core;
using Cinchoo.Core.ServiceHost;

namespace SampleService
{
    /// <summary>
    /// A sample service application: ChoServiceHost.exe discovers it beside itself and runs it, and
    /// its installer hands it the process installer's events.
    /// </summary>
    public class SampleService : ServiceBase, IChoServiceProcessInstaller
    {
        #region Overrides

        /// <summary>
        /// In Console mode ChoServiceDiscovery calls this by reflection with an empty argument
        /// array; in Service mode ServiceBase.Run starts it. The tests wait for this line in
        /// ServiceLog.log to know the service is up.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            ChoApplication.Trace("SampleService started.");
        }

        /// <summary>
        /// In Console mode this runs once ENTER has been read. StopService keeps killing the
        /// process until this line appears in ServiceLog.log.
        /// </summary>
        protected override void OnStop()
        {
            ChoApplication.Trace("SampleService stopped.");
        }

        #endregion

        #region IChoServiceProcessInstaller Members

        public void OnBeforeInstall(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e)
        {
            TraceInstallerEvent("OnBeforeInstall", serviceProcessInstaller);
        }

        public void OnAfterInstall(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e)
        {
            TraceInstallerEvent("OnAfterInstall", serviceProcessInstaller);
        }

        public void OnBeforeUninstall(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e)
        {
            TraceInstallerEvent("OnBeforeUninstall", serviceProcessInstaller);
        }

        public void OnAfterUninstall(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e)
        {
            TraceInstallerEvent("OnAfterUninstall", serviceProcessInstaller);
        }

        public void OnBeforeRollback(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e)
        {
            TraceInstallerEvent("OnBeforeRollback", serviceProcessInstaller);
        }

        public void OnAfterRollback(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e)
        {
            TraceInstallerEvent("OnAfterRollback", serviceProcessInstaller);
        }

        public void OnCommitting(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e)
        {
            TraceInstallerEvent("OnCommitting", serviceProcessInstaller);
        }

        public void OnCommitted(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e)
        {
            TraceInstallerEvent("OnCommitted", serviceProcessInstaller);
        }

        /// <summary>
        /// Writes the event's name and the account that the process installer installs under.
        /// </summary>
        private static void TraceInstallerEvent(string eventName, ServiceProcessInstaller serviceProcessInstaller)
        {
            // Account is a ServiceAccount enum and prints by its name, so a LocalService account
            // gives "OnCommitted (LocalService)", the exact line the tests compare.
            ChoApplication.Trace(String.Format("{0} ({1})", eventName, serviceProcessInstaller.Account));
        }

        #endregion
    }
}
