namespace welnoTia.Milestone.Federated.Shared.Models
{
    /// <summary>
    /// Group a client logs in to on the alert hub; the hub uses the name as its SignalR group.
    /// Crosses the hub as a number, so 002 and 006 share this one file.
    /// </summary>
    public enum HubClientGroup
    {
        Web = 0,
        MasterClient = 1,
        AIClient = 2,
        ProcessingServer = 3,
        WindowsService = 4,
        MilestoneClient = 6
    }

    /// <summary>
    /// State of a hub client as the hub and the pages report it. Crosses the hub as a number.
    /// </summary>
    public enum ClientStatus
    {
        NoConnection = 0,
        Connected = 1,
        Disconnected = 2,
        Online = 3,
        Offline = 4,
        Auth = 5,
        Busy = 6,
        /// <summary>The hub reports activity (a ping, an alert, a send to the video host) as Busy.</summary>
        Activity = Busy
    }
}
