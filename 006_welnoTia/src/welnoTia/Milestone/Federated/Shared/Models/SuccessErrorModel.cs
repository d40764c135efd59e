/*
 * Serializable outcome record holding an error flag, the exception itself, a message, the class
 * and method names where it arose, and a time.
 */
using System;

namespace welnoTia.Milestone.Federated.Shared.Models
{
    [Serializable]
    public class SuccessErrorModel
    {
        public Guid MessageId { get; set; }
        public bool HasError { get; set; }
        public Exception ex { get; set; }
        public string Msg { get; set; }
        public string ClassName { get; set; }
        public string MethodName { get; set; }
        public DateTime DateTime { get; set; }
    }
}
