/*
 * End-to-end tests that run ChoServiceHost.exe under mono in a fresh HostFolder and check its
 * console output, log files or event log. One test calls the private argument parser directly by
 * reflection. Parallel runs are turned off for the whole assembly, because the installer tests
 * rewrite the config in the shared output folder and read a shared log.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Cinchoo.Core.ServiceHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ChoServiceHostTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheValueBack()
        {
            HostFolder host = new HostFolder();
            // The quotes keep "pass word" as one argument. The host prints "Encrypt: <value> =>
            // <cipher>", and the cipher is taken from that line.
            string cipher = Regex.Match(host.RunHost("-e \"pass word\""), "Encrypt: pass word => (\\S+)").Groups[1].Value;

            // Decrypts with "/D" where encryption used "-e", since the switch is read in either
            // case, after / or -.
            Assert.Contains(String.Format("Decrypt: {0} => pass word", cipher), host.RunHost("/D " + cipher));
        }

        [Fact]
        public void GeneratedKeysLineEncryptsAnotherWay()
        {
            HostFolder host = new HostFolder();
            string shippedCipher = host.RunHost("-e secret");
            string output = host.RunHost("-g");
            // A 256-bit key is 32 bytes, which Base64 writes as 11 groups of 4, or 44 characters.
            // The 16-byte vector below takes 6 groups, or 24 characters.
            Assert.Matches("Key: \\S{44}", output);
            Assert.Matches("Vector: \\S{24}", output);

            string config = host.FilePath("ChoServiceHost.exe.config");
            // Swaps the config's AESCryptoSettings line for the printed one, so the next run
            // encrypts under the new key.
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "<AESCryptoSettings .*/>", Regex.Match(output, "<AESCryptoSettings .*/>").Value));
            string cipher = Regex.Match(host.RunHost("-e secret"), "=> (\\S+)").Groups[1].Value;

            Assert.DoesNotContain(cipher, shippedCipher);
            Assert.Contains("=> secret", host.RunHost("-d " + cipher));
        }

        [Fact]
        public void ConsoleModeStartsAndStopsTheSample()
        {
            HostFolder host = new HostFolder();
            // The newline stands in for the ENTER that ends Console mode.
            string output = host.RunHost("-c", Environment.NewLine);

            // The order is started, then the ENTER prompt, then stopped, because OnStop runs only
            // after the input is read.
            Assert.Matches("SampleService started\\.(.|\\n)*ENTER(.|\\n)*SampleService stopped\\.", output);
            Assert.Matches("SampleService started\\.(.|\\n)*SampleService stopped\\.", File.ReadAllText(host.FilePath("ConsoleLog.log")));
        }

        [Fact]
        public void ServiceModeRunsUnderMonoServiceUntilKilled()
        {
            HostFolder host = new HostFolder();
            string output;
            // mono-service writes the service's pid to service.lock, which StopService later
            // reads.
            Assert.Equal(0, host.Run("mono-service", String.Format("-l:{0} -n:ChoServiceHost ChoServiceHost.exe", host.FilePath("service.lock")), null, out output));
            host.WaitFor("ServiceLog.log", "SampleService started.");

            host.StopService("service.lock");
        }

        [Fact]
        public void BadArgumentsShowUsageAndInitializeNothing()
        {
            HostFolder host = new HostFolder();
            // Sends event log entries to files inside the folder, where the test can read them.
            host.Environment["MONO_EVENTLOG_TYPE"] = "local:" + host.FilePath("events");
            foreach (string arguments in new[] { "-?", "-x", "-e -x", "-e" })
                Assert.Contains("Usage :", host.RunHost(arguments));

            // No *.log file in the folder shows that the host set up no run-mode log for any of
            // these arguments.
            Assert.Empty(Directory.GetFiles(host.Dir, "*.log"));
            Assert.Contains(Directory.GetFiles(host.FilePath("events"), "*.log", SearchOption.AllDirectories), file => File.ReadAllText(file).Contains("IndexOutOfRangeException"));
        }

        [Fact]
        public void SwitchesAreReadInAnyFormAndTheLastWins()
        {
            Type program = typeof(ChoServiceHost.Program);
            MethodInfo parse = program.GetMethod("ParseCommandLineArguments", BindingFlags.Static | BindingFlags.NonPublic);
            FieldInfo runMode = program.GetField("_runMode", BindingFlags.Static | BindingFlags.NonPublic);
            Func<string, ServiceRunMode> parseMode = arguments =>
            {
                // Splitting on spaces mimics the args array, and each parse must report success
                // before _runMode is read.
                Assert.True((bool)parse.Invoke(null, new object[] { arguments.Split(' ') }));
                return (ServiceRunMode)runMode.GetValue(null);
            };

            Assert.Equal(ServiceRunMode.Console, parseMode("-CONSOLE"));
            Assert.Equal(ServiceRunMode.Console, parseMode("/c"));
            Assert.Equal(ServiceRunMode.Install, parseMode("/Install"));
            Assert.Equal(ServiceRunMode.Install, parseMode("-I"));
            Assert.Equal(ServiceRunMode.Uninstall, parseMode("-uninstall"));
            Assert.Equal(ServiceRunMode.Uninstall, parseMode("/U"));
            Assert.Equal(ServiceRunMode.GenerateKeys, parseMode("/GenerateKeys"));
            Assert.Equal(ServiceRunMode.GenerateKeys, parseMode("-g"));
            Assert.Equal(ServiceRunMode.Encrypt, parseMode("-Encrypt value"));
            Assert.Equal(ServiceRunMode.Decrypt, parseMode("/d value"));
            // With several mode switches the last one decides, so "-c -d value -i" ends in
            // Install.
            Assert.Equal(ServiceRunMode.Install, parseMode("-c -d value -i"));
            Assert.Equal(ServiceRunMode.Encrypt, parseMode("-i -e value"));
        }
    }
}
