using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Images;
using DevExpress.XtraEditors.Repository;

namespace Shared
{
    /// <summary>
    /// One row of the launcher: a bundled package, its install state and its log. RunInstaller
    /// reports through StatusUpdated/ProgressUpdated and sets InstallComplete when it is done.
    /// </summary>
    public class InstallerObject : INotifyPropertyChanged
    {
        string status = "";
        int progress;
        Image result;
        string logFile = "";

        public event PropertyChangedEventHandler PropertyChanged;
        public event Func<object, string, Task<string>> StatusUpdated;
        public event Func<object, int, Task<int>> ProgressUpdated;

        public InstallerType InstallerType { get; set; }
        public byte[] installerbytes { get; set; }
        public string installername { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ProductSetup session { get; set; }
        public bool Hide { get; set; }

        public bool Installing { get; set; }
        public bool InstallComplete { get; set; }
        public bool DidInstall { get; set; }

        public RepositoryItemMarqueeProgressBar progressbar { get; set; } = new RepositoryItemMarqueeProgressBar();

        public string LogFilePath { get; set; }
        public List<string> LogFileContents { get; set; } = new List<string>();

        public string Status
        {
            get { return status; }
            set { status = value; OnPropertyChanged(nameof(Status)); }
        }

        public int Progress
        {
            get { return progress; }
            set { progress = value; OnPropertyChanged(nameof(Progress)); }
        }

        public Image Result
        {
            get { return result; }
            set { result = value; OnPropertyChanged(nameof(Result)); }
        }

        /// <summary>The text of the row's log link: "Log" once there is a log to show.</summary>
        public string LogFile
        {
            get { return logFile; }
            set { logFile = value; OnPropertyChanged(nameof(LogFile)); }
        }

        /// <summary>Installs the package through Windows Installer; its verbose log becomes the row's log.</summary>
        public void RunInstaller()
        {
            InstallComplete = false;
            DidInstall = false;
            try
            {
                LogFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(installername) + ".log");
                UpdateStatus("Installing " + Name);
                UpdateProgress(10);

                int exitCode = session.Install(LogFilePath);
                LogFileContents = File.Exists(LogFilePath) ? File.ReadAllLines(LogFilePath).ToList() : new List<string>();
                UpdateProgress(90);

                // 3010: installed, a restart is needed to finish.
                DidInstall = exitCode == 0 || exitCode == 3010;
                UpdateStatus(DidInstall ? "Installed" : "Install failed: error code " + exitCode);
            }
            catch (Exception ex)
            {
                LogFileContents.Add(ex.ToString());
                UpdateStatus("Install failed: " + ex.Message);
            }
            Result = ImageResourceCache.Default.GetImage(DidInstall ? "images/actions/apply_16x16.png" : "images/actions/cancel_16x16.png");
            LogFile = "Log";
            InstallComplete = true;
        }

        /// <summary>Starts what a MIP package installs; the bundled packages here hold no MIP plug-in, so there is nothing to start.</summary>
        public void StartServicesAndApps()
        {
            Trace.WriteLine("No services or apps to start for " + Name);
        }

        void UpdateStatus(string text)
        {
            Status = text;
            StatusUpdated?.Invoke(this, text);
        }

        void UpdateProgress(int value)
        {
            Progress = value;
            ProgressUpdated?.Invoke(this, value);
        }

        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
