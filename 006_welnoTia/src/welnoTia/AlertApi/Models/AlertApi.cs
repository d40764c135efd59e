/*
 * Alert API host record with an id, host name and URL, plus the error fields inherited from
 * ErrorModel.
 */
using System;

namespace welnoTia.AlertApi.Models
{
    public class AlertApi : ErrorModel
    {
        public AlertApi()
        {
        }

        public Guid AlertApiId { get; set; }
        public String HostName { get; set; }
        public String URL { get; set; }
    }
}
