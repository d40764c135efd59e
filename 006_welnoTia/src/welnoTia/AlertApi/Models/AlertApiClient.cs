/*
 * Registered API client: its own ApiKey Guid and name, plus a callback URL with a key name and key
 * value, and a UTC last-update time.
 */
using System;

namespace welnoTia.AlertApi.Models
{
    public class AlertApiClient
    {
        public AlertApiClient()
        {
        }

        public Guid AlertApiClientId { get; set; }
        public Guid ApiKey { get; set; }
        public String ClientName { get; set; }
        public String CallBackUrl { get; set; }

        public String CallBackApiKey { get; set; }

        public String CallBackApiKeyName { get; set; }
        public DateTime LastUpdatedUTC { get; set; }
    }
}
