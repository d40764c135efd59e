using System;
using System.Windows.Forms;
using welnoTia.Milestone.Federated.App.Managers;

namespace welnoTia.Milestone.Federated.App
{
    static class Program
    {
        /// <summary>
        /// The tray app runs as an application context: it has no main window, only its notify icon.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MasterManager_Tray());
        }
    }
}
