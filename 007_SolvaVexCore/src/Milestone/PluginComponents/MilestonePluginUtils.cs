using System;
using System.Linq;

using SPCore = SolvaVex.Core;
using SPMS = SolvaVex.Core.Milestone;

using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.SDK.Export;

using System.Windows.Forms;
using VideoOS.Platform.ConfigurationItems;
using System.Reflection;
using SolvaVex.Core.Milestone;

namespace SolvaVex.Core.Milestone.PluginComponents
{
    /// <summary>
    /// Static helpers that turn plug-in data into MIP SDK objects for the event server. Each
    /// builder returns null after logging when anything throws, so callers must check for null
    /// before sending.
    /// </summary>
    public static class MilestonePluginUtils
    {
        /// <summary>
        /// Each builder has its own lock, so snapshot grabs serialise with each other but never
        /// block event, alarm or item lookups.
        /// </summary>
        private static Object SnapshotLock = new Object();
        private static Object MSAEventLock = new Object();
        private static Object MSEventLock = new Object();
        private static Object MSAlarmEventLock = new Object();

        /// <summary>
        /// Item lookups by FQID and by GUID each take a separate lock, so the two kinds can run at
        /// the same time.
        /// </summary>
        private static object Get_MSItem_By_GuidLock = new object();
        private static object Get_MSItem_By_FQIDLock = new object();

        /// <summary>
        /// Method that retrieves a byte array of the current snapshot from a Milestone Video Source
        /// </summary>
        /// <param name="_SourceCamera">An item corresposning to the VideoOS.Platform.ConfigurationItems.Camera object underpinning the snapshot</param>
        /// <param name="_EventTime">The time of the desired image</param>
        /// <param name="_Width">The desired width of the target image</param>
        /// <param name="_Height">The desired height of the target image</param>
        /// <param name="KeepAspectRatio">true if the original image aspect ratio is to be kept</param>
        /// <returns>A byte array of the target image JPEG</returns>
        public static byte[] GetSnapshotFromCamera(VideoOS.Platform.Item _SourceCamera, DateTime _EventTime, int _Width = 0, int _Height = 0, Boolean KeepAspectRatio = false)
        {
            // Starts as an empty array, so the caller gets zero bytes rather than null when no
            // frame is found.
            Byte[] ImageBytes = new Byte[0];
            JPEGData VideoJPEG = null;
            JPEGVideoSource Vid = null;
            int Retried = 0;

            // Only one snapshot is taken at a time across the process, so a slow camera holds up
            // every other caller of this method.
            lock (SnapshotLock)
            {
                // Runs at most twice. The first failure initialises the SDK environment and loops
                // again, and any later failure is rethrown.
                while (true)
                {
                    try
                    {
                        Retried++;
                        // A new video source is opened on every attempt; a failed attempt closes its
                        // own in the catch below, so the retry starts from nothing half set up.
                        Vid = new JPEGVideoSource(_SourceCamera);
                        // if the dimensions are non-zero then update them and set width/ height
                        if (_Width > 0 && _Height > 0)
                        {
                            Vid.Height = _Height;
                            Vid.Width = _Width;
                            Vid.SetWidthHeight();
                        }

                        if (KeepAspectRatio)
                        {
                            // Aspect ratio is set independently of the size check, so it also
                            // applies when no size was given.
                            Vid.SetKeepAspectRatio(true, true);
                        }

                        Vid.Init();
                        // The nearest frame may fall after the requested time. A frame at or
                        // before the time is asked for only when the nearest lookup gives no JPEG.
                        VideoJPEG = Vid.GetNearest(_EventTime) as JPEGData;

                        if (VideoJPEG == null)
                        {
                            VideoJPEG = Vid.GetAtOrBefore(_EventTime) as JPEGData;
                        }

                        // If Init or a fetch throws, the catch below closes the source instead.
                        Vid.Close();

                        break;
                    }
                    catch (Exception e1)
                    {
                        if (Vid != null)
                        {
                            Vid.Close();
                            Vid = null;
                        }
                        try
                        {
                            // Retried is 1 only on the first pass, so the environment is
                            // initialised at most once per call.
                            if (Retried == 1)
                            {
                                // On the first failure, initialize the environment and retry
                                VideoOS.Platform.SDK.Export.Environment.Initialize();
                                continue;
                            }
                            else
                            {
                                // Rethrowing with "throw e1" starts a new stack trace at this
                                // line.
                                throw e1;
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
            }

            // A null result, from no frame or a non-JPEG frame, leaves the empty array from above.
            if (VideoJPEG != null)
            {
                ImageBytes = VideoJPEG.Bytes;
            }

            return ImageBytes;
        }

        /// <summary>
        /// This method creates an analytics event from the miplugin information and adds the
        /// provided items to the payload
        /// </summary>
        /// <param name="_EventSourceCam">The source camera of the event</param>
        /// <param name="_EventTime">The time of the event</param>
        /// <param name="_EventName">The name of the event</param>
        /// <param name="AnalyticsItems">The analytics objects of the event</param>
        /// <param name="_Priority">The priority of the event</param>
        /// <param name="_KnownEventTypeID">The GUID of the event in the Milestone event engine if registered</param>
        /// <param name="_EventType">The type of event</param>
        /// <param name="_EventGroup">The event group</param>
        /// <param name="_EventCustomTag">The event custom tag</param>
        /// <param name="_ExpiryTime">The date time of the expiry time of the event</param>
        /// <returns>A VideoOS.Platform.Data.AnalyticsEvent constructed from the input </returns>
        public static AnalyticsEvent BuildAnalyticEventToSendToEventServer(VideoOS.Platform.Item _EventSourceCam,
                                                DateTime _EventTime,
                                                string _EventName,
                                                AnalyticsObjectList AnalyticsItems,
                                                SolvaVex.Core.Constructs.MSEventPriority _Priority = Core.Constructs.MSEventPriority.High,
                                                Guid? _KnownEventTypeID = null,
                                                string _EventType = "Analytics",
                                                string _EventGroup = "LPR Event",
                                                string _EventCustomTag = "",
                                                DateTime? _ExpiryTime = null)
        {
            // Any failure, such as a null camera item, is logged and turned into a null return
            // instead of an exception.
            try
            {

                lock (MSAEventLock)
                {
                    // A missing expiry becomes DateTime.MinValue, so the header always carries a
                    // concrete ExpireTimestamp.
                    if (!_ExpiryTime.HasValue)
                    {
                        _ExpiryTime = DateTime.MinValue;
                    }

                    // An empty or null custom tag falls back to the event name, so CustomTag is
                    // never blank unless the name is blank too.
                    if (string.IsNullOrEmpty(_EventCustomTag))
                    {
                        _EventCustomTag = _EventName;
                    }

                    EventSource MilestoneEventSourceCef = new EventSource();
                    MilestoneEventSourceCef.FQID = _EventSourceCam.FQID;
                    MilestoneEventSourceCef.Name = _EventSourceCam.Name;

                    VideoOS.Platform.Data.EventHeader HeaderToSend;

                    // The two headers differ only in MessageId. It is set only when a known event
                    // type GUID is given, otherwise the SDK default is kept.
                    if (_KnownEventTypeID.HasValue)
                    {
                        HeaderToSend = new EventHeader()
                        {
                            ID = Guid.NewGuid(), // This event will be unique
                            Class = _EventType, // Class represents event data source and conteint/property in a way that Rules engine can interpret - avoiding this option for now
                                                // some type of a key by which event can be sorted
                            Type = _EventGroup, // Single type by which Event Server can group/filter events
                            Timestamp = _EventTime, // Timestamp of an event generation (occurunece) on the Data Source
                            Message = _EventName, // Message (event name)
                                                  // Mostly used by Milestone for User Defined Events
                            Name = _EventName, // Name of event
                            CustomTag = _EventCustomTag,
                            Source = MilestoneEventSourceCef, // Source to which event belongs - for instance camera
                            ExpireTimestamp = _ExpiryTime.Value, // Expiration of event
                            MessageId = _KnownEventTypeID.Value, // A GUID which is recognized in the Event engine if registered
                            Priority = (ushort)_Priority,
                            PriorityName = _Priority.ToString()
                        };
                    }
                    else
                    {
                        HeaderToSend = new EventHeader()
                        {
                            ID = Guid.NewGuid(), // This event will be unique
                            Class = _EventType, // Class represents event data source and conteint/property in a way that Rules engine can interpret - avoiding this option for now
                                                // some type of a key by which event can be sorted
                            Type = _EventGroup, // Single type by which Event Server can group/filter events
                            Timestamp = _EventTime, // Timestamp of an event generation (occurunece) on the Data Source
                            Message = _EventName, // Message (event name)
                                                  // Mostly used by Milestone for User Defined Events
                            Name = _EventName, // Name of event
                            CustomTag = _EventCustomTag,
                            Source = MilestoneEventSourceCef, // Source to which event belongs - for instance camera
                            ExpireTimestamp = _ExpiryTime.Value, // Expiration of event
                            Priority = (ushort)_Priority,
                            PriorityName = _Priority.ToString()
                        };
                    }

                    // The analytics object list is attached as given. A null list is not replaced.
                    return new AnalyticsEvent() { EventHeader = HeaderToSend, ObjectList = AnalyticsItems };

                }

            }
            catch (Exception e1)
            {
                // Log the exception to the log
                Core.Logger.Log.LogError(e1, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, false);
            }

            return null;
        }

        /// <summary>
        /// This method creates a VideoOS.Platform.Event.EventData from the miplugin information
        /// </summary>
        /// <param name="_EventSourceCam">The source camera of the event</param>
        /// <param name="_EventTime">The time of the event</param>
        /// <param name="_EventName">The name of the event</param>
        /// <param name="_Priority">The priority of the event</param>
        /// <param name="_KnownEventTypeID">The GUID of the event in the Milestone event engine if registered</param>
        /// <param name="_EventType">The type of event</param>
        /// <param name="_EventGroup">The event group</param>
        /// <param name="_EventCustomTag">The event custom tag</param>
        /// <param name="_ExpiryTime">The date time of the expiry time of the event</param>
        /// <returns>A VideoOS.Platform.Data.EventData constructed from the input </returns>
        public static EventData BuildEventToSendToEventServer( VideoOS.Platform.Item _EventSourceCam,
                                                DateTime _EventTime,
                                                string _EventName,
                                                SolvaVex.Core.Constructs.MSEventPriority _Priority = Core.Constructs.MSEventPriority.High,
                                                Guid? _KnownEventTypeID = null,
                                                string _EventType = "Analytics",
                                                string _EventGroup = "SolvaVex Standard Events",
                                                string _EventCustomTag = "",
                                                DateTime? _ExpiryTime = null )
        {
            // Same fallbacks and null-on-failure rules as the analytics builder, but the result
            // carries no object list.
            try
            {
                lock ( MSEventLock )
                {
                    if ( !_ExpiryTime.HasValue )
                    {
                        _ExpiryTime = DateTime.MinValue;
                    }

                    if ( string.IsNullOrEmpty( _EventCustomTag ) )
                    {
                        _EventCustomTag = _EventName;
                    }

                    EventSource MilestoneEventSourceCef = new EventSource();
                    MilestoneEventSourceCef.FQID = _EventSourceCam.FQID;
                    MilestoneEventSourceCef.Name = _EventSourceCam.Name;
                                       
                    VideoOS.Platform.Data.EventHeader HeaderToSend;

                    // MessageId is set only when a known event type GUID is given. The two headers
                    // are otherwise identical.
                    if (_KnownEventTypeID.HasValue)
                    {
                        HeaderToSend = new EventHeader()
                        {
                            ID = Guid.NewGuid(), // This event will be unique
                            Class = _EventType, // Class represents event data source and conteint/property in a way that Rules engine can interpret - avoiding this option for now
                                                // some type of a key by which event can be sorted
                            Type = _EventGroup, // Single type by which Event Server can group/filter events
                            Timestamp = _EventTime, // Timestamp of an event generation (occurunece) on the Data Source
                            Message = _EventName, // Message (event name)
                                                  // Mostly used by Milestone for User Defined Events
                            Name = _EventName, // Name of event
                            CustomTag = _EventCustomTag,
                            Source = MilestoneEventSourceCef, // Source to which event belongs - for instance camera
                            ExpireTimestamp = _ExpiryTime.Value, // Expiration of event
                            MessageId = _KnownEventTypeID.Value, // A GUID which is recognized in the Event engine if registered
                            Priority = (ushort)_Priority,
                            PriorityName = _Priority.ToString()
                        };
                    }
                    else
                    {
                        HeaderToSend = new EventHeader()
                        {
                            ID = Guid.NewGuid(), // This event will be unique
                            Class = _EventType, // Class represents event data source and conteint/property in a way that Rules engine can interpret - avoiding this option for now
                                                // some type of a key by which event can be sorted
                            Type = _EventGroup, // Single type by which Event Server can group/filter events
                            Timestamp = _EventTime, // Timestamp of an event generation (occurunece) on the Data Source
                            Message = _EventName, // Message (event name)
                                                  // Mostly used by Milestone for User Defined Events
                            Name = _EventName, // Name of event
                            CustomTag = _EventCustomTag,
                            Source = MilestoneEventSourceCef, // Source to which event belongs - for instance camera
                            ExpireTimestamp = _ExpiryTime.Value, // Expiration of event
                            Priority = (ushort)_Priority,
                            PriorityName = _Priority.ToString()
                        };
                    }

                    return new EventData() { EventHeader = HeaderToSend };

                }
            }
            catch ( Exception e1 )
            {
                // Log the exception to the log
                Core.Logger.Log.LogError( e1, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, false );
            }

            return null;
        }
        

        /// <summary>
        /// This method creates an Alarm from the miplugin information
        /// </summary>
        /// <param name="_EventSourceCam">The source camera of the event</param>
        /// <param name="_EventTime">The time of the event</param>
        /// <param name="_EventName">The name of the event</param>
        /// <param name="_Priority">The priority of the event</param>
        /// <param name="_KnownEventTypeID">The GUID of the event in the Milestone event engine if registered</param>
        /// <param name="_EventType">The type of event</param>
        /// <param name="_EventGroup">The event group</param>
        /// <param name="_EventCustomTag">The event custom tag</param>
        /// <param name="_ExpiryTime">The date time of the expiry time of the event</param>
        /// <returns>A VideoOS.Platform.Data.Alarm constructed from the input </returns>
        public static VideoOS.Platform.Data.Alarm BuildAlarmEventToSendToEventServer( VideoOS.Platform.Item _EventSourceCam,
                                                DateTime _EventTime,
                                                string _EventName,
                                                SolvaVex.Core.Constructs.MSEventPriority _Priority = Core.Constructs.MSEventPriority.High,
                                                Guid? _KnownEventTypeID = null,
                                                string _EventType = "Alarm",
                                                string _EventGroup = "SolvaVex Standard Alarms",
                                                string _EventCustomTag = "",
                                                DateTime? _ExpiryTime = null )
        {
            // Same header rules as the other builders, with "Alarm" and an alarm group as the
            // defaults.
            try
            {
                lock ( MSAlarmEventLock )
                {
                    if ( !_ExpiryTime.HasValue )
                    {
                        _ExpiryTime = DateTime.MinValue;
                    }

                    if ( string.IsNullOrEmpty( _EventCustomTag ) )
                    {
                        _EventCustomTag = _EventName;
                    }

                    EventSource MilestoneEventSourceCef = new EventSource();
                    MilestoneEventSourceCef.FQID = _EventSourceCam.FQID;
                    MilestoneEventSourceCef.Name = _EventSourceCam.Name;
                                        
                    VideoOS.Platform.Data.EventHeader HeaderToSend;

                    if (_KnownEventTypeID.HasValue)
                    {
                        HeaderToSend = new EventHeader()
                        {
                            ID = Guid.NewGuid(), // This event will be unique
                            Class = _EventType, // Class represents event data source and conteint/property in a way that Rules engine can interpret - avoiding this option for now
                                                // some type of a key by which event can be sorted
                            Type = _EventGroup, // Single type by which Event Server can group/filter events
                            Timestamp = _EventTime, // Timestamp of an event generation (occurunece) on the Data Source
                            Message = _EventName, // Message (event name)
                                                  // Mostly used by Milestone for User Defined Events
                            Name = _EventName, // Name of event
                            CustomTag = _EventCustomTag,
                            ExpireTimestamp = _ExpiryTime.Value, // Expiration of event
                            MessageId = _KnownEventTypeID.Value, // A GUID which is recognized in the Event engine if registered
                            Source = MilestoneEventSourceCef, // Source to which event belongs - for instance camera
                            Priority = (ushort)_Priority,
                            PriorityName = _Priority.ToString()
                        };
                    }
                    else
                    {
                        HeaderToSend = new EventHeader()
                        {
                            ID = Guid.NewGuid(), // This event will be unique
                            Class = _EventType, // Class represents event data source and conteint/property in a way that Rules engine can interpret - avoiding this option for now
                                                // some type of a key by which event can be sorted
                            Type = _EventGroup, // Single type by which Event Server can group/filter events
                            Timestamp = _EventTime, // Timestamp of an event generation (occurunece) on the Data Source
                            Message = _EventName, // Message (event name)
                                                  // Mostly used by Milestone for User Defined Events
                            Name = _EventName, // Name of event
                            CustomTag = _EventCustomTag,
                            ExpireTimestamp = _ExpiryTime.Value, // Expiration of event
                            Source = MilestoneEventSourceCef, // Source to which event belongs - for instance camera
                            Priority = (ushort)_Priority,
                            PriorityName = _Priority.ToString()
                        };
                    }

                    // Description takes the custom tag after the fallback, so it equals the event
                    // name when no tag was given. StartTime is the event time.
                    return new VideoOS.Platform.Data.Alarm() { EventHeader = HeaderToSend, Description = _EventCustomTag, StartTime = _EventTime };

                }
            }
            catch ( Exception e1 )
            {
                // Log the exception to the log
                Core.Logger.Log.LogError( e1, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, false );
            }

            return null;

        }

        /// <summary>
        /// Get Milestone Item Information by FQID
        /// </summary>
        /// <param name="ItemFQID">The FQID of the item</param>
        /// <returns>The Milestone Item</returns>
        public static VideoOS.Platform.Item Get_MSItem_By_FQID( FQID ItemFQID )
        {
            // Only serialises callers of this helper. Other code calling Configuration.Instance
            // directly is not held back.
            lock ( Get_MSItem_By_FQIDLock )
            {
                return VideoOS.Platform.Configuration.Instance.GetItem( ItemFQID );
            }
        }

        /// <summary>
        /// Get Milestone Item Information by ObjectID
        /// </summary>
        /// <param name="ObjectId">The Object GUID</param>
        /// <param name="ItemKind">The ItemKind</param>
        /// <returns>The Milestone Item</returns>
        public static VideoOS.Platform.Item Get_MSItem_By_Guid( Guid ObjectId, Guid ItemKind )
        {
            lock ( Get_MSItem_By_GuidLock )
            {
               return VideoOS.Platform.Configuration.Instance.GetItem(ObjectId, ItemKind);
            }
        }
    }
}
