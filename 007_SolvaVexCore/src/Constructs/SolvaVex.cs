/*
 * Defines the plain data types the core library passes around. These include alert records with
 * their snapshot images, name/value setting lists built for XML serialisation, role and user
 * records, license and connection holders, and event-argument classes for messages, errors and
 * trial state. Most types hold only properties, with constructors that pre-create lists or fill
 * defaults, so where such a constructor exists a new instance has empty collections rather than
 * null ones. A few add behaviour: KeyValuePair stamps creation and update times, SPLocalSettings2
 * copies its user-editable entries out as plain pairs, and DynamicDictionary exposes a
 * string-keyed dictionary as dynamic members with lowercased names.
 */
using SolvaVex.Core.Logger;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace SolvaVex.Core.Constructs
{
    /// <summary>
    /// One alert with its source servers, camera, rule and images; the constructor pre-creates
    /// Snapshots so images can be added straight away.
    /// </summary>
    [Serializable()]
    public class welnoTiaAlert_Lite
    {
        public welnoTiaAlert_Lite()
        {
            // Without this, Snapshots would start null and code appending to
            // Snapshots.ImageByteList or ImageUriList would throw NullReferenceException.
            this.Snapshots = new AlertImages();
        }

        public System.Guid MilestoneServerId { get; set; }
        public string MilestoneServerName { get; set; }
        public System.Guid ProcessingServerId { get; set; }
        public string ProcessingServerName { get; set; }
        public System.Guid welnoTiaServerID { get; set; }
        public string welnoTiaServerName { get; set; }
        public System.Guid ExternalSystemDeviceId { get; set; }
        public string CameraName { get; set; }
        public string ExternalCameraReference { get; set; }
        public System.Guid FinalEventID { get; set; }
        public string EventTypeName { get; set; }
        public long AlertId { get; set; }
        public int DeviceId { get; set; }
        public System.DateTime AlertTimeUTC { get; set; }
        public int Priority { get; set; }
        public string SOP { get; set; }
        public AlertImages Snapshots { get; set; }
        public string TimeZoneName { get; set; }
        public string AlertZoneName { get; set; }
        public string AppliedRule { get; set; }
        public string ObjectTypes { get; set; }
        public string ActionApplied { get; set; }
        public string FirstImageUri { get; set; }
        public string Detected { get; set; }

    }

    /// <summary>
    /// Holds an alert's images both as raw bytes and as URIs, plus an optional GIF. Only the two
    /// lists are created by the constructor, so GifUri and GifBytes stay null until assigned.
    /// </summary>
    [Serializable()]
    public class AlertImages
    {
        public System.Collections.Generic.List<System.Byte[]> ImageByteList { get; set; }
        public System.Collections.Generic.List<string> ImageUriList { get; set; }
        public string GifUri { get; set; }
        public byte[] GifBytes { get; set; }
        public AlertImages()
        {
            this.ImageByteList = new System.Collections.Generic.List<System.Byte[]>();
            this.ImageUriList = new System.Collections.Generic.List<string>();
        }
    }

    /// <summary>
    /// Because XmlElement is on the list, XmlSerializer writes each pair as a repeated
    /// NameValuePairs element directly inside ExtraInfo, with no wrapping list element.
    /// </summary>
    [Serializable()]
    public class ExtraInfo
    {
        [System.Xml.Serialization.XmlElement]
        public System.Collections.Generic.List<NameValuePair> NameValuePairs { get; set; }
        public ExtraInfo()
        {
            this.NameValuePairs = new System.Collections.Generic.List<NameValuePair>();
        }
    }

    /// <summary>
    /// Unlike ExtraInfo, nothing creates SettingsList, so it is null until assigned or filled by
    /// deserialisation.
    /// </summary>
    [Serializable()]
    public class SPLocalSettings
    {
        [System.Xml.Serialization.XmlElement]
        public System.Collections.Generic.List<NameValuePair> SettingsList { get; set; }
    }

    [Serializable()]
    public class NameValuePair
    {
        [System.Xml.Serialization.XmlElement]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElement]
        public object Value { get; set; }
        /// <summary>
        /// A null value is swapped for a bare object, so Value is never null after this
        /// constructor; the parameterless one below leaves both members null for the serialiser to
        /// fill.
        /// </summary>
        public NameValuePair(string _Name, object _Value)
        {
            Name = _Name;
            if (_Value != null)
            {
                Value = _Value;
            }
            else
            {
                // The replacement carries no data; callers can't tell it from any other plain
                // object except by its type.
                Value = new object();
            }
        }
        public NameValuePair()
        {

        }
        /// <summary>
        /// Name must be set first; if it is null this throws NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            return Name.ToString();
        }
    }

    /// <summary>
    /// Same flattened XML layout as ExtraInfo, but each entry also carries a type string beside its
    /// name and value.
    /// </summary>
    [Serializable()]
    public class TypedExtraInfo
    {
        [System.Xml.Serialization.XmlElement]
        public System.Collections.Generic.List<TypedNameValuePair> NameValuePairs { get; set; }
        public TypedExtraInfo()
        {
            this.NameValuePairs = new System.Collections.Generic.List<TypedNameValuePair>();
        }
    }

    public class TypedNameValuePair
    {
        [System.Xml.Serialization.XmlElement]
        public string type { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElement]
        public object Value { get; set; }
        /// <summary>
        /// Unlike NameValuePair, a null value is stored as null here, and type is kept exactly as
        /// passed.
        /// </summary>
        public TypedNameValuePair(string _Name, object _Value, string _type)
        {
            Name = _Name;
            Value = _Value;
            type = _type;
        }
        public TypedNameValuePair()
        {
        }
        public override string ToString()
        {
            return Name.ToString();
        }

    }



    /// <summary>
    /// A role with its users; the constructor creates MilestoneUsers so users can be added without
    /// a null check.
    /// </summary>
    public class MilestoneRoleObject
    {
        public System.Guid RoleId { get; set; }
        public string RoleName { get; set; }
        public string RolePath { get; set; }
        public string RoleType { get; set; }
        public bool IsAdminRole { get; set; }
        public List<MilestoneUserObject> MilestoneUsers { get; set; }
        public MilestoneRoleObject()
        {
            MilestoneUsers = new List<MilestoneUserObject>();
        }
    }

    public class MilestoneUserObject
    {
        public System.Guid MilestoneUserID { get; set; }
        public string UserSID { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// All three strings start empty rather than null on a new instance, so they can be compared or
    /// concatenated without a null check.
    /// </summary>
    [Serializable()]
    public class SettingsDbObject
    {
        public string SettingId { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }

        public SettingsDbObject()
        {
            SettingId = string.Empty;
            SettingName = string.Empty;
            SettingValue = string.Empty;
        }
    }

    [Serializable()]
    public class SqliteMessage
    {
        public bool Success { get; set; }
        public string TaskMessage { get; set; }
        public string ExMsg { get; set; }
        public string ExInnerMsg { get; set; }

        public SqliteMessage()
        {
            // A new message describes success with no text, so code reporting a failure has to set
            // Success to false itself.
            this.Success = true;
            this.TaskMessage = "";
            this.ExMsg = "";
            this.ExInnerMsg = "";
        }

    }

    /// <summary>
    /// A named value that records when it was created and when its name or value last changed, with
    /// its own generated identifier.
    /// </summary>
    [Serializable()]
    public class KeyValuePair
    {
        private Guid _uniqueIdentifier = default(Guid);
        private object _value = null;

        /// <summary>
        /// Has only a getter, so XmlSerializer does not write it, and a deserialised copy gets a
        /// fresh Guid from its parameterless constructor instead of the original one.
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public System.Guid UniqueIdentifier
        {
            get
            {
                // Both constructors already assign a new Guid, so this lazy creation only runs if
                // the field somehow holds its default.
                if (_uniqueIdentifier == default(System.Guid))
                {
                    _uniqueIdentifier = System.Guid.NewGuid();
                }
                return _uniqueIdentifier;
            }
        }

        [System.Xml.Serialization.XmlElement]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Every set, even to the same name, moves LastUpdatedDate to the current local
                // time.
                _name = value;
                _lastUpdatedDate = System.DateTime.Now;
            }
        }
        [System.Xml.Serialization.XmlElement]
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                _lastUpdatedDate = System.DateTime.Now;
            }
        }
        /// <summary>
        /// Get-only like UniqueIdentifier, so it is fixed by the constructor and not restored by
        /// XmlSerializer.
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public System.DateTime CreatedDate
        {
            get
            {
                return _createdDate;
            }
        }
        [System.Xml.Serialization.XmlElement]
        public System.DateTime LastUpdatedDate
        {
            get
            {
                return _lastUpdatedDate;
            }
        }

        /// <summary>
        /// Field initialisers run before any constructor body, so these hold values even though
        /// they are declared below the properties that read them.
        /// </summary>
        private string _name = "";
        private System.DateTime _createdDate = System.DateTime.Now;
        private System.DateTime _lastUpdatedDate = System.DateTime.Now;


        /// <summary>
        /// Name and Value are set through their properties, each stamping _lastUpdatedDate;
        /// _createdDate is stamped after them, so CreatedDate can be a moment later than
        /// LastUpdatedDate.
        /// </summary>
        public KeyValuePair(string _Name, object _Value)
        {
            this._uniqueIdentifier = Guid.NewGuid();
            Name = _Name;
            Value = _Value;
            this._createdDate = System.DateTime.Now;
        }
        /// <summary>
        /// Parameterless constructor, required for serialisation
        /// </summary>
        public KeyValuePair()
        {
            // Leaves Name as the empty string and Value null; when XmlSerializer later assigns
            // them it goes through the setters, which stamp LastUpdatedDate at load time.
            this._uniqueIdentifier = Guid.NewGuid();
            this._createdDate = System.DateTime.Now;
        }
    }

    [Serializable()]
    public class SPLocalSettings2
    {
        [System.Xml.Serialization.XmlElement]
        public System.Collections.Generic.List<InternalNameValuePair> SettingsList { get; set; }

        /// <summary>
        /// Returns new NameValuePair copies of the entries with UserEditable true, in list order; a
        /// null Value comes out as a plain object through the NameValuePair constructor. Example:
        /// entries A (editable), B (not), C (editable) give a list of A then C. SettingsList must
        /// be assigned first, since Where throws ArgumentNullException on a null source.
        /// </summary>
        public System.Collections.Generic.List<NameValuePair> GetUserEditableList()
        {
            System.Collections.Generic.List<NameValuePair> UserEditableList = new System.Collections.Generic.List<NameValuePair>();
            foreach (InternalNameValuePair currentSetting in this.SettingsList.Where(X => X.UserEditable))
            {
                NameValuePair newnameValuePair = new NameValuePair(currentSetting.Name, currentSetting.Value);
                UserEditableList.Add(newnameValuePair);
            }
            return UserEditableList;
        }
    }

    [Serializable()]
    public class InternalNameValuePair : NameValuePair
    {
        [System.Xml.Serialization.XmlElement]
        public bool UserEditable { get; set; }
        /// <summary>
        /// The base parameterless constructor runs first and Value is then assigned directly, so a
        /// null value stays null here, unlike NameValuePair(string, object); entries are
        /// user-editable unless false is passed.
        /// </summary>
        public InternalNameValuePair(string _Name, object _Value, bool _UserEditable = true)
        {
            Name = _Name;
            Value = _Value;
            UserEditable = _UserEditable;
        }
        public InternalNameValuePair()
        {

        }
    }

    /// <summary>
    /// Each constructor fills just one of the two message members and leaves the other null, so
    /// handlers must check which one is set.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public string String_Message { get; set; }
        public VideoOS.Platform.Messaging.Message Milestone_Message { get; set; }

        public MessageEventArgs(VideoOS.Platform.Messaging.Message _Message)
        {
            Milestone_Message = _Message;
        }
        public MessageEventArgs(string _Message)
        {
            String_Message = _Message;
        }
    }

    public class ErrorHappenedEventArgs : EventArgs
    {
        public Exception Exception_Object;
        public string Exception_String;

        /// <summary>
        /// As with MessageEventArgs, only one of Exception_Object and Exception_String is set,
        /// depending on the constructor used.
        /// </summary>
        public ErrorHappenedEventArgs(Exception _Exception)
        {
            Exception_Object = _Exception;
        }
        public ErrorHappenedEventArgs(string _Exception)
        {
            Exception_String = _Exception;
        }
    }

    public class TrialEventArgs : EventArgs
    {
        public bool TrialLicense;
        public TrialEventArgs(bool _TrialLicense)
        {
            TrialLicense = _TrialLicense;
        }
    }

    /// <summary>
    /// Plain holder for connection details; nothing here builds ConnectionString from the other
    /// members or checks them against it.
    /// </summary>
    public class SqlConnectionModel
    {
        public string ConnectionString { get; set; }
        public string Server { get; set; }
        public string Authentication { get; set; }
        public string Database { get; set; }
        public bool IsWindowsAthentication { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool? IsConnected { get; set; }
    }

    /// <summary>
    /// Stores the message as object and casts it back to T on request, pairing it with the FQID of
    /// its source.
    /// </summary>
    public class MIPMessageEventArgs<T>
    {
        private object Milestone_Message;

        private VideoOS.Platform.FQID SourceFQID;
        public VideoOS.Platform.FQID GetSourceFQID
        {
            get { return SourceFQID; }
        }

        public T GetMIPMessage()
        {
            // The constructor only accepts a T, so this cast matches what was stored.
            return (T)Milestone_Message;
        }

        public MIPMessageEventArgs(T MessageObject, VideoOS.Platform.FQID _SourceFQID)
        {
            Milestone_Message = MessageObject;
            SourceFQID = _SourceFQID;
        }
    }

    public class DynamicDictionary : System.Dynamic.DynamicObject
    {

        // The inner dictionary.
        public System.Collections.Generic.Dictionary<string, object> dictionary
            = new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Keeps the caller's dictionary itself, replacing the one created by the field
        /// initialiser. Because member access lowercases names, keys with capitals are never found:
        /// a key "Name" is missed by d.Name, which looks up "name".
        /// </summary>
        public DynamicDictionary(System.Collections.Generic.Dictionary<string, object> properties)
        {
            this.dictionary = properties;
        }
        // If you try to get a value of a property 
        // not defined in the class, this method is called.
        public override bool TryGetMember(
            System.Dynamic.GetMemberBinder binder, out object result)
        {
            // Converting the property name to lowercase
            // so that property names become case-insensitive.
            string name = binder.Name.ToLower();

            // If the property name is found in the dictionary,
            // set the result parameter to the property value and return true.
            // Otherwise, return false.
            return dictionary.TryGetValue(name, out result);
        }

        // If you try to set a value of a property that is
        // not defined in the class, this method is called.
        public override bool TrySetMember(
            System.Dynamic.SetMemberBinder binder, object value)
        {
            // Converting the property name to lowercase
            // so that property names become case-insensitive.
            this.dictionary[binder.Name.ToLower()] = value;

            // You can always add a value to a dictionary,
            // so this method always returns true.
            return true;
        }
    }

    public class SCExportJob
    {
        public VideoOS.Platform.Item Item { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public bool AVIexport { get; set; }
        public bool MKVexport { get; set; }
        /// <summary>
        /// Item must be set, since its Name is read; the time shown comes from StartTime alone, in
        /// the current culture's short time format.
        /// </summary>
        public override string ToString()
        {
            return StartTime.ToShortTimeString() + " for " + Item.Name;
        }
    }

    public class SPLICCustomData
    {
        public SolvaVex.Core.Constructs.SPLicenseType LicType { get; set; }
        public System.DateTime Issued { get; set; }
        public int NODevs { get; set; }
        public System.DateTime Expiry { get; set; }
        public int DevDaysIssued { get; set; }
        public long DevTicksUsed { get; set; }
        public System.DateTime LastUpdated { get; set; }
        public SolvaVex.Core.Constructs.ExtraInfo CustInfo { get; set; }
    }

    /// <summary>
    /// Plain holder for license fields; the empty constructor sets nothing, so ItemIdentifications
    /// starts null.
    /// </summary>
    public class MSLicenseInformation
    {
        public MSLicenseInformation()
        {
        }

        public System.Guid PluginId { get; set; }
        public string Name { get; set; }
        public string LicenseType { get; set; }
        public int Counter
        { get; set; }
        public VideoOS.Platform.License.LicenseInformation.CounterMethodEnum CounterMethod
        { get; set; }
        public bool TrialMode
        { get; set; }
        public System.DateTime Expire
        { get; set; }
        public string CustomData
        { get; set; }
        public System.Collections.ObjectModel.Collection<VideoOS.Platform.License.LicenseItem> ItemIdentifications
        { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes each setting as its own element, MSPassword included, exactly as it is
    /// held.
    /// </summary>
    [System.Serializable]
    public class InitialisationMessage
    {
        [System.Xml.Serialization.XmlElement]
        public string MSHostName { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string MSUsername
        { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string MSPassword
        { get; set; }
        [System.Xml.Serialization.XmlElement]
        public AuthorizationType MSAuth
        { get; set; }
        [System.Xml.Serialization.XmlElement]
        public LogPriority LogLevel
        { get; set; }
    }
}
