/*
 * Wraps one string property, welnoTiaSettingsListObject, and contains no logic.
 */
namespace welnoTia.AlertApi.Models
{
    public class welnoTiaServerListObject
    {
        public welnoTiaServerListObject()
        {
        }

        public string welnoTiaSettingsListObject { get; set; }
    }
}
