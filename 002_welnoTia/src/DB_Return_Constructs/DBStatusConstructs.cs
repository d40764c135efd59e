/*
 * Two enums give the kind of object a status belongs to and that object's state.
 * StringEnumConverter makes Json.NET write member names such as "Offline" instead of numbers, and
 * None is set apart at 255.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;


namespace DB_Return_Constructs
{
    [Serializable]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum StatusObjectType { SpServer = 0, welnoTiaServer = 1, ExternalSystemDevice = 2, MetadataDevice = 3, XProtectServer = 4, AlertApi = 5, DLServer = 6, FacialDatabase = 7, Person = 8, FOServer = 9, NotificationUser = 10, None = 255 };

    [Serializable]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public  enum SystemStatusType { Online = 0, Warning = 1, Offline=2, Unknown=3 };

}
