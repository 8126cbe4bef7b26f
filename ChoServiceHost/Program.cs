/*
 * Entry point of the service host: the command line picks a run mode, and Main dispatches on it
 * after initializing the application log and service discovery for this assembly. With no
 * arguments the host runs as a Windows service, while console mode runs it in the foreground.
 * Install and uninstall re-run this executable through installutil, which loads the installer
 * class, and a successful install then starts the service with net start. The remaining modes
 * generate AES key and vector values or encrypt or decrypt one value, writing results through the
 * application trace.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using Cinchoo.Core;
using Cinchoo.Core.ServiceHost.Settings;
using Cinchoo.Core.ServiceHost;
using Cinchoo.Core.Security.Cryptography;

namespace ChoServiceHost
{
    public class Program
    {
        #region Local Variables

        /// <summary>
        /// Defaults to Service, so an executable started without arguments, as the service control
        /// manager starts it, runs as a service.
        /// </summary>
        internal static ServiceRunMode _runMode = ServiceRunMode.Service;
        /// <summary>
        /// Holds the value that follows -encrypt or -decrypt.
        /// </summary>
        private static string _text = null;
        /// <summary>
        /// Points to installutil.exe in the running CLR's directory, so the installer runs under
        /// the same runtime as the host.
        /// </summary>
        private static readonly string _installUtilCommand = String.Format("{0}\\installutil.exe", RuntimeEnvironment.GetRuntimeDirectory());

        #endregion

        private static void Main(string[] args)
        {
            // A false result means usage was shown, so nothing is initialized and the process
            // ends.
            if (!ParseCommandLineArguments(args))
                return;

            // The log name follows the mode. For example, a run in Install mode logs under
            // "InstallLog".
            ChoApplication.Initialize(Assembly.GetExecutingAssembly().Location, String.Format("{0}Log", _runMode.ToString()));
            ChoServiceDiscovery.Initialize(Assembly.GetExecutingAssembly().Location);

            if (_runMode == ServiceRunMode.Service)
            {
                ChoServiceDiscovery.Me.Run(_runMode);
                return;
            }

            if (_runMode == ServiceRunMode.Install)
            {
                InstallService();
                return;
            }

            if (_runMode == ServiceRunMode.Uninstall)
            {
                UninstallService();
                return;
            }

            if (_runMode == ServiceRunMode.GenerateKeys)
            {
                GenerateKeys();
                return;
            }

            if (_runMode == ServiceRunMode.Encrypt)
            {
                Encrypt(_text);
                return;
            }

            if (_runMode == ServiceRunMode.Decrypt)
            {
                Decrypt(_text);
                return;
            }

            // Of the modes the parser sets, only Console reaches this call.
            ChoServiceDiscovery.Me.Run(_runMode);
        }

        private static void Decrypt(string text)
        {
            using (ChoAESCryptography crypto = new ChoAESCryptography())
            {
                string decryptedText = crypto.Decrypt(text);
                ChoApplication.Trace(String.Format("Decrypt: {0} => {1}", text, decryptedText));
            }
        }

        private static void Encrypt(string text)
        {
            using (ChoAESCryptography crypto = new ChoAESCryptography())
            {
                string encryptedText = crypto.Encrypt(text);
                ChoApplication.Trace(String.Format("Encrypt: {0} => {1}", text, encryptedText));
            }
        }

        private static bool ParseCommandLineArguments(params string[] args)
        {
            try
            {
                // With no arguments the default Service mode is kept.
                if (args == null || args.Length == 0)
                    return true;

                // Each recognized switch overwrites the mode, so with several switches the last
                // one wins. For example, "-i -c" runs in console mode.
                for (int i = 0; i < args.Length; i++)
                {
                    // Matching is case-insensitive through ToLower. Each switch accepts a dash or
                    // slash prefix and a one-letter short form.
                    if (args[i].ToLower() == "-console" || args[i].ToLower() == "/console" || args[i].ToLower() == "-c" || args[i].ToLower() == "/c")
                        _runMode = ServiceRunMode.Console;
                    else if (args[i].ToLower() == "-install" || args[i].ToLower() == "/install" || args[i].ToLower() == "-i" || args[i].ToLower() == "/i")
                        _runMode = ServiceRunMode.Install;
                    else if (args[i].ToLower() == "-uninstall" || args[i].ToLower() == "/uninstall" || args[i].ToLower() == "-u" || args[i].ToLower() == "/u")
                        _runMode = ServiceRunMode.Uninstall;
                    else if (args[i].ToLower() == "-generatekeys" || args[i].ToLower() == "/generatekeys" || args[i].ToLower() == "-g" || args[i].ToLower() == "/g")
                        _runMode = ServiceRunMode.GenerateKeys;
                    else if (args[i].ToLower() == "-encrypt" || args[i].ToLower() == "/encrypt" || args[i].ToLower() == "-e" || args[i].ToLower() == "/e")
                    {
                        _runMode = ServiceRunMode.Encrypt;
                        // The value is taken from the next argument, which the loop then skips. If
                        // there is no next argument, the index goes out of range, the exception is
                        // caught below and usage is shown. An empty value, or one that starts like
                        // a switch, also shows usage.
                        _text = args[++i];
                        if (String.IsNullOrEmpty(_text) || _text[0] == '-' || _text[0] == '/')
                            return ShowUsage();
                    }
                    else if (args[i].ToLower() == "-decrypt" || args[i].ToLower() == "/decrypt" || args[i].ToLower() == "-d" || args[i].ToLower() == "/d")
                    {
                        _runMode = ServiceRunMode.Decrypt;
                        // As with encrypt, a missing value ends in the catch below, and an empty
                        // value or one starting with a dash shows usage.
                        _text = args[++i];
                        if (String.IsNullOrEmpty(_text) || _text[0] == '-')
                            return ShowUsage();
                    }
                    else if (args[i].ToLower() == "-?" || args[i].ToLower() == "/?")
                        return ShowUsage();
                    else
                        return ShowUsage();
                }
            }
            catch (Exception ex)
            {
                // The error is written to the event log before usage is shown, so a bad command
                // line ends with false rather than an unhandled exception.
                ChoApplication.WriteEntry(ex.ToString(), EventLogEntryType.Error);
                return ShowUsage();
            }

            return true;
        }

        /// <summary>
        /// Prints the switches and waits for ENTER before returning false, which tells Main to stop
        /// without running any mode.
        /// </summary>
        private static bool ShowUsage()
        {
            Process p = Process.GetCurrentProcess();
            StringBuilder sb = new StringBuilder();
            Console.Write(Environment.NewLine);
            sb.Append("Usage :\n" + Environment.NewLine);
            sb.AppendFormat("\t{0} [-(c)onsole/-(i)nstall/-(u)ninstall/-(g)enerateKeys/-(e)ncrypt value/-(d)ecrypt value/-?] {1}", p.ProcessName, Environment.NewLine);
            sb.AppendLine(Environment.NewLine);
            sb.AppendLine("Where:");
            sb.AppendLine("\t-(i)nstall            - To install the Windows Service.");
            sb.AppendLine("\t-(u)ninstall          - To uninstall the Windows Service.");
            sb.AppendLine("\t-(c)onsole            - To run the host in Console mode.");
            sb.AppendLine("\t-(g)enerateKeys       - To generate security key/vector values for encryption.");
            sb.AppendLine("\t-(e)ncrypt value      - To encrypt and display the passed value.");
            sb.AppendLine("\t-(d)ecrypt value      - To decrypt and display the passed value.");
            Console.WriteLine(sb);

            Console.Write("Press ENTER key to exit...");
            Console.ReadLine();

            return false;
        }

        private static void GenerateKeys()
        {
            // The key and vector are traced on their own lines and then again inside a
            // ready-to-paste AESCryptoSettings configuration element.
            string key = ChoAESCryptography.GenerateEncryptionKeyString();
            string vector = ChoAESCryptography.GenerateEncryptionVectorString();
            ChoApplication.Trace(String.Format("Key: {0}", key));
            ChoApplication.Trace(String.Format("Vector: {0}", vector));

            ChoApplication.Trace(Environment.NewLine);
            ChoApplication.Trace("Please copy and paste the below Configuration Entry...");
            ChoApplication.Trace(Environment.NewLine);
            ChoApplication.Trace(String.Format(@"<AESCryptoSettings type=""Cinchoo.Core.Security.Cryptography.ChoAESCryptoGraphySettings, Cinchoo.Core"" key=""{0}"" vector=""{1}"" />", key, vector));
        }

        private static void UninstallService()
        {
            string output;
            // installutil runs with the working directory set to this program's folder, so passing
            // only the file name resolves to this executable. The /u switch makes it uninstall.
            int exitCode = ExecuteProcess(_installUtilCommand, String.Format("/u \"{0}\"", Path.GetFileName(Assembly.GetExecutingAssembly().Location)), out output);
            if (!String.IsNullOrEmpty(output))
                ChoApplication.WriteEntry(output);
            // The process ends with installutil's exit code.
            Environment.Exit(exitCode);
        }

        private static void InstallService()
        {
            string output;
            int exitCode = ExecuteProcess(_installUtilCommand, String.Format("\"{0}\"", Path.GetFileName(Assembly.GetExecutingAssembly().Location)), out output);
            if (!String.IsNullOrEmpty(output))
                ChoApplication.WriteEntry(output);

            // The installutil exit code is compared with the configured success code. Only on a
            // match is the service started with net start, quoting the configured service name.
            if (exitCode == ChoServiceHostSettings.Me.ExitCode)
            {
                exitCode = ExecuteProcess("net", String.Format("start \"{0}\"", ChoServiceDiscovery.Me.ServiceHostInstallerSettings.ServiceName), out output);
                if (exitCode != 0)
                    ChoApplication.WriteEntry("Failed to start the service. Please re-install one more time to see it failed or not.");
                if (!String.IsNullOrEmpty(output))
                    ChoApplication.WriteEntry(output);
            }

            // Exits with net's code when a start was attempted, and otherwise with installutil's
            // code.
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Runs a command without a window in this program's folder and returns its exit code.
        /// Standard output is traced rather than handed back through the out parameter.
        /// </summary>
        private static int ExecuteProcess(string fileName, string args, out string output)
        {
            output = null;
            using (Process process = new Process())
            {
                process.EnableRaisingEvents = false;
                process.StartInfo = new ProcessStartInfo();
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.Arguments = args;
                process.StartInfo.FileName = fileName;
                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                // Reading all of standard output before WaitForExit keeps the child from blocking
                // on a full output pipe.
                ChoApplication.Trace(process.StandardOutput.ReadToEnd());
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
