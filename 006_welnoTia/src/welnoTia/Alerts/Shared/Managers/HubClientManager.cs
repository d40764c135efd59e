/*
 * Keeps one SignalR connection from the web side to its own alert hub. Initialise blocks its
 * caller while InitialiseAsync builds the connection, registers two handlers, starts it, sends
 * Login and then GetConnectedClientsAsync, and waits for the first client list. Both handlers feed
 * ConfigManager through the shared MasterManager: a full list goes to AddLoggedInClients, and each
 * status change goes to UpdateLoggedInClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using SolvaVex.Core.Constructs;
using welnoTia.Milestone.Federated.Shared.Models;

namespace welnoTia.Alerts.Shared.Managers
{
    /// <summary>
    /// The web side's own client of the alert hub: logs in as MasterClient, so the hub's status
    /// changes and the list of logged-in clients reach ConfigManager.
    /// </summary>
    public class HubClientManager
    {
        private MasterManager master;
        private HubConnection connection;
        /// <summary>
        /// Guards the check-and-set of IsInit so that concurrent callers start only one connection;
        /// later calls return at once, even while the first is still connecting.
        /// </summary>
        private object initLock = new object();
        private TaskCompletionSource<bool> clientsReceived;
        private static string ClassName = "HubClientManager";

        public bool IsInit { get; private set; }

        public HubClientManager(MasterManager _master)
        {
            this.master = _master;
        }

        /// <summary>
        /// Connects to baseUri + "alerthub". Returns once the hub has sent the logged-in clients
        /// (or after 10 s), because the pages read that list right after this call.
        /// </summary>
        public void Initialise(string baseUri)
        {
            string MethodName = "Initialise";
            try
            {
                lock (initLock)
                {
                    if (IsInit) return;
                    IsInit = true;
                }
                // Running on the thread pool keeps the awaits off any caller's synchronization
                // context. Wait gives up after 10 s without cancelling the work, and
                // InitialiseAsync catches its own errors, so its failures do not surface here.
                Task.Run(() => InitialiseAsync(baseUri)).Wait(TimeSpan.FromSeconds(10));
            }
            catch (Exception ex)
            {
                master.ClientLogger.LogError(ex, ClassName, MethodName, false);
            }
        }

        private async Task InitialiseAsync(string baseUri)
        {
            string MethodName = "InitialiseAsync";
            try
            {
                var huburi = new Uri(new Uri(baseUri), "alerthub");
                master.ClientLogger.LogEvent(LogPriority.LOW_LEVEL, "Init hub Started", "Connecting to " + huburi, ClassName, MethodName);
                // Asynchronous continuations stop the code awaiting this task from running inline
                // on the SignalR handler's thread.
                clientsReceived = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                connection = new HubConnectionBuilder().WithUrl(huburi).Build();
                // Registered before StartAsync so that the reply to GetConnectedClientsAsync
                // cannot arrive unhandled; TrySetResult makes any later lists harmless to the
                // task.
                connection.On<List<KeyValuePair<string, HubLoginObject>>>("LoggedInclientsReceiverAsync", clients =>
                {
                    master.ConfigManager.AddLoggedInClients(clients.Select(x => x.Value).ToList());
                    clientsReceived.TrySetResult(true);
                });
                connection.On<HubLoginObject>("ClientStatusChange", itm => master.ConfigManager.UpdateLoggedInClient(itm));

                await connection.StartAsync();
                await LoginAsync();
                // If no list arrives within 10 s, this throws a TimeoutException into the catch
                // below.
                await clientsReceived.Task.WaitAsync(TimeSpan.FromSeconds(10));
                master.ClientLogger.LogEvent(LogPriority.LOW_LEVEL, "hub connected to " + huburi, "", ClassName, MethodName);
            }
            catch (Exception ex)
            {
                // Clearing IsInit lets a later Initialise call try again from scratch.
                IsInit = false;
                master.ClientLogger.LogError(ex, ClassName, MethodName, false);
            }
        }

        private async Task LoginAsync()
        {
            // Login goes first, so the hub knows this connection as MasterClient before it is
            // asked for the client list.
            await connection.SendAsync("Login", new HubLoginObject() { HubClientGroup = HubClientGroup.MasterClient });
            await connection.SendAsync("GetConnectedClientsAsync");
        }
    }
}
