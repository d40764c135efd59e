/*
 * Settings dialog for the tray app. On load it fills the fields from the stored video-host login
 * and hub endpoint, and the two test buttons try the values as typed without saving them. Save
 * writes both values as JSON settings, then sends the service its restart command. Each handler
 * catches its own exceptions, logs them through the master's logger and shows the message in red
 * on the matching result label.
 */
using Newtonsoft.Json;
using SolvaVex.Core.Constructs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using welnoTia.Milestone.Federated.App.Managers;
using welnoTia.Milestone.Federated.Shared.Models;

namespace welnoTia.Milestone.Federated.App.Forms
{
    /// <summary>
    /// Shows and edits the stored video-host login and hub endpoint, tests both, saves them and asks
    /// the service to restart its manager so it picks them up.
    /// </summary>
    public partial class F_Settings : Form
    {
        /// <summary>
        /// Gives this form the data, video-host, hub-client and service managers and the logger; it
        /// is set once in the constructor.
        /// </summary>
        private MasterManager_Tray master;

        public F_Settings(MasterManager_Tray _master)
        {
            InitializeComponent();

            master = _master;
        }

        /// <summary>
        /// If the settings read fails, the fields keep their designer defaults (empty, Basic
        /// selected) and the error appears beside the Save button.
        /// </summary>
        private void F_Settings_Load(object sender, EventArgs e)
        {
            try
            {
                MilestoneLoginObject login = master.DataManager.GetMilestoneLoginObject(out SqliteMessage _msg);
                if (!_msg.Success)
                {
                    ShowResult(lblSaveResult, false, "Could not read the settings: " + _msg.ExMsg);
                    return;
                }
                ServiceEndpointObject hub = master.DataManager.GetHubUrl(out _msg);

                txtServerAddress.Text = login.ServerAddress;
                // Both radio buttons are set explicitly so that the checked one matches the stored
                // flag.
                rbADAuth.Checked = login.ADUserAuth;
                rbBasicAuth.Checked = !login.ADUserAuth;
                txtUserName.Text = login.UserName;
                txtPassword.Text = login.Password;
                txtHubAddress.Text = hub.ServerAddress;
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                ShowResult(lblSaveResult, false, ex.Message);
            }
        }

        /// <summary>
        /// Builds the login from the current fields without saving it; only the address is trimmed,
        /// while user name and password stay exactly as typed.
        /// </summary>
        private MilestoneLoginObject GetLoginFromForm()
        {
            return new MilestoneLoginObject
            {
                ServerAddress = txtServerAddress.Text.Trim(),
                ADUserAuth = rbADAuth.Checked,
                UserName = txtUserName.Text,
                Password = txtPassword.Text
            };
        }

        private ServiceEndpointObject GetHubFromForm()
        {
            return new ServiceEndpointObject { ServerAddress = txtHubAddress.Text.Trim() };
        }

        /// <summary>
        /// Green for success and dark red for failure; all three result labels use this.
        /// </summary>
        private void ShowResult(Label label, bool success, string text)
        {
            label.ForeColor = success ? Color.DarkGreen : Color.Firebrick;
            label.Text = text;
        }

        /// <summary>
        /// Runs synchronously on the UI thread, so the form stops responding until the login
        /// attempt returns, and the wait cursor shows this. The cursor is reset after the try
        /// block, so it comes back on both the success and the failure path.
        /// </summary>
        private void btnTestMilestone_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                bool success = master.MilestoneManager.LoginMilestone(out SqliteMessage _msg, GetLoginFromForm());
                ShowResult(lblMilestoneResult, success, (success ? "Login succeeded: " : "Login failed: ") + _msg.ExMsg);
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                ShowResult(lblMilestoneResult, false, "Login failed: " + ex.Message);
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The async handler keeps the form responsive while it connects. The button is disabled so
        /// a second test cannot start before this one ends, and it is enabled again after either
        /// outcome.
        /// </summary>
        private async void btnTestHub_Click(object sender, EventArgs e)
        {
            try
            {
                btnTestHub.Enabled = false;
                ShowResult(lblHubResult, true, "Connecting..");
                bool success = await master.HubClientManager.InitHubClientAsync(GetHubFromForm());
                // The test connection is dropped again; the service keeps its own.
                master.HubClientManager.Close();
                ShowResult(lblHubResult, success, success ? "The hub answered" : "The hub did not answer (details in the log)");
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                ShowResult(lblHubResult, false, ex.Message);
            }
            btnTestHub.Enabled = true;
        }

        /// <summary>
        /// Stores the login and the hub endpoint as two settings rows, each value being the JSON of
        /// the object built from the current fields.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                List<SettingsDbObject> settings = new List<SettingsDbObject>
                {
                    new SettingsDbObject
                    {
                        SettingId = Defaults.MilestoneLoginSetting_Id,
                        SettingName = Defaults.MilestoneLoginSetting_Name,
                        SettingValue = JsonConvert.SerializeObject(GetLoginFromForm())
                    },
                    new SettingsDbObject
                    {
                        SettingId = Defaults.ServerEndpointSetting_Id,
                        SettingName = Defaults.ServerEndpointSetting_Name,
                        SettingValue = JsonConvert.SerializeObject(GetHubFromForm())
                    }
                };

                // Only a successful save sends the restart command; if the save fails, the service
                // keeps running with its old settings.
                if (master.DataManager.UpdateSetting(settings, out SqliteMessage _msg))
                {
                    // The service reads its settings when its manager starts.
                    master.ServiceManager.ExecuteOnService(ServiceCustomCommands.RestartMaster);
                    ShowResult(lblSaveResult, true, "Settings saved, the service was asked to restart");
                }
                else
                {
                    ShowResult(lblSaveResult, false, "Could not save the settings: " + _msg.ExMsg);
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                ShowResult(lblSaveResult, false, ex.Message);
            }
        }

        /// <summary>
        /// This is also reached by pressing Escape, because the form's CancelButton is this button.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
