/*
 * These tests check an install program that copies two template archives into template folders
 * under the user's home and then deletes them from the source folder. RunInstall builds a fresh
 * HostFolder, writes the archives with short marker text, creates the requested template folders,
 * points HOME at the fake home and runs the runner under mono. Each test then inspects the
 * resulting files.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class InstallTemplatesTests
    {
        private const string _projectArchive = "Elnora's Service Host Application Project.zip";
        private const string _classArchive = "Elnora's Service Host Application Class.zip";

        /// <summary>
        /// Runs the example host in a folder whose home holds the given template folders, with the
        /// two archives in its source folder.
        /// </summary>
        private static HostFolder RunInstall(string sourceDirArgument, out int exitCode, params string[] templateFolders)
        {
            HostFolder host = new HostFolder("InstallTemplatesRunner.exe", "InstallTemplates.dll");
            Directory.CreateDirectory(host.FilePath("source"));
            Directory.CreateDirectory(host.FilePath("home"));
            // Each archive gets distinct marker text, so the asserts can tell which file ended up
            // in which folder.
            File.WriteAllText(host.FilePath("source/" + _projectArchive), "project");
            File.WriteAllText(host.FilePath("source/" + _classArchive), "class");
            foreach (string folder in templateFolders)
                Directory.CreateDirectory(host.FilePath("home/Visual Studio " + folder));
            // Redirecting HOME makes the runner search the test's own home and not the real
            // user's.
            host.Environment["HOME"] = host.FilePath("home");
            // Mono's IO mapping makes path lookups ignore case and accept backslashes.
            host.Environment["MONO_IOMAP"] = "all";

            string output;
            exitCode = host.Run("mono", "InstallTemplatesRunner.exe " + sourceDirArgument, null, out output);
            return host;
        }

        [Fact]
        public void InstallCopiesIntoTheVisualStudio2008FoldersAndDeletesTheSources()
        {
            int exitCode;
            HostFolder host = RunInstall("source", out exitCode, "2008/Templates/ProjectTemplates", "2008/Templates/ItemTemplates");

            Assert.Equal(0, exitCode);
            Assert.Equal("project", File.ReadAllText(host.FilePath("home/Visual Studio 2008/Templates/ProjectTemplates/CSharp/Elnora/" + _projectArchive)));
            Assert.Equal("class", File.ReadAllText(host.FilePath("home/Visual Studio 2008/Templates/ItemTemplates/CSharp/Elnora/" + _classArchive)));
            // No 2005 folder was requested, so the install must not create one.
            Assert.False(Directory.Exists(host.FilePath("home/Visual Studio 2005")));
            Assert.Empty(Directory.GetFiles(host.FilePath("source")));
        }

        [Fact]
        public void InstallCopiesNothingWithoutATemplateFolderOrASourceDir()
        {
            int exitCode;
            HostFolder host = RunInstall("source", out exitCode);
            Assert.Equal(0, exitCode);
            // Without any template folder the run still exits with zero but copies nothing and
            // keeps both sources.
            Assert.Empty(Directory.GetFileSystemEntries(host.FilePath("home")));
            Assert.Equal(2, Directory.GetFiles(host.FilePath("source")).Length);

            // An empty source argument must give a non-zero exit, with nothing copied and the
            // sources kept.
            host = RunInstall("", out exitCode, "2008/Templates/ProjectTemplates");
            Assert.NotEqual(0, exitCode);
            Assert.Empty(Directory.GetFiles(host.FilePath("home"), "*", SearchOption.AllDirectories));
            Assert.Equal(2, Directory.GetFiles(host.FilePath("source")).Length);
        }
    }
}
