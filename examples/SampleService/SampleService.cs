using System.ServiceProcess;
using Cinchoo.Core;

namespace SampleService
{
    /// <summary>
    /// A sample service application: ChoServiceHost.exe discovers it beside itself and runs it.
    /// </summary>
    public class SampleService : ServiceBase
    {
        #region Overrides

        protected override void OnStart(string[] args)
        {
            ChoApplication.Trace("SampleService started.");
        }

        protected override void OnStop()
        {
            ChoApplication.Trace("SampleService stopped.");
        }

        #endregion
    }
}
