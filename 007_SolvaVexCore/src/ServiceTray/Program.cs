using System;

namespace SolvaVex.Core.ServiceTray
{
   

    /// <summary>
    /// Entry point is empty; the tray context is not started from here.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            
        }

        
    }
}
