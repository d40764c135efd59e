// Stand-in for the video-management host's SDK: the event and alarm data a plug-in sends to the host's event server.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Data
{
    public class EventData
    {
        public EventHeader EventHeader { get; set; }
    }

    public class Alarm
    {
        public EventHeader EventHeader { get; set; }
        public string Description { get; set; }
        public DateTime StartTime { get; set; }
    }

    public class AnalyticsObjectList : List<AnalyticsObject>
    {
    }

    /// <summary>One object an analytics event describes (e.g. a plate read), by name and value.</summary>
    public class AnalyticsObject
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
