using SolvaVex.Core.Logger;
using System;
using System.Reflection;
using System.ServiceProcess;

namespace SolvaVex.Core.ServiceControl
{
    /// <summary>
    /// Program the service tray launches elevated to start or stop a service. Arguments are the
    /// service name, the timeout in milliseconds and True to start or False to stop, e.g.
    /// "svc 60000 True". Exit code 1 means done, 0 failed, 2 timed out.
    /// </summary>
    public class ControlService
    {
        public static int Main(string[] args)
        {
            try
            {
                string ServiceName = args[0];
                TimeSpan Timeout = TimeSpan.FromMilliseconds(int.Parse(args[1]));
                bool StartService = bool.Parse(args[2]);

                using (ServiceController Controller = new ServiceController(ServiceName))
                {
                    if (StartService)
                    {
                        Controller.Start();
                        Controller.WaitForStatus(ServiceControllerStatus.Running, Timeout);
                    }
                    else
                    {
                        Controller.Stop();
                        Controller.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
                    }
                }
                return 1;
            }
            catch (System.ServiceProcess.TimeoutException ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                return 2;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                return 0;
            }
        }
    }
}
