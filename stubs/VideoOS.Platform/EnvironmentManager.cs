// Stand-in for the video-management host's SDK: the host environment, its log and its message broker.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    public class EnvironmentManager
    {
        private static readonly EnvironmentManager _instance = new EnvironmentManager();
        private readonly License.LicenseManager licenseManager = new License.LicenseManager();
        private readonly List<KeyValuePair<object, MessageReceiver>> receivers = new List<KeyValuePair<object, MessageReceiver>>();

        public static EnvironmentManager Instance
        {
            get { return _instance; }
        }

        public void Log(bool isError, string location, string text)
        {
            // Writes only to Trace, unlike the host, which writes the entry to its own log files.
            Trace.WriteLine(DateTime.Now.ToString("s") + (isError ? " ERROR " : " ") + location + ": " + text);
        }

        public void Log(string className, bool isError, string location, string text)
        {
            Log(isError, className + "." + location, text);
        }

        /// <summary>The first site logged in, or null.</summary>
        public FQID MasterSite
        {
            get
            {
                Item site = SDK.Environment.LoggedInSites().FirstOrDefault();
                return site == null ? null : site.FQID;
            }
        }

        public FQID CurrentSite
        {
            get { return MasterSite; }
        }

        /// <summary>The kind of host process; the host program sets it (a stand-alone SDK program by default).</summary>
        public EnvironmentType EnvironmentType { get; set; }

        public License.LicenseManager LicenseManager
        {
            get { return licenseManager; }
        }

        /// <summary>Registers a receiver for the messages the filter accepts; the returned object unregisters it.</summary>
        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter)
        {
            MessageReceiver filtered = (message, destination, sender) =>
                filter == null || filter.Accepts(message) ? receiver(message, destination, sender) : null;
            object handle = new object();
            lock (receivers)
            {
                receivers.Add(new KeyValuePair<object, MessageReceiver>(handle, filtered));
            }
            return handle;
        }

        public void UnRegisterReceiver(object handle)
        {
            lock (receivers)
            {
                receivers.RemoveAll(r => r.Key == handle);
            }
        }

        /// <summary>
        /// Records the message in the host's record file (SiteHost.SentFilePath) and delivers it to every
        /// registered receiver; returns their non-null answers.
        /// </summary>
        public Collection<object> SendMessage(Message message, FQID destination, FQID sender)
        {
            Item site = SDK.Environment.LoggedInSites().FirstOrDefault();
            SiteHost.Record(message.MessageId + "\tsite=" + (site == null ? "(not logged in)" : site.Name)
                + "\tdestination=" + (destination == null ? "" : destination.ObjectId.ToString()) + "\t" + Describe(message.Data));
            List<MessageReceiver> targets;
            lock (receivers)
            {
                targets = receivers.Select(r => r.Value).ToList();
            }
            Collection<object> answers = new Collection<object>();
            // Every registered receiver gets the message whatever its destination or sender,
            // unlike the host, which routes a message to its destination.
            foreach (MessageReceiver receiver in targets)
            {
                object answer = receiver(message, destination, sender);
                if (answer != null)
                {
                    answers.Add(answer);
                }
            }
            return answers;
        }

        public Collection<object> SendMessage(Message message, FQID destination)
        {
            return SendMessage(message, destination, null);
        }

        public Collection<object> SendMessage(Message message)
        {
            return SendMessage(message, null, null);
        }

        private static string Describe(object data)
        {
            AnalyticsEvent ae = data as AnalyticsEvent;
            if (ae == null || ae.EventHeader == null)
            {
                return data == null ? "" : data.ToString();
            }
            EventHeader h = ae.EventHeader;
            int count = ae.SnapshotList == null ? 0 : ae.SnapshotList.Count;
            long bytes = ae.SnapshotList == null ? 0 : ae.SnapshotList.Sum(s => s.Image == null ? 0L : s.Image.Length);
            return "AnalyticsEvent name=" + h.Name + "; message=" + h.Message + "; type=" + h.Type + "; time=" + h.Timestamp.ToString("o")
                + "; camera=" + (h.Source == null ? "" : h.Source.Name + " (" + (h.Source.FQID == null ? "" : h.Source.FQID.ObjectId.ToString()) + ")")
                + "; snapshots=" + count + " (" + bytes + " bytes)";
        }
    }
}
