// Stand-in for the video-management host's SDK: the analytics event data a client sends to the host.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Data
{
    public class AnalyticsEvent
    {
        public EventHeader EventHeader { get; set; }
        public SnapshotList SnapshotList { get; set; }
        public AnalyticsObjectList ObjectList { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; }
        public string Class { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
        public string CustomTag { get; set; }
        public DateTime Timestamp { get; set; }
        public DateTime ExpireTimestamp { get; set; }
        public EventSource Source { get; set; }
        public Guid MessageId { get; set; }
        public ushort Priority { get; set; }
        public string PriorityName { get; set; }
    }

    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class SnapshotList : List<Snapshot>
    {
    }

    public class Snapshot
    {
        public byte[] Image { get; set; }
    }
}
