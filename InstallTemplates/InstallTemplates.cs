/*
 * Runs as an installer custom action that adds a project template zip and an item template zip to
 * the per-user template folders of two IDE versions. After the base install, it copies each zip
 * from the folder passed as the SourceDir parameter into a CSharp subfolder. It does this for each
 * version whose template folder already exists under the Documents folder. It then deletes each
 * source zip it used, whether or not the copies succeeded.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;

namespace InstallTemplates
{
  [RunInstaller(true)]
  public class InstallTemplates : Installer
  {
    System.Diagnostics.Process cmdInterpreter = new System.Diagnostics.Process();

    public override void Install(System.Collections.IDictionary stateSaver)
    {
      // The base install runs first, so the file work only happens once the installer's own steps
      // have completed.
      base.Install(stateSaver);

      string projectSrcFile = null;
      string classSrcFile = null;

      try
      {
        // A missing parameter yields null here, and the first Path.Combine with it throws before
        // any copy.
        string sourceDir = Context.Parameters["SourceDir"];

        // Only versions whose template folder already exists are handled; others are skipped
        // without error.
        if (System.IO.Directory.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2008\Templates\ProjectTemplates")))
        {
          var destDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2008\Templates\ProjectTemplates\CSharp\Elnora\");
          // CreateDirectory returns quietly when the folder exists, so repeated installs don't
          // fail here.
          System.IO.Directory.CreateDirectory(destDir);

          // Storing the path here marks this zip for deletion in the finally block.
          projectSrcFile = System.IO.Path.Combine(sourceDir, "Elnora's Service Host Application Project.zip");
          var destFile = System.IO.Path.Combine(destDir, "Elnora's Service Host Application Project.zip");
          // Overwrite is true, so a reinstall replaces an earlier copy.
          System.IO.File.Copy(projectSrcFile, destFile, true);
        }
        if (System.IO.Directory.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2008\Templates\ItemTemplates")))
        {
          var destDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2008\Templates\ItemTemplates\CSharp\Elnora\");
          System.IO.Directory.CreateDirectory(destDir);

          classSrcFile = System.IO.Path.Combine(sourceDir, "Elnora's Service Host Application Class.zip");
          var destFile = System.IO.Path.Combine(destDir, "Elnora's Service Host Application Class.zip");
          System.IO.File.Copy(classSrcFile, destFile, true);
      }
      // Both versions copy from the same source zip, which works because deletion waits until
      // every copy is done.
      if (System.IO.Directory.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2005\Templates\ProjectTemplates")))
      {
          var destDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2005\Templates\ProjectTemplates\CSharp\Elnora\");
          System.IO.Directory.CreateDirectory(destDir);

          projectSrcFile = System.IO.Path.Combine(sourceDir, "Elnora's Service Host Application Project.zip");
          var destFile = System.IO.Path.Combine(destDir, "Elnora's Service Host Application Project.zip");
          System.IO.File.Copy(projectSrcFile, destFile, true);
        }
        if (System.IO.Directory.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2005\Templates\ItemTemplates")))
        {
          var destDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Visual Studio 2005\Templates\ItemTemplates\CSharp\Elnora\");
          System.IO.Directory.CreateDirectory(destDir);

          classSrcFile = System.IO.Path.Combine(sourceDir, "Elnora's Service Host Application Class.zip");
          var destFile = System.IO.Path.Combine(destDir, "Elnora's Service Host Application Class.zip");
          System.IO.File.Copy(classSrcFile, destFile, true);
        }
      }
      finally
      {
        // Delete errors are swallowed so cleanup can't replace an exception thrown by the copies.
        try
        {
          // Null means no version copied this zip, so it is left in place.
          if (!string.IsNullOrEmpty(projectSrcFile))
            System.IO.File.Delete(projectSrcFile);
          if (!string.IsNullOrEmpty(classSrcFile))
            System.IO.File.Delete(classSrcFile);
        }
        catch { }
     }
    }
  }
}
