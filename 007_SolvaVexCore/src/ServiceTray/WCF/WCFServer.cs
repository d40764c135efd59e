/*
 * Defines the WCF data contract for a status message and the service that receives it. Each
 * submitted message is forwarded unchanged to a static event, so subscribers see messages from
 * every client session. CanConnect lets a client check that the endpoint answers.
 */
using SolvaVex.Core.Logger;
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SolvaVex.Core.ServiceTray.WCF
{
    [DataContract]
    public class StatusMessage
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public byte[] StatusIcon { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public DateTime StatusTime { get; set; }

    }

    /// <summary>
    /// One instance per client session, but the static event means all sessions feed the same
    /// subscribers.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServiceTrayIcon : IServiceTrayIcon
    {
        /// <summary>
        /// Starts with an empty delegate, so raising it never meets null even when no one has
        /// subscribed.
        /// </summary>
        public static event EventHandler<StatusMessage> StatusEvent = delegate { };

        public void SubmitStatusMessage(StatusMessage Message)
        {
            try
            {
                StatusEvent(this, Message);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// Returns true whenever the call is reached, so a successful reply itself signals that the
        /// service can be reached.
        /// </summary>
        public Boolean CanConnect()
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return true;
        }
    }

   
}
