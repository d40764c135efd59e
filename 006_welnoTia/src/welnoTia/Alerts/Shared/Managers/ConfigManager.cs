/*
 * Keeps in-memory state for connected hub clients and recent alerts, and announces changes through
 * three events. Compressed alert messages enter through DecompressAndDeserializeAlert, which
 * gunzips them, decodes UTF-8 JSON, converts the alert time, chooses a preview image and passes
 * the alert to AddWelnotiaAlert for de-duplication and trimming. Client status arrives either as a
 * full list through AddLoggedInClients or one item at a time through UpdateLoggedInClient. Each
 * list has its own lock object, and every event is raised while that lock is held. Errors are
 * caught and logged through the MasterManager given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welnoTia.Milestone.Federated.Shared.Models;

using Newtonsoft.Json;
using SolvaVex.Core.Constructs;


namespace welnoTia.Alerts.Shared.Managers
{
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using welnoTia.Milestone.Federated.Shared.Helpers;
    using welnoTia.Alerts.Shared.Properties;

    public class ConfigManager
    {
        /// <summary>
        /// Raised only for an alert whose key is not already cached, while welnoTiaAlertsLock is
        /// held.
        /// </summary>
        public event EventHandler<welnoTiaAlert_Lite> OnNewAlertReceived;
        public event EventHandler<HubLoginObject> OnStatusReceived;
        /// <summary>
        /// Carries the alerts trimmed from the cache once it grows past 100.
        /// </summary>
        public event EventHandler<List<welnoTiaAlert_Lite>> OnAlertsRemoved;
        private MasterManager master;

        private object LoggedInclientListLock = new object();
        /// <summary>
        /// Guarded by LoggedInclientListLock; both writers store only ProcessingServer and
        /// WindowsService entries.
        /// </summary>
        private List<HubLoginObject> LoggedInclientList = new List<HubLoginObject>();

        private object welnoTiaAlertsLock = new object();
        
        /// <summary>
        /// Cache of recent alerts, guarded by welnoTiaAlertsLock and capped by AddWelnotiaAlert.
        /// </summary>
        private List<welnoTiaAlert_Lite> welnoTiaAlerts = new List<welnoTiaAlert_Lite>();

        
        private string ClassName = "ConfigManager";
        /// <summary>
        /// Data URI built from the bundled icon. DecompressAndDeserializeAlert reads it through
        /// master.ConfigManager as the fallback preview. It stays empty if building it fails.
        /// </summary>
        public string EmptyImageUri = "";
        public ConfigManager(MasterManager _master)
        {
            this.master = _master;
            // Runs in the constructor, so EmptyImageUri is built before any other method can be
            // called.
            GetEmptyImageIcon();
        }
        private void GetEmptyImageIcon()
        {
            string MethodName = "GetEmptyImageIcon";
            try
            {
                var icon = Resources.icon_welnotia;

                using (var stream = new MemoryStream())
                {
                    // Writes the icon into the memory stream so its bytes can be Base64-encoded
                    // into the data URI.
                    icon.Save(stream);
                    EmptyImageUri = $"data:image/png;base64,{Convert.ToBase64String(stream.ToArray())}";
                }

            }
            catch (Exception ex)
            {
                master.ClientLogger.LogError(ex, ClassName, MethodName, false);
            }
        }
        public void AddLoggedInClients(List<HubLoginObject> itms)
        {
            string MethodName = "AddLoggedInClients";
            try
            {
                lock (LoggedInclientListLock)
                {
                    // The list is cleared first, so the given list replaces the old contents
                    // instead of merging with them. If itms is null, the loop throws, the error is
                    // logged and the list is left empty.
                    LoggedInclientList.Clear();
                    foreach (var itm in itms)
                    {
                        // Items of any other client group are skipped. For example, an input of a
                        // ProcessingServer, a WindowsService and one other item keeps two.
                        if (itm.HubClientGroup == HubClientGroup.ProcessingServer || itm.HubClientGroup == HubClientGroup.WindowsService)
                            LoggedInclientList.Add(itm);
                    }
                }
            }
            catch (Exception ex)
            {
                master.ClientLogger.LogError(ex, ClassName, MethodName, false);
            }
        }
        public void UpdateLoggedInClient(HubLoginObject itm)
        {
            string MethodName = "UpdateLoggedInClient";
            try
            {
                lock (LoggedInclientListLock)
                {
                    if (itm.HubClientGroup == HubClientGroup.WindowsService)
                    {
                        // Windows service clients are matched on MSServerId; processing servers,
                        // further down, are matched on PSServerId.
                        var clientOnList = LoggedInclientList.Find(x => x.HubClientGroup == HubClientGroup.WindowsService && x.MSServerId == itm.MSServerId);
                        // When no entry matches, the passed object itself is stored, so later
                        // changes to it show up in the list.
                        if (clientOnList != null)
                        {
                            // Status merge: NoConnection and Disconnected are copied over, and
                            // Activity only turns a Disconnected entry back into Connected. Any
                            // other incoming status leaves the stored one unchanged. For example,
                            // stored Disconnected plus incoming Activity gives Connected, while
                            // stored Connected plus incoming Activity stays Connected.
                            if (itm.ClientStatus == ClientStatus.NoConnection || itm.ClientStatus == ClientStatus.Disconnected)
                                clientOnList.ClientStatus = itm.ClientStatus;

                            if (itm.ClientStatus == ClientStatus.Activity && clientOnList.ClientStatus == ClientStatus.Disconnected)
                                clientOnList.ClientStatus = ClientStatus.Connected;

                            // The three timestamps are copied on every update, whatever the
                            // status.
                            clientOnList.LastMilestoneSentTime = itm.LastMilestoneSentTime;
                            clientOnList.LastPingReceived = itm.LastPingReceived;
                            clientOnList.LastAlertReceived = itm.LastAlertReceived;
                        }
                        else LoggedInclientList.Add(itm);

                        // Handlers receive the incoming object rather than the merged list entry,
                        // and they run while the lock is held.
                        OnStatusReceived?.Invoke(this, itm);

                    }
                    else if (itm.HubClientGroup == HubClientGroup.ProcessingServer)
                    {
                        // Same merge as the Windows service branch, keyed on PSServerId; an item
                        // of any other group changes nothing and raises no event.
                        var clientOnList = LoggedInclientList.Find(x => x.HubClientGroup == HubClientGroup.ProcessingServer && x.PSServerId == itm.PSServerId);


                        if (clientOnList != null)
                        {
                            if (itm.ClientStatus == ClientStatus.NoConnection || itm.ClientStatus == ClientStatus.Disconnected)
                                clientOnList.ClientStatus = itm.ClientStatus;

                            if (itm.ClientStatus == ClientStatus.Activity && clientOnList.ClientStatus == ClientStatus.Disconnected)
                                clientOnList.ClientStatus = ClientStatus.Connected;

                            clientOnList.LastMilestoneSentTime = itm.LastMilestoneSentTime;

                            clientOnList.LastAlertReceived = itm.LastAlertReceived;
                            clientOnList.LastPingReceived = itm.LastPingReceived;
                        }
                        else
                            LoggedInclientList.Add(itm);

                        OnStatusReceived?.Invoke(this, itm);
                    }
                }
            }
            catch (Exception ex)
            {
                master.ClientLogger.LogError(ex, ClassName, MethodName, false);
            }
        }
        public List<HubLoginObject> GetLoggedInClients()
        {
            string MethodName = "GetLoggedInClients";
            var clients = new List<HubLoginObject>();
            try
            {
                // Returns a new list holding the same HubLoginObject references, so callers cannot
                // change membership, but edits to an entry change the cached one.
                if (LoggedInclientList.Count > 0) clients.AddRange(LoggedInclientList);
                    
                   
            }
            catch (Exception ex)
            {
                master.ClientLogger.LogError(ex, ClassName, MethodName, false);
            }
            return clients;
        }
        public void AddWelnotiaAlert(welnoTiaAlert_Lite itm)
        {
            string MethodName = "AddWelnotiaAlert";
            try
            {
                lock (welnoTiaAlertsLock)
                {
                    // Duplicates are found by the pair FinalEventID and ExternalSystemDeviceId; a
                    // repeat is not added and raises no event.
                    var alert = welnoTiaAlerts.Find(x => x.FinalEventID == itm.FinalEventID && x.ExternalSystemDeviceId == itm.ExternalSystemDeviceId);
                    if (alert == null)
                    {
                        welnoTiaAlerts.Add(itm);

                        OnNewAlertReceived?.Invoke(this, itm);
                    }

                    // Trim rule: once the count exceeds 100, the five alerts with the earliest
                    // AlertTimeUTC are removed. For example, adding the 101st alert leaves 96. A
                    // single call removes at most five.
                    if (welnoTiaAlerts.Count > 100)
                    {
                        var remList = welnoTiaAlerts.OrderBy(x => x.AlertTimeUTC).Take(5).ToList();
                        foreach (var t in remList) welnoTiaAlerts.Remove(t);

                        // Handlers receive their own copy of the removed items.
                        OnAlertsRemoved?.Invoke(this, remList.ToList());
                    }
                }

            }
            catch (Exception ex)
            {
                master.ClientLogger.LogError(ex, ClassName, MethodName, false);
            }

        }
        public List<welnoTiaAlert_Lite> GetWelnotiaAlerts()
        {
            string MethodName = "GetWelnotiaAlerts";
            var alerts = new List<welnoTiaAlert_Lite>();
            try
            {
                // Returns a new list holding the same alert references, so callers cannot change
                // what is cached.
                if (welnoTiaAlerts.Count > 0) alerts.AddRange(welnoTiaAlerts);

            }
            catch (Exception ex)
            {
                master.ClientLogger.LogError(ex, ClassName, MethodName, false);
            }
            return alerts;
        }
        public bool DecompressAndDeserializeAlert(byte[] _NewAlert_Compressed, out welnoTiaAlert_Lite IA)
        {
            string MethodName = "DecompressAndDeserializeAlert";
            // IA is given a blank object first so the out parameter is assigned on every path.
            // After a false return it may be that blank object, null if deserialization produced
            // null, or a partly processed alert if an exception occurred.
            IA = new welnoTiaAlert_Lite();
            try
            {
                master.ClientLogger.LogEvent(LogPriority.Information, $"NewAlertMessage Received. Deserializing..", $"Length = {_NewAlert_Compressed?.Length}", ClassName, MethodName);
                // Input of ten bytes or fewer is rejected before decompression is tried.
                if (_NewAlert_Compressed != null && _NewAlert_Compressed.Length > 10)
                {
                    var decompressedBytes = Gzip_Helper.GZip_Decompress(_NewAlert_Compressed);
                    // The decompressed data must hold more than one byte before it is decoded as
                    // UTF-8.
                    if (decompressedBytes != null && decompressedBytes.Length > 1)
                    {
                        var _newAlert_Serialized = Encoding.UTF8.GetString(decompressedBytes, 0, decompressedBytes.Length);

                        if (!string.IsNullOrEmpty(_newAlert_Serialized))
                        {
                            IA = JsonConvert.DeserializeObject<welnoTiaAlert_Lite>(_newAlert_Serialized);
                            if (IA != null)
                            {
                                // Converts the alert time to local time; a value whose Kind is
                                // Unspecified is treated as UTC by ToLocalTime. The property keeps
                                // its UTC name afterwards.
                                IA.AlertTimeUTC = IA.AlertTimeUTC.ToLocalTime();

                                // Preview choice: GifUri wins, otherwise the first entry in
                                // ImageUriList, but only when ImageUriList has entries. For
                                // example, an empty list with GifUri set still falls through to
                                // the icon fallback.
                                if (IA.Snapshots != null && IA.Snapshots.ImageUriList != null && IA.Snapshots.ImageUriList.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(IA.Snapshots.GifUri))
                                        IA.FirstImageUri = IA.Snapshots.GifUri;
                                    else
                                        if (!string.IsNullOrEmpty(IA.Snapshots.ImageUriList.FirstOrDefault()))
                                        IA.FirstImageUri = IA.Snapshots.ImageUriList.FirstOrDefault();
                                }

                                // Any alert still without a preview gets the icon data URI.
                                if (string.IsNullOrEmpty(IA.FirstImageUri))
                                    IA.FirstImageUri = master.ConfigManager.EmptyImageUri;
                                // Passed on even when its key is already cached, in which case
                                // AddWelnotiaAlert ignores it; this method still returns true.
                                AddWelnotiaAlert(IA);
                                return true;

                            }

                            master.ClientLogger.LogError($"Welnotia Alert is null after deserialization", "", ClassName, MethodName, false);
                        }
                        else master.ClientLogger.LogError($"Serialized Welnotia Alert is empty after decoding bytes", "", ClassName, MethodName, false);
                    }
                    else master.ClientLogger.LogError("Decompressed bytes is null or empty", "", ClassName, MethodName, false);
                }
                else master.ClientLogger.LogError("Received bytes is null or empty", "", ClassName, MethodName, false);
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, ClassName, MethodName, false);
            }



            return false;
        }
    }
}
