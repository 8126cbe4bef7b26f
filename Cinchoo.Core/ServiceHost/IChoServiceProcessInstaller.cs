/*
 * Lets a service application follow the host's process installer through install, uninstall,
 * rollback and commit. Each of the eight methods gets that ServiceProcessInstaller, whose Account
 * and credentials it can read, and the step's InstallEventArgs.
 */
using System.Configuration.Install;
using System.ServiceProcess;

namespace Cinchoo.Core.ServiceHost
{
    /// <summary>
    /// Implemented by a service application that wants the events of the host's process installer.
    /// </summary>
    public interface IChoServiceProcessInstaller
    {
        /// <summary>
        /// The tests expect each method to run whenever the process installer's protected method of
        /// the same name is invoked.
        /// </summary>
        void OnBeforeInstall(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e);
        void OnAfterInstall(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e);
        void OnBeforeUninstall(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e);
        void OnAfterUninstall(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e);
        void OnBeforeRollback(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e);
        void OnAfterRollback(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e);
        void OnCommitting(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e);
        void OnCommitted(ServiceProcessInstaller serviceProcessInstaller, InstallEventArgs e);
    }
}
