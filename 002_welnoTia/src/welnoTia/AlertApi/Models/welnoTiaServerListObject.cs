/*
 * Wraps one settings string under the property welnoTiaSettingsListObject.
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
