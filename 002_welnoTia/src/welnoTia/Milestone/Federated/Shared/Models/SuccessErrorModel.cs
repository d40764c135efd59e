/*
 * Records the outcome of one call: a message id, an error flag with its exception and message, the
 * class and method names, a time and the elapsed milliseconds.
 */
using System;

namespace welnoTia.Milestone.Federated.Shared.Models
{
    [Serializable]
    public class SuccessErrorModel
    {
        public SuccessErrorModel()
        {
            
        }
        public Guid MessageId { get; set; }
        public bool HasError { get; set; }
        public Exception ex { get; set; }
        public string Msg { get; set; }

        public string ClassName { get; set; }
        public string MethodName { get; set; }

        public DateTime DateTime { get; set; }

        public long TimeElapsedMs { get; set; }
    }
}
