/*
 * Extracts four MSI packages embedded as resources into the temp folder and shows them in a modal
 * installer wizard. SetupDependencies pairs each package with a ProductSetup session built from
 * its extracted path, and uses whether the base product is installed to set each entry's Hide
 * flag. A base package is hidden once its product is installed, while its update is hidden until
 * then. The finished list goes to InstallerWizard, and the process ends when that dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Shared;

namespace System_Installer_Bootstrapper
{
    static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {


            List<InstallerObject> InstallerObjects = SetupDependencies();

            // Both rendering calls must run before the wizard form is created in RunSetup, because
            // SetCompatibleTextRenderingDefault throws once any window exists in the application.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            RunSetup(InstallerObjects);

        }

        private static void RunSetup(List<InstallerObject> InstallerObjects)
        {

            InstallerWizard frm = new InstallerWizard(InstallerObjects);
            // ShowDialog blocks until the wizard closes; Main then returns and the process exits.
            frm.ShowDialog();

        }

        /// <summary>
        /// Builds the entries in a fixed order: hub server, its update, federation service, its
        /// update. Each package is written to disk while its entry is built, so all four files
        /// exist before any UI appears.
        /// </summary>
        private static List<InstallerObject> SetupDependencies()
        {
            List<InstallerObject> InstallerObjects = new List<InstallerObject>();

            InstallerObject MilestoneXProtectHub = new InstallerObject();
            MilestoneXProtectHub.InstallerType = InstallerType.MilestoneHubServer;
            MilestoneXProtectHub.installerbytes = Properties.Resources.welnoTiaMS_Hub_Server;
            MilestoneXProtectHub.installername = "welnoTiaMS_Hub_Server.msi";
            MilestoneXProtectHub.Name = "Milestone Hub Server - " + Defaults.mainversion;
            MilestoneXProtectHub.Description = "Install the Milestone Hub Server";

            // The package must already be on disk because ProductSetup receives the file path, not
            // the bytes.
            MilestoneXProtectHub.session = new ProductSetup(WriteInstallerToTempPath(MilestoneXProtectHub.installername, MilestoneXProtectHub.installerbytes), true);
            if (MilestoneXProtectHub.session.IsCurrentlyInstalled)
            {
                MilestoneXProtectHub.Hide = true;
            } else
                MilestoneXProtectHub.Hide = false;


            InstallerObject MilestoneXProtectHubPatch = new InstallerObject();
            MilestoneXProtectHubPatch.InstallerType = InstallerType.MilestoneHubServer;
            MilestoneXProtectHubPatch.installerbytes = Properties.Resources.welnoTiaMS_Hub_Server_Patch;
            MilestoneXProtectHubPatch.installername = "welnoTiaMS_Hub_Server_Patch.msi";
            MilestoneXProtectHubPatch.Name = "Milestone Hub Server Update - " + Defaults.mainversion;
            MilestoneXProtectHubPatch.Description = "Updates the Milestone Hub Server";
            MilestoneXProtectHubPatch.session = new ProductSetup(WriteInstallerToTempPath(MilestoneXProtectHubPatch.installername, MilestoneXProtectHubPatch.installerbytes), true);
            // Visibility depends on the base product's session, not the update's own. If the base
            // is not installed, the base entry is shown and the update hidden; once it is
            // installed, the reverse holds. Exactly one of each pair is visible.
            if (!MilestoneXProtectHub.session.IsCurrentlyInstalled)
            {
                MilestoneXProtectHubPatch.Hide = true;
            } else
                MilestoneXProtectHubPatch.Hide = false;

            InstallerObject ServerService = new InstallerObject();
            ServerService.InstallerType = InstallerType.MilestoneHubService;
            ServerService.installerbytes = Properties.Resources.welnoTiaMS_FedService;
            ServerService.installername = "welnoTiaMS_FedService.msi";
            ServerService.Name = "welnoTia Federation Service - " + Defaults.mainversion;
            ServerService.Description = "Installs the windows service on the Milestone master site.";
            ServerService.Hide = false;
            ServerService.session = new ProductSetup(WriteInstallerToTempPath(ServerService.installername, ServerService.installerbytes), true);
            if(ServerService.session.IsCurrentlyInstalled)
            {
                ServerService.Hide = true;
            } else
                ServerService.Hide = false;



            InstallerObject ServerServicePatch = new InstallerObject();
            ServerServicePatch.InstallerType = InstallerType.MilestoneHubService;
            ServerServicePatch.installerbytes = Properties.Resources.welnoTiaMS_FedService_Patch;
            ServerServicePatch.installername = "welnoTiaMS_FedService_Patch.msi";
            ServerServicePatch.Name = "welnoTia Federation Service Update - " + Defaults.mainversion;
            ServerServicePatch.Description = "Updates the windows service on the Milestone master site.";
            ServerServicePatch.Hide = false;
            ServerServicePatch.session = new ProductSetup(WriteInstallerToTempPath(ServerServicePatch.installername, ServerServicePatch.installerbytes), true);
            // Same pairing rule as the hub update: the service update appears only when the
            // service itself reports as installed.
            if (!ServerService.session.IsCurrentlyInstalled)
            {
                ServerServicePatch.Hide = true;
            }
            else
                ServerServicePatch.Hide = false;



            // Insertion order puts each base entry directly before its update, and this is the
            // order the wizard receives.
            InstallerObjects.Add(MilestoneXProtectHub);
            InstallerObjects.Add(MilestoneXProtectHubPatch);
            InstallerObjects.Add(ServerService);
            InstallerObjects.Add(ServerServicePatch);

            return InstallerObjects;
        }

    

        /// <summary>
        /// Returns the full temp path of the written file for use by ProductSetup.
        /// </summary>
        static string WriteInstallerToTempPath(string installerName, byte[] installerdata)
        {

            string installerPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), installerName);
            // The file name is fixed, so a later run overwrites the copy left by an earlier one.
            System.IO.File.WriteAllBytes(installerPath, installerdata);
            return installerPath;

        }
    }
}
