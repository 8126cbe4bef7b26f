using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A new folder laid out like a build output folder, where commands run as a user runs them.
    /// </summary>
    internal class HostFolder
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Environment = new Dictionary<string, string>();

        /// <summary>
        /// Copies the named build outputs into the folder; by default those of the sample's output.
        /// </summary>
        public HostFolder(params string[] files)
        {
            Directory.CreateDirectory(Dir);
            foreach (string file in files.Length > 0 ? files : new[] { "ChoServiceHost.exe", "ChoServiceHost.exe.config", "Cinchoo.Core.dll", "SampleService.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), FilePath(file));
        }

        public string FilePath(string name)
        {
            return Path.Combine(Dir, name);
        }

        /// <summary>
        /// Runs the command in the folder with the input on its standard input, then its end.
        /// </summary>
        public int Run(string fileName, string arguments, string input, out string output)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, WorkingDirectory = Dir, RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (KeyValuePair<string, string> variable in Environment)
                startInfo.EnvironmentVariables[variable.Key] = variable.Value;
            using (Process process = Process.Start(startInfo))
            {
                process.StandardInput.Write(input ?? "");
                process.StandardInput.Close();
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public string RunHost(string arguments, string input = null)
        {
            string output;
            Assert.Equal(0, Run("mono", "ChoServiceHost.exe " + arguments, input, out output));
            return output;
        }

        /// <summary>
        /// Waits until the file holds the text. The action, where one
        /// is given, is done again each second.
        /// </summary>
        public void WaitFor(string name, string text, Action action = null)
        {
            for (int i = 0; i < 300; i++, Thread.Sleep(100))
            {
                if (action != null && i % 10 == 0)
                    action();
                if (File.Exists(FilePath(name)) && File.ReadAllText(FilePath(name)).Contains(text))
                    return;
            }
            throw new TimeoutException(String.Format("{0} does not hold '{1}'.", name, text));
        }

        /// <summary>
        /// Ends the service that mono-service runs by the pid in its lock file. mono-service misses
        /// a kill that comes right after OnStart, so the kill waits a second and is sent again until
        /// the sample stops.
        /// </summary>
        public void StopService(string lockFile)
        {
            string output;
            Thread.Sleep(1000);
            WaitFor("ServiceLog.log", "SampleService stopped.", () => Run("kill", File.ReadAllText(FilePath(lockFile)).Trim(), null, out output));
        }
    }
}
