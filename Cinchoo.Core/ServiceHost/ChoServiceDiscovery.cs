using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Cinchoo.Core.ServiceHost.Settings;

namespace Cinchoo.Core.ServiceHost
{
    /// <summary>
    /// Finds the service application beside the host and runs it as a service or in the console.
    /// </summary>
    public class ChoServiceDiscovery
    {
        #region Shared Data Members

        private static ChoServiceDiscovery _me = null;

        #endregion

        #region Instance Data Members

        private readonly string _searchDirectory;
        private readonly ChoServiceHostInstallerSettings _serviceHostInstallerSettings;
        private readonly ServiceBase _serviceApplicationObj;

        #endregion

        #region Constructors

        private ChoServiceDiscovery(string applicationPath)
        {
            _searchDirectory = Path.GetDirectoryName(applicationPath);
            _serviceHostInstallerSettings = new ChoServiceHostInstallerSettings();
            _serviceApplicationObj = DiscoverServiceApplication(_searchDirectory);
        }

        #endregion

        #region Properties

        public static ChoServiceDiscovery Me
        {
            get { return _me; }
        }

        public ChoServiceHostInstallerSettings ServiceHostInstallerSettings
        {
            get { return _serviceHostInstallerSettings; }
        }

        /// <summary>
        /// The discovered service application, or null where there is none.
        /// </summary>
        public ServiceBase ServiceApplicationObj
        {
            get { return _serviceApplicationObj; }
        }

        #endregion

        #region Shared Members

        public static void Initialize(string applicationPath)
        {
            _me = new ChoServiceDiscovery(applicationPath);
        }

        /// <summary>
        /// Creates the first concrete ServiceBase subclass in the *.dll files of the folder, taken
        /// in the order of their names. A file that is no assembly, or whose types cannot be read,
        /// is skipped.
        /// </summary>
        private static ServiceBase DiscoverServiceApplication(string directory)
        {
            foreach (string file in Directory.GetFiles(directory, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                catch (ReflectionTypeLoadException)
                {
                    continue;
                }

                Type serviceType = types.FirstOrDefault(t => t.IsSubclassOf(typeof(ServiceBase)) && !t.IsAbstract);
                if (serviceType != null)
                    return (ServiceBase)Activator.CreateInstance(serviceType);
            }
            return null;
        }

        #endregion

        #region Instance Members

        /// <summary>
        /// Runs the service application under the configured service name: in Service mode through
        /// ServiceBase.Run, in Console mode by calling OnStart, then OnStop once ENTER is pressed.
        /// </summary>
        public void Run(ServiceRunMode runMode)
        {
            if (_serviceApplicationObj == null)
                throw new InvalidOperationException(String.Format("No service application, a concrete subclass of ServiceBase, is found in the assemblies of '{0}'.", _searchDirectory));

            _serviceApplicationObj.ServiceName = _serviceHostInstallerSettings.ServiceName;
            if (runMode == ServiceRunMode.Service)
            {
                ServiceBase.Run(_serviceApplicationObj);
                return;
            }

            InvokeServiceMethod("OnStart", new object[] { new string[0] });
            ChoApplication.Trace(String.Format("{0} is running in {1} mode. Press ENTER to stop it...", _serviceApplicationObj.ServiceName, runMode));
            Console.ReadLine();
            InvokeServiceMethod("OnStop", new object[0]);
        }

        private void InvokeServiceMethod(string methodName, object[] args)
        {
            typeof(ServiceBase).GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_serviceApplicationObj, args);
        }

        #endregion
    }
}
