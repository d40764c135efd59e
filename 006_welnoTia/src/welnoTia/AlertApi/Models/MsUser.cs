/*
 * Identifies a user by Guid and name on top of ErrorModel's fields; the DataMember names repeat
 * the property names, so serialized keys match them.
 */
using System;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{


    [DataContract]
    public class MsUser : ErrorModel
    {
        [DataMember(Name = "MilestoneUserID")]
        public Guid MilestoneUserID { get; set; }
        [DataMember(Name = "MilestoneUserName")]
        public string MilestoneUserName { get; set; }
    }
}
