/*
 * Marked with RunInstaller(true) so installation tools pick it up. It installs the service under
 * LocalSystem with automatic, delayed start.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace welnoTia.Milestone.Federated.Service
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// ServiceName here must equal the ServiceName set in the service class, or the installed
        /// entry will not match the running service.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.welnoTiaMilestoneFederatedServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // welnoTiaMilestoneFederatedServiceInstaller
            // 
            this.welnoTiaMilestoneFederatedServiceInstaller.DelayedAutoStart = true;
            this.welnoTiaMilestoneFederatedServiceInstaller.DisplayName = "welnoTia Milestone Federation Service";
            this.welnoTiaMilestoneFederatedServiceInstaller.ServiceName = "welnoTiaMilestoneFederationService";
            this.welnoTiaMilestoneFederatedServiceInstaller.StartType = ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.welnoTiaMilestoneFederatedServiceInstaller});

        }

        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller welnoTiaMilestoneFederatedServiceInstaller;
        private System.ComponentModel.IContainer components;

    }
}
