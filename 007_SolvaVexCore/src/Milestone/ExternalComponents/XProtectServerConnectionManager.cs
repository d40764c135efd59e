/*
 * Keeps logins to one or more XProtect servers alive. Constructing the manager initializes the SDK
 * environment and removes any servers already registered with it. LoginToServer builds credentials
 * and logs in an XProtectServer; on success it adds the server to UsedServers and starts a single
 * background thread. That thread waits about a minute, then checks every server in passes about
 * two minutes apart, logging out and back in any server that reports not logged in or not
 * connected, and it raises ConnectionChanged around each attempt. Close sets a flag the thread
 * polls every second, closes the servers, waits for the thread and un-initializes the SDK.
 */
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Login;


namespace SolvaVex.Core.Milestone.ExternalComponents
{
    public class XProtectServerConnectionManager
    {
        /// <summary>
        /// Scheme names indexed by the integer value of AuthorizationType in LoginToServer, so this
        /// array's order must follow that enum. A value outside 0 to 2 throws, and LoginToServer
        /// returns false.
        /// </summary>
        public string[] AuthItems = { "Basic", "Negotiate", "Negotiate" };
        /// <summary>
        /// Only servers whose first login succeeded are added, so a server that failed its first
        /// login is never retried by the check thread.
        /// </summary>
        public List<XProtectServer> UsedServers = new List<XProtectServer>();
        /// <summary>
        /// Set only by Close; the check thread tests it before each one-second wait and at the top
        /// of each pass.
        /// </summary>
        private bool Closing = false;
        /// <summary>
        /// Created once by StartLoginCheck and reset to null by Close after joining.
        /// </summary>
        System.Threading.Thread LoginCheckThread = null;

        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;

        private bool InitialiseExport = false;

        /// <summary>
        /// A call to new XProtectServerConnectionManager() with no arguments binds to this
        /// constructor rather than the one with the optional flag, so export support is set up only
        /// when a flag is passed.
        /// </summary>
        public XProtectServerConnectionManager()
        {
            try
            {
                VideoOS.Platform.SDK.Environment.Initialize();
                VideoOS.Platform.SDK.Environment.RemoveAllServers();
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }
        /// <summary>
        /// With true, also initializes the SDK export environment after the core one.
        /// </summary>
        public XProtectServerConnectionManager(bool _InitialiseExport = false)
        {
            try
            {
                InitialiseExport = _InitialiseExport;
                VideoOS.Platform.SDK.Environment.Initialize();
                VideoOS.Platform.SDK.Environment.RemoveAllServers();

                if (InitialiseExport)
                {
                    VideoOS.Platform.SDK.Export.Environment.Initialize();
                }
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }

        /// <summary>
        /// Starts the check thread only once; later calls do nothing while the thread exists, so
        /// every successful login can call this.
        /// </summary>
        public void StartLoginCheck()
        {
            if (LoginCheckThread == null)
            {
                LoginCheckThread = new Thread(LoginCheckHandler);
                LoginCheckThread.IsBackground = true;
                LoginCheckThread.Start();

                Log.LogEvent(LogPriority.Full, "XProtect Connection", "Login Checker Thread Started", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        private void LoginCheckHandler()
        {
            int _SleepInterval = 60;

            // Here i runs from 0 to 60 inclusive, giving 61 one-second waits, so the first check
            // comes about a minute after the thread starts.
            for (int i = 0; i <= _SleepInterval; i++)
            {
                // A fresh unsignalled event makes WaitOne a plain one-second sleep. Once Closing
                // is set, the remaining steps pass without waiting.
                if (!Closing) new ManualResetEvent(false).WaitOne(1000);
            }

            while (!Closing)
            {
                _SleepInterval = 60;

                try
                {
                    Log.LogEvent(Constructs.LogPriority.Full, "XProtect Connection", "Checking Server Connections for " + UsedServers.Count().ToString() + " Servers", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    for (int i = 0; i < UsedServers.Count(); i++)
                    {
                        // A server is reconnected when either the login check or the connection
                        // flag shows it down. Null entries, such as those set by Close, are
                        // skipped.
                        if ((UsedServers[i]!=null) && ((!UsedServers[i].CheckLoggedInStatus) || (!UsedServers[i].IsConnected)))
                        {
                            try
                            {
                                if (ConnectionChanged != null)
                                {
                                    // Listeners get false before the logout and true after a
                                    // successful login. Each raise has its own catch, so a handler
                                    // exception is logged and the pass continues.
                                    ConnectionChanged(this, new ConnectionChangedEventArgs(UsedServers[i], false));
                                }
                            }
                            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }

                            //  == NOT Logged In: Will Attempt to Login again
                            Log.LogEvent(LogPriority.Intermediate, "XProtect Connection", "Login Checked for " + UsedServers[i].ServerURI.ToString() + " = NOT Logged In: Will Attempt to Login again", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                            // Logout, a five-second pause, then a fresh login, all on this thread.
                            // Each failing server adds at least five seconds to the pass, and
                            // Close's Join waits for the pass to finish.
                            UsedServers[i].LogoutServer();
                            new ManualResetEvent(false).WaitOne(5000);

                            if (!UsedServers[i].LoginServer())
                            {
                                _SleepInterval = 60;
                                Log.LogError("XProtect Connection: Login Attempt for " + UsedServers[i].ServerURI.ToString() + " Failed, Will Re-try in 60 sec", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                try
                                {
                                    if (ConnectionChanged != null)
                                    {
                                        ConnectionChanged(this, new ConnectionChangedEventArgs(UsedServers[i], true));
                                    }
                                }
                                catch(Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }


                                //  == Logged In: SUCCESS
                                Log.LogEvent(LogPriority.Intermediate, "XProtect Connection", "Login Attempt for " + UsedServers[i].ServerURI.ToString() + " Succeeded", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                            }
                        }
                        else if (UsedServers[i] != null)
                        {
                            //  == Still Logged In
                            Log.LogEvent(LogPriority.Full, "XProtect Connection", "Login Checked for " + UsedServers[i].ServerURI.ToString() + " = Still Logged In: Success", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                        }
                    }
                }
                catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }

                // Sleep between checks (in 1000ms steps so thread can quickly close)
                for (int i = 0; i <= 120; i++)
                {
                    // Between passes, i runs from 0 to 120 inclusive, giving 121 one-second waits
                    // (about two minutes). A failed login is retried on the pass after that wait.
                    if (!Closing) new ManualResetEvent(false).WaitOne(1000);
                }
            }
        }

        /// <summary>
        /// Builds a credential cache for the chosen scheme and creates an XProtectServer that
        /// carries the site, master and messaging-block settings, then logs it in once. Returns
        /// true only when the server was added to UsedServers; returns false on a failed login or
        /// any exception, such as a malformed URI.
        /// </summary>
        public bool LoginToServer(string _URI, AuthorizationType _Authorization, string _UserName, string _Password, string _SiteId = "", bool _IsMaster = false, bool InitialiseRemoteRetrieval = false, bool BlockIncommingCommunications = false, bool BlockOutgoingCommunications = false)
        {
            try
            {
                Log.LogEvent(LogPriority.Full, "XProtect Connection", "Login to Server Called for : " + _URI, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                if ((!_URI.ToLower().StartsWith("http://")) && (!_URI.ToLower().StartsWith("https://")))
                {
                    _URI = "http://" + _URI;
                }

                if (_Authorization == AuthorizationType.Windows_Current_User)
                {
                    // For current-user logins, any given name and password are discarded before
                    // BuildCredentialCache is called.
                    _UserName = "";
                    _Password = "";
                }

                Uri ServerUri = new Uri(_URI);
                CredentialCache myCache = VideoOS.Platform.Login.Util.BuildCredentialCache(ServerUri, _UserName, _Password, AuthItems[(int)_Authorization]);

                XProtectServer NewServer = new XProtectServer(ServerUri, myCache, _IsMaster, _SiteId, InitialiseRemoteRetrieval, _UserName, BlockIncommingCommunications, BlockOutgoingCommunications);

                if (NewServer.LoginServer())
                {
                    UsedServers.Add(NewServer);
                    Log.LogEvent(LogPriority.Full, "XProtect Connection", "Login to Server Success for : " + ServerUri.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    // Started only after a successful login, so a manager whose logins all fail
                    // has no check thread.
                    StartLoginCheck();
                    return true;
                }
                else
                {
                    Log.LogEvent(LogPriority.Intermediate, "XProtect Connection", "Login to Server Failed for : " + ServerUri.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }
        /// <summary>
        /// Closing is set first so the check thread stops waiting and leaves its loop. The servers
        /// are then closed before the thread is joined, and the SDK is un-initialized last, after
        /// its servers are removed. An exception at any step skips the remaining steps and is
        /// logged.
        /// </summary>
        public void Close()
        {
            try
            {
                Closing = true;
                Log.LogEvent(LogPriority.Full, "XProtect Connection", "Close Called", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                for (int i = 0; i < UsedServers.Count(); i++)
                {
                    UsedServers[i].Close();
                    UsedServers[i] = null;
                }
                UsedServers.Clear();

                if (LoginCheckThread != null)
                {
                    LoginCheckThread.Join();
                    LoginCheckThread = null;
                }

                VideoOS.Platform.SDK.Environment.RemoveAllServers();
                VideoOS.Platform.SDK.Environment.UnInitialize();

                Log.LogEvent(LogPriority.Full, "XProtect Connection", "Successfully Closed", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }
    }
}
