using System.Collections;
using System.Configuration.Install;

namespace InstallTemplatesRunner
{
    /// <summary>
    /// An example host for the InstallTemplates installer: it does a setup's part, handing the
    /// installer SourceDir, its first argument where one is given, and calling Install.
    /// </summary>
    public class Program
    {
        private static void Main(string[] args)
        {
            InstallTemplates.InstallTemplates installer = new InstallTemplates.InstallTemplates();
            installer.Context = new InstallContext();
            if (args.Length > 0)
                installer.Context.Parameters["SourceDir"] = args[0];
            installer.Install(new Hashtable());
        }
    }
}
