/*
 * Tests ChoServiceHostInstaller as installutil would build it, against a temporary edit of
 * ChoServiceHost.exe.config in the test output folder, and runs the host in fresh folders to
 * install and uninstall. The installer takes its settings when it is constructed. That is why
 * CreateInstaller can put the shipped config back before any assertion runs.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using ChoServiceHost;
using Xunit;

namespace Tests
{
    public class ChoServiceHostInstallerTests
    {
        private static readonly string _configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChoServiceHost.exe.config");

        /// <summary>
        /// Creates the installer as installutil does, beside a config of the test's own with the
        /// given account line, then puts the shipped config back.
        /// </summary>
        private static ChoServiceHostInstaller CreateInstaller(string serviceAccountInfo)
        {
            string shipped = File.ReadAllText(_configPath);
            try
            {
                // Singleline lets the pattern span the nested ServiceAccountInfo element. The
                // whole settings element is therefore replaced by one with a fixed name, display
                // name, description and Manual start, wrapped around the given account line.
                File.WriteAllText(_configPath, Regex.Replace(shipped, "<ServiceHostInstallerSettings .*</ServiceHostInstallerSettings>", String.Format("<ServiceHostInstallerSettings serviceName=\"Tested\" serviceDisplayName=\"Tested Host\" serviceDescription=\"Hosts a test.\" serviceStartMode=\"Manual\">{0}</ServiceHostInstallerSettings>", serviceAccountInfo), RegexOptions.Singleline));
                return new ChoServiceHostInstaller();
            }
            finally
            {
                File.WriteAllText(_configPath, shipped);
            }
        }

        [Fact]
        public void InstallerTakesTheConfiguredServiceAndAccount()
        {
            // HostFolder copies its config from the test output folder, so both use the same AES
            // key, and the installer below can decrypt this cipher back to p@ss.
            string cipher = Regex.Match(new HostFolder().RunHost("-e p@ss"), "=> (\\S+)").Groups[1].Value;
            ChoServiceHostInstaller installer = CreateInstaller(String.Format("<ServiceAccountInfo serviceAccount=\"User\" userName=\"bob\" encryptedPassword=\"{0}\" />", cipher));

            ServiceProcessInstaller processInstaller = (ServiceProcessInstaller)installer.Installers[0];
            // The password arrives decrypted, so the installer passes encryptedPassword through
            // the configured key.
            Assert.Equal(new object[] { ServiceAccount.User, "bob", "p@ss" }, new object[] { processInstaller.Account, processInstaller.Username, processInstaller.Password });
            ServiceInstaller serviceInstaller = (ServiceInstaller)installer.Installers[1];
            Assert.Equal(new object[] { "Tested", "Tested Host", "Hosts a test.", ServiceStartMode.Manual }, new object[] { serviceInstaller.ServiceName, serviceInstaller.DisplayName, serviceInstaller.Description, serviceInstaller.StartType });

            processInstaller = (ServiceProcessInstaller)CreateInstaller("<ServiceAccountInfo serviceAccount=\"LocalSystem\" userName=\"bob\" encryptedPassword=\"\" />").Installers[0];
            // Under LocalSystem the user name and the empty password are dropped, and both stay
            // null.
            Assert.Equal(new object[] { ServiceAccount.LocalSystem, null, null }, new object[] { processInstaller.Account, processInstaller.Username, processInstaller.Password });
        }

        [Fact]
        public void SampleReceivesTheProcessInstallersEvents()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceInstallerLog.log");
            // Deleting the log first leaves only the lines this test causes.
            File.Delete(log);
            Installer processInstaller = CreateInstaller("<ServiceAccountInfo serviceAccount=\"LocalService\" />").Installers[0];

            string[] events = { "OnBeforeInstall", "OnAfterInstall", "OnBeforeUninstall", "OnAfterUninstall", "OnBeforeRollback", "OnAfterRollback", "OnCommitting", "OnCommitted" };
            // Each protected Installer method raises the process installer's event. The assertion
            // shows that each one reaches the sample's matching method, in this order.
            foreach (string eventName in events)
                typeof(Installer).GetMethod(eventName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(processInstaller, new object[] { new Hashtable() });

            Assert.Equal(events.Select(eventName => eventName + " (LocalService)"), File.ReadAllLines(log));
        }

        [Fact]
        public void InstallStartsTheServiceAndUninstallRemovesIt()
        {
            HostFolder host = new HostFolder();
            string config = host.FilePath("ChoServiceHost.exe.config");
            string shipped = File.ReadAllText(config);
            // ChoServiceHostSettings.ExitCode names the installutil exit code after which Install
            // mode starts the service. Setting it to 5 keeps a normal install from starting it
            // here.
            File.WriteAllText(config, shipped.Replace("exitCode=\"0\"", "exitCode=\"5\""));
            string output;
            // No net is on this PATH, so running it would fail the host. It is run from another folder.
            Assert.Equal(0, host.Run("sh", String.Format("-c \"cd / && mono {0} -i\"", host.FilePath("ChoServiceHost.exe")), null, out output));
            Assert.Contains("OnCommitted", output);

            File.WriteAllText(config, shipped);
            // Putting the stubs folder first on PATH makes the commands the host starts resolve
            // there before the system's.
            host.Environment["PATH"] = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs")) + ":" + Environment.GetEnvironmentVariable("PATH");
            Assert.Contains("OnCommitted", host.RunHost("-i"));
            host.WaitFor("ServiceLog.log", "SampleService started.");
            // StopService kills the pid held in ChoServiceHost.lock until the sample logs its
            // stop, so the uninstall below meets a stopped service.
            host.StopService("ChoServiceHost.lock");

            Assert.Contains("OnAfterUninstall", host.RunHost("-u"));
        }
    }
}
