/*
 * Runs a SignalR hub that tracks connected clients by connection id, relays alert payloads and
 * reports client activity to a supervising group. Login and Ping register the caller in the static
 * LoggedInClients map and add it to the group named by its HubClientGroup. Later calls look up
 * that entry by Context.ConnectionId to stamp ping, alert or Milestone times, mark it Busy and
 * push it to the MasterClient group through NotifyClientStatus. Alerts are broadcast as raw bytes
 * first and only then decoded and stored through the MasterManager's ConfigManager. Disconnect
 * removes the entry and announces it as Disconnected, and errors are logged and swallowed rather
 * than rethrown.
 */
using welnoTia.Milestone.Federated.Shared.Models;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Net.Http.Headers;

namespace welnoTia.Alerts.ServerHub.Hubs
{
    public class LiveAlertHub : Hub
    {
        /// <summary>
        /// Static so the map outlives hub instances, which SignalR creates per invocation; keyed by
        /// connection id, so each connection holds at most one entry, shared by all hub methods
        /// concurrently.
        /// </summary>
        internal static ConcurrentDictionary<string, HubLoginObject> LoggedInClients = new ConcurrentDictionary<string, HubLoginObject>();

        private static string ClassName = "LiveAlertHub";
        /// <summary>
        /// Supplies the ServerLogger used by every catch block and the ConfigManager that decodes
        /// and stores alerts.
        /// </summary>
        private welnoTia.Alerts.Shared.Managers.MasterManager master;
        public LiveAlertHub(welnoTia.Alerts.Shared.Managers.MasterManager _master) {
            master = _master;
        }

        public async Task Login(HubLoginObject hubLoginObject)
        {
            string MethodName = "Login";
            try
            {
                string id = Context.ConnectionId;
                // A connection already registered, for example by an earlier Ping, is not replaced
                // and triggers no status notification, but still reaches the group join below.
                if (!LoggedInClients.Keys.Any(x => x == id))
                {
                    if (LoggedInClients.TryAdd(id, hubLoginObject))
                    {
                        // Status is set only after the add succeeds, so the MasterClient group
                        // hears Connected once per connection.
                        hubLoginObject.ClientStatus = ClientStatus.Connected;
                        await NotifyClientStatus(hubLoginObject);
                    }
                }
                // The group name is the enum member's text, e.g. HubClientGroup.Web joins group
                // "Web".
                await Groups.AddToGroupAsync(Context.ConnectionId, hubLoginObject.HubClientGroup.ToString());
                await WriteToLog("connected to hub");
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }
        }

        /// <summary>
        /// Fans an alert out to the listener groups, then decodes and stores it; any failure,
        /// including an undecodable payload, is answered to the caller only, on the method name
        /// with "_Error" appended.
        /// </summary>
        public async Task PublishNewAlertMessage(string _invokeMethodNameOnClient, Guid _messageId, byte[] _alertMessage)
        {
            string MethodName = "PublishNewAlertMessage";
            SuccessErrorModel successErrorModel = new SuccessErrorModel()
            {
                MessageId = _messageId
            };
            try
            {
                // A null payload throws here on Length and goes straight to the error reply,
                // before anything is broadcast.
                await WriteToLog("New AlertMessage Received. Deserializing.... Length = " + _alertMessage.Length);
                await UpdateLastAlertTime();
                // The bytes are forwarded before they are decoded, so recipients receive the
                // payload even when the decode below fails and the caller gets an error.
                await Clients.Groups(HubClientGroup.AIClient.ToString(), HubClientGroup.WindowsService.ToString(), HubClientGroup.Web.ToString()).SendAsync(_invokeMethodNameOnClient, _alertMessage);
                SolvaVex.Core.Constructs.welnoTiaAlert_Lite welnotiaAlert;
                if (master.ConfigManager.DecompressAndDeserializeAlert(_alertMessage, out welnotiaAlert))
                {
                    // A decode that succeeds with a null alert is neither stored nor reported as
                    // an error.
                    if (welnotiaAlert != null) master.ConfigManager.AddWelnotiaAlert(welnotiaAlert);
                }
                else throw new InvalidDataException("Alert payload could not be read");
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
                //returning error message object
                successErrorModel.HasError = true;
                successErrorModel.ex = ex;
                successErrorModel.Msg = "Msg Failed";
                successErrorModel.DateTime = DateTime.Now;
                successErrorModel.ClassName = ClassName;
                successErrorModel.MethodName = MethodName;
                try
                {
                    // E.g. _invokeMethodNameOnClient "NewAlert" sends the JSON to client method
                    // "NewAlert_Error"; the inner try keeps a failed reply from escaping the
                    // handler.
                    await Clients.Caller.SendAsync(_invokeMethodNameOnClient + "_Error", Newtonsoft.Json.JsonConvert.SerializeObject(successErrorModel));
                }
                catch (Exception ex1)
                {
                    master.ServerLogger.LogError(ex1, "Failed to return error message", ClassName, MethodName, false);
                }
            }
        }

        public async Task GetConnectedClientsAsync()
        {
            string MethodName = "GetConnectedClientsAsync";
            try
            {
                await WriteToLog("GetConnectedClientsAsync Received");
                // Sends the caller a point-in-time list of connection id and login object pairs
                // taken from the concurrent map.
                await Clients.Caller.SendAsync("LoggedInclientsReceiverAsync", LoggedInClients.ToList());


            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }
        }
        /// <summary>
        /// Acts as a lighter login: an unregistered caller is added but not marked Connected or
        /// announced; each ping then marks the entry Busy, stamps LastPingReceived, notifies
        /// MasterClient and answers "PingReceived".
        /// </summary>
        public async Task Ping(HubLoginObject hubLoginObject)
        {
            string MethodName = "Ping";
            try
            {
                string id = Context.ConnectionId;

                if (!LoggedInClients.Keys.Any(x => x == id))
                {
                    LoggedInClients.TryAdd(id, hubLoginObject);
                }
                await Groups.AddToGroupAsync(Context.ConnectionId, hubLoginObject.HubClientGroup.ToString());
                await UpdatePingTime();
                await Clients.Caller.SendAsync("PingReceived");
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }
        }
        public async Task UpdateMilestoneLastSent()
        {
            string MethodName = "UpdateMilestoneLastSent";
            try
            {
                await UpdateMilestoneActivity();
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }
        }

        private async Task NotifyClientStatus(HubLoginObject hubLoginObject)
        {
            var MethodName = "NotifyClientStatus";
            try
            {
                // Only the MasterClient group hears status changes; the whole login object is
                // sent, so it carries the latest timestamps.
                await Clients.Group(HubClientGroup.MasterClient.ToString()).SendAsync("ClientStatusChange", hubLoginObject);
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }


        }

        /// <summary>
        /// Like UpdatePingTime and UpdateLastAlertTime, does nothing when the caller has no entry,
        /// so an unregistered connection's activity is never reported.
        /// </summary>
        private async Task UpdateMilestoneActivity()
        {
            string MethodName = "UpdateMilestoneLastSent";
            try
            {
                var hlo = await GetClientObjectAsync();
                if (hlo != null)
                {
                    hlo.LastMilestoneSentTime = DateTime.Now;
                    hlo.ClientStatus = ClientStatus.Busy;
                    await NotifyClientStatus(hlo);
                }
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }


        }

        private async Task UpdatePingTime()
        {
            string MethodName = "UpdatePingTime";
            try
            {
                var hlo = await GetClientObjectAsync();
                if (hlo != null)
                {
                    hlo.ClientStatus = ClientStatus.Busy;
                    hlo.LastPingReceived = DateTime.Now;
                    await NotifyClientStatus(hlo);
                }
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }


        }

        private async Task UpdateLastAlertTime()
        {
            string MethodName = "UpdateLastAlertTime";
            try
            {
                var hlo = await GetClientObjectAsync();
                if (hlo != null)
                {
                    hlo.ClientStatus = ClientStatus.Busy;
                    hlo.LastAlertReceived = DateTime.Now;
                    await NotifyClientStatus(hlo);
                }
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }


        }

        /// <summary>
        /// Builds the log context text: a Web caller with id abc gives "Web:  (id:abc)", a
        /// MilestoneClient has its group prefix replaced by "PS:&lt;PSServerName&gt;.
        /// MS:&lt;MSServerName&gt;", and an unregistered caller gives an empty string.
        /// </summary>
        private string GetClientInfo()
        {
            string MethodName = "GetClientInfoAsync";
            string info = "";

            try
            {
                string id = Context.ConnectionId;
                if (LoggedInClients.ContainsKey(id))
                {

                    var hlo = LoggedInClients[id];
                    if (hlo != null)
                    {
                        info = hlo.HubClientGroup.ToString() + ": ";
                        if (hlo.HubClientGroup == HubClientGroup.MilestoneClient)
                        {
                            info = "PS:" + hlo.PSServerName + ". MS:" + hlo.MSServerName;
                        }
                    }
                    info += " (id:" + id + ")";
                }

            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }
            return info;
        }


        /// <summary>
        /// Returns null for an unregistered connection; an entry stored as null yields a new object
        /// that is not put back into the map, so changes made to it reach only the notification.
        /// </summary>
        private async Task<HubLoginObject> GetClientObjectAsync()
        {
            string MethodName = "GetClientObjectAsync";
            HubLoginObject hlo = null;
            try
            {
                string id = Context.ConnectionId;
                if (LoggedInClients.ContainsKey(id))
                {

                    hlo = LoggedInClients[id];
                    if (hlo == null)
                    {
                        hlo = new HubLoginObject();
                    }
                }

            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }
            return hlo;
        }

        private async Task WriteToLog(string msg)
        {
            string MethodName = "WriteToLog";

            try
            {
                // Client info is read before handing off to Task.Run, which runs the logger on the
                // thread pool while the hub method awaits it.
                var clientinfo = GetClientInfo();
                await Task.Run(() => { master.ServerLogger.LogEvent(SolvaVex.Core.Constructs.LogPriority.Normal, msg, clientinfo, ClassName, MethodName); });

            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }



        }

        public override async Task OnDisconnectedAsync(Exception? exception)
        {
            string MethodName = "OnDisconnectedAsync";
            try
            {
                string id = Context.ConnectionId;

                // Logged before removal so the client info still resolves from the map.
                await WriteToLog("Client disconnected");

                HubLoginObject? hlo = null;
                if (LoggedInClients.TryRemove(id, out hlo))
                {
                    if (hlo != null)
                    {
                        hlo.ClientStatus = ClientStatus.Disconnected;
                        await NotifyClientStatus(hlo);
                    }
                }

            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }

            // Called outside the try, so base disconnect handling runs even when cleanup fails.
            await base.OnDisconnectedAsync(exception);
        }

    }


}
