/*
 * Shows the CommunicationManager's status messages in a read-only-style text box, newest content
 * rebuilt in full on each change. On load it draws the current list and subscribes to
 * StatusEventReceived. Each event starts at most one pending redraw on a background thread, which
 * marshals to the UI thread and rewrites the text under the manager's list lock. Closing the form
 * unsubscribes it.
 */
using SolvaVex.Core.Logger;
using SolvaVex.Core.ServiceTray.Communication;
using SolvaVex.Core.ServiceTray.WCF;
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace SolvaVex.Core.ServiceTray
{
    public partial class FStatus : Form
    {
        /// <summary>
        /// The shared manager whose list, lock and event this form reads; it is not owned or closed
        /// here.
        /// </summary>
        private CommunicationManager Comms;

        /// <summary>
        /// Coalesces bursts of status events into a single pending redraw; cleared when the redraw
        /// starts reading the list or an error occurs.
        /// </summary>
        private bool Refreshing = false;

        public FStatus(CommunicationManager _Comms)
        {
            InitializeComponent();
            
            Comms = _Comms;
        }

        private void FStatus_Load(object sender, EventArgs e)
        {
            try
            {
                // Draws the current list before subscribing, so messages that already arrived are
                // shown without waiting for a new event.
                Master_StatusEventReceived(this, null);
                Comms.StatusEventReceived += Master_StatusEventReceived;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// A fresh background thread does the Invoke, so the thread raising the event never waits
        /// on the UI thread.
        /// </summary>
        private void Master_StatusEventReceived(object sender, StatusMessage e)
        {
            try
            {
                if(!Refreshing)
                {
                    Refreshing = true;
                    new Thread(UpdateTextbox) { IsBackground = true }.Start();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        private void FStatus_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Unsubscribing keeps a closed form from receiving further redraw requests.
                Comms.StatusEventReceived -= Master_StatusEventReceived;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// Rebuilds the whole text box from the shared list while holding StatusListLock; an empty or
        /// null list leaves the text box as it is.
        /// </summary>
        private void UpdateTextbox()
        {
            try
            {
                if (txtstatus.InvokeRequired)
                {
                    txtstatus.Invoke(new Action(UpdateTextbox));
                }
                else
                {
                    // Cleared before the list is read, so an event arriving during the redraw
                    // starts another one.
                    Refreshing = false;
                    // The same lock object is used by the manager, so the list cannot change
                    // mid-redraw through code that also takes it.
                    lock(Comms.StatusListLock)
                    {
                        if (Comms.StatusMessageList != null)
                        {
                            if (Comms.StatusMessageList.Count > 0)
                            {
                                txtstatus.Clear();
                                for (int i = 0; i < Comms.StatusMessageList.Count; i++)
                                {
                                    DateTime StatusTime = Comms.StatusMessageList[i].StatusTime;
                                    // Each line reads "yyyy/MM/dd HH:mm:ss - server - status"
                                    // using the message's StatusTime.
                                    string OutputMessage = StatusTime.ToString("yyyy/MM/dd HH:mm:ss - ") + Comms.StatusMessageList[i].ServerName + " - " + Comms.StatusMessageList[i].Status;
                                    txtstatus.Text += OutputMessage + Environment.NewLine;
                                }
                                txtstatus.Refresh();
                            }
                        }
                    }        
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                // Cleared on failure so the next event can start a new redraw.
                Refreshing = false;
            }
        }
    }
}
