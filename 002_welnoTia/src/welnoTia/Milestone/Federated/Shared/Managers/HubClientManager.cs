/*
 * Keeps a SignalR connection to a hub open and relays traffic both ways. InitAsync only starts two
 * timers: one rebuilds the connection through InitHubClientAsync when it is absent or not
 * connected, the other sends a Ping. InitHubClientAsync takes the hub URL from DataManager or a
 * supplied test URL, tears down any old connection, registers the PingReceived and NewAlertMessage
 * handlers, starts the connection and logs in. Incoming alerts go as bytes to MilestoneManager,
 * and pings raise OnPingReceivedFromServer. Close() stops the timers and the connection, while
 * Close(false) drops only the connection.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Utilities;
using System;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using welnoTia.Milestone.Federated.Shared.Interfaces;
using welnoTia.Milestone.Federated.Shared.Models;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace welnoTia.Milestone.Federated.Shared.Managers {
	public class HubClientManager : IHubClientManager, IInitClose {
        /// <summary>
        /// Raised each time the hub calls PingReceived, with EventArgs.Empty.
        /// </summary>
        public event EventHandler OnPingReceivedFromServer;
		private IMasterManager master;
		private HubConnection connection;
		private ServiceEndpointObject HubUrl;
		/// <summary>
		/// Once set by a call with an explicit URL it stays true, so later timer reconnects keep
		/// using that URL instead of reloading settings.
		/// </summary>
		private bool IsTest = false;
		private static string ClassName = "HubClientManager";

		/// <summary>
		/// Each busy flag lets a tick return at once while the previous tick's handler is still
		/// awaiting, so reconnects or pings from one timer never overlap.
		/// </summary>
		private bool ConnectionTimerIsBusy;
        private TimerInstance CheckConnectionTimer;
		private bool PingTimerIsBusy;
        private TimerInstance PingTimer;
		public HubClientManager (IMasterManager _master) {   
			this.master = _master;
		}

		/// <summary>
		/// Does not connect: the first connection is made by a CheckConnectionTimer tick, since
		/// connection is still null then. Returns true even if InitTimer logged an error, because
		/// InitTimer catches its own exceptions.
		/// </summary>
		public async Task<bool> InitAsync() {
			string MethodName = "InitAsync";
			try {
				master.Logger.LogEvent (LogPriority.LOW_LEVEL, "starting..", "", ClassName, MethodName);
                
				InitTimer();
				return true;
			} catch ( Exception ex ) {
				master.Logger.LogError (ex, ClassName, MethodName, false);
			}
			return false;
		}

		public async Task<bool> InitHubClientAsync(ServiceEndpointObject _hubUrl = null) {
			string MethodName = "InitHubClientAsync";
			try {
				if(_hubUrl == null){
					HubUrl = master.DataManager.GetHubUrl(out SqliteMessage _msg);
					if(_msg.Success == false){
						master.Logger.LogError( _msg.ExMsg, "Could not retrieve Hub Url from sqlite", ClassName, MethodName, false);
						return false;
					}
				} else {					
					IsTest = true;
					HubUrl = _hubUrl;
				}
				
				// Passing false stops and discards any previous connection but keeps the timers,
				// which matters because this method is itself called from a timer tick.
				Close(false);
				master.Logger.LogEvent( LogPriority.LOW_LEVEL, "Init hub Started", "Connecting to " + HubUrl.ServerAddress, ClassName, MethodName );

				
				// While the automatic reconnect is running the state is Reconnecting, not
				// Connected, so a check tick in that window also replaces the connection.
				connection = new HubConnectionBuilder()
					.WithUrl(HubUrl.ServerAddress)
					.WithAutomaticReconnect()					
					.Build();

				// Handler names must match what the hub invokes; PingReceived carries no
				// arguments.
				connection.On("PingReceived", () => {
					PingReceivedFromServer();
				});

				// Returning the Task lets SignalR await the forwarding; exceptions inside it are
				// caught and logged by NewAlertMessage.
				connection.On<byte[]>("NewAlertMessage", (NewAlert_Compressed) => {
					return NewAlertMessage(NewAlert_Compressed);
				});

				// An automatic reconnect gets a new connection id, which the hub knows only once
				// it has logged in again.
				connection.Reconnected += (connectionId) => {
					return connection.SendAsync("Login", GetLoginObject());
				};


				await connection.StartAsync();
				master.Logger.LogEvent(LogPriority.LOW_LEVEL, "hub connected to " + HubUrl.ServerAddress, "", ClassName, MethodName);
				
				// Login is sent right after every successful start. A reconnect made by the timer
				// therefore logs in again, as does an automatic reconnect (Reconnected above).
				if(connection.State == HubConnectionState.Connected){
					HubLoginObject login = this.GetLoginObject();
					await connection.SendAsync("Login", login);
					master.Logger.LogEvent(LogPriority.LOW_LEVEL, login.HubClientGroup.ToString()+" Logged in", "", ClassName, MethodName);
					return true;
				} else {
					master.Logger.LogError( "Connection State = " + connection.State.ToString() , ClassName, MethodName, false );
				}
			} catch ( Exception ex ) {
				master.Logger.LogError (ex, ClassName, MethodName, false);				
				
			}
			return false;
		}
		/// <summary>
		/// Every login and ping identifies this client only by the WindowsService group; no other
		/// field is set here.
		/// </summary>
		private HubLoginObject GetLoginObject() {
			string MethodName = "GetLoginObject";
			HubLoginObject logObj = new HubLoginObject();
			try {
				logObj.HubClientGroup = HubClientGroup.WindowsService;
				
				
			} catch ( Exception ex ) {
				master.Logger.LogError (ex, ClassName, MethodName, false);
			}
			return logObj;
		}

        
        public async Task SendPingToServerAsync()
        {
            string MethodName = "SendPingToServerAsync";
            try
            {
                master.Logger.LogEvent(LogPriority.HIGH_LEVEL, "Sending Ping to server", "", ClassName, MethodName);
				// The state is checked before sending, and a miss is only logged; the next ping
				// tick tries again.
				if(connection != null && connection.State == HubConnectionState.Connected) {									
					HubLoginObject login = GetLoginObject();	
					await connection.SendAsync("Ping", login);
					return;
				}
				master.Logger.LogError("hub is not connected, could not send ping", "", ClassName, MethodName, false);
            }
            catch (Exception ex )
            {
                master.Logger.LogError (ex, ClassName, MethodName, false);
            }
        }

        private void PingReceivedFromServer()
        {
			string MethodName = "PingReceivedFromServer";
            try
            {
                master.Logger.LogEvent(LogPriority.HIGH_LEVEL, "Ping received from server", "", ClassName, MethodBase.GetCurrentMethod().Name);
                // Subscriber exceptions are caught here, so they are logged rather than escaping
                // the connection's handler.
                OnPingReceivedFromServer?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex )
            {
                master.Logger.LogError (ex, ClassName, MethodName, false);
            }
        }

		private async Task NewAlertMessage(byte[] newAlert_Compressed)
        {
			string MethodName = "NewAlertMessage";
            try
            {
                master.Logger.LogEvent(LogPriority.LOW_LEVEL, "New Alert Message received", "", ClassName, MethodName);
				// The payload is forwarded unchanged; this method does not decompress it.
				await master.MilestoneManager.PostMilestoneEventAsync(newAlert_Compressed);                
            }
            catch ( Exception ex )
            {
                master.Logger.LogError (ex, ex.InnerException, ClassName, MethodName, false);
            }
        }

        public async Task UpdateMilestoneLastSent()
        {
			string MethodName = "UpdateMilestoneLastSent";
            try
            {
                master.Logger.LogEvent(LogPriority.LOW_LEVEL, "Sending Update date to server", "", ClassName, MethodName);
                // Like the ping, the update is skipped with a logged error when the connection is
                // not Connected.
                if(connection != null && connection.State == HubConnectionState.Connected ) {
					await connection.SendAsync("UpdateMilestoneLastSent");
					return;
				}
				master.Logger.LogError("hub is not connected, could not send update", "", ClassName, MethodName, false);
            }
            catch (Exception ex )
            {
                master.Logger.LogError (ex, ex.InnerException, ClassName, MethodName, false);
            }
        }

		/// <summary>
		/// True also stops both timers; false keeps them so the check timer can reconnect later.
		/// connection is set to null even when stopping throws, so the next check tick sees no
		/// connection.
		/// </summary>
		public void Close(bool MasterCalledClose) {
			string MethodName = "Close";
			try {
				if(MasterCalledClose) {
					master.Logger.LogEvent (LogPriority.LOW_LEVEL, "closing..", "", ClassName, MethodName);
					CloseTimer();
				}
				if(connection != null) {
					connection.StopAsync();					
				}
			} catch ( Exception ex ) {
				master.Logger.LogError (ex, ClassName, MethodName, false);
			}
			this.connection = null;		
		}
		/// <summary>
		/// The IInitClose close: full shutdown, timers included.
		/// </summary>
		public void Close() {
			Close(true);
		}

		private void CloseTimer() {
			string MethodName = "CloseTimer";
			try {
				if(CheckConnectionTimer != null){
					CheckConnectionTimer.Stop_TimerInstance();
				}
                if (PingTimer != null)
                {
                    PingTimer.Stop_TimerInstance();
                }				
			} catch ( Exception ex ) {
				master.Logger.LogError (ex, ClassName, MethodName, false);
			}
            CheckConnectionTimer = null;
            PingTimer = null;
		}

		/// <summary>
		/// Each handler is subscribed before its timer is started. If the first constructor throws,
		/// neither timer exists and no reconnect or ping ever runs.
		/// </summary>
		private void InitTimer() {
			string MethodName = "InitTimer";
			try {
				this.CheckConnectionTimer = new TimerInstance(30000, true);
				this.CheckConnectionTimer.TimerInstance_Has_Ticked += CheckConnectionTimer_TimerInstance_Has_Ticked;
                this.CheckConnectionTimer.Start_TimerInstance(30);

                this.PingTimer = new TimerInstance(45000, true);
                this.PingTimer.TimerInstance_Has_Ticked += PingTimer_TimerInstance_Has_Ticked;
                this.PingTimer.Start_TimerInstance(45);
            } catch ( Exception ex ) {
				master.Logger.LogError (ex, ClassName, MethodName, false);
			}
		}

        /// <summary>
        /// An async void handler must catch everything itself. The flag is reset after the catch,
        /// so a failed ping does not block later ticks; the early return while busy skips that
        /// reset, leaving the running tick to clear it.
        /// </summary>
        private async void PingTimer_TimerInstance_Has_Ticked( object sender, EventArgs e )
        {
            string MethodName = "PingTimer_TimerInstance_Has_Ticked";
            try
            {
                if (PingTimerIsBusy) { return; }
                PingTimerIsBusy = true;

                await SendPingToServerAsync();                
            }
            catch ( Exception ex )
            {
                master.Logger.LogError( ex, ClassName, MethodName, false );
            }
            PingTimerIsBusy = false;
        }

		private async void CheckConnectionTimer_TimerInstance_Has_Ticked(object sender, EventArgs e){
			string MethodName = "CheckConnectionTimer_TimerInstance_Has_Ticked";
			try {
				if(ConnectionTimerIsBusy) {  return; }
				ConnectionTimerIsBusy = true;
				
				// When IsTest is set this passes the test URL it was given again. Otherwise it
				// passes null and reloads the URL from settings.
				if(connection == null || connection.State != HubConnectionState.Connected){
					if(IsTest){
						await this.InitHubClientAsync(HubUrl);
					} else {						
						await InitHubClientAsync();
					}
				}
			} catch ( Exception ex ) {
				master.Logger.LogError( ex, ClassName, MethodName, false );
			}
			ConnectionTimerIsBusy = false;
		}
	}
}
