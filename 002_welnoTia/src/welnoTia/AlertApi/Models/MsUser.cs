/*
 * Carries a user's id and name under fixed DataMember names, on top of whatever it inherits from
 * ErrorModel.
 */
using System;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract()]
    public class MsUser : ErrorModel
    {
        [DataMember(Name = "MilestoneUserID")]
        public Guid MilestoneUserID { get; set; }

        [DataMember(Name = "MilestoneUserName")]
        public string MilestoneUserName { get; set; }

        public MsUser()
        {
            
        }
    }
}
