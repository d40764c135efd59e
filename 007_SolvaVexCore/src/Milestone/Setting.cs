/*
 * Stores and reads one plugin setting in Milestone's options configuration, keyed by a GUID.
 * Saving wraps the value as root/SettingName XML. Reading takes the stored node's whole text, or
 * an empty string when there is none. Every error is rethrown as a plain Exception carrying only
 * the original message.
 */
using System;
using System.Xml;
using VideoOS.Platform;

namespace SolvaVex.Core.Milestone
{
    public static class Setting
    {
        public static string GetMilestoneSetting( Guid PluginSettingGuid)
        {
            string value = "";
            try
            {
                XmlNode xmlNode = null;
                // Uses the same GUID and boolean argument as SaveMilestoneSetting, so it reads
                // what that method stored.
                xmlNode = Configuration.Instance.GetOptionsConfiguration(PluginSettingGuid, false);
                // The root's InnerText joins the text of all its children, so the setting name
                // plays no part in reading. For example, saving ("Port", "8080") reads back as
                // "8080".
                value = GetInnerText(xmlNode, "");
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
            return value;
        }
        public static void SaveMilestoneSetting( Guid PluginSettingGuid, string SettingName, string value)
        {
            try
            {
                Configuration.Instance.SaveOptionsConfiguration(PluginSettingGuid, false, ToXml(SettingName, value));
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
        }
        internal static XmlElement ToXml( string key,  string value)
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlElement = xmlDocument.CreateElement("root");
            try
            {
                xmlDocument.AppendChild(xmlElement);
                // CreateElement throws when the key is not a valid XML name, such as one
                // containing a space. That error is rethrown below as a plain Exception.
                XmlElement xmlElement2 = xmlDocument.CreateElement(key);
                xmlElement2.InnerText = value;
                xmlElement.AppendChild(xmlElement2);
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
            return xmlElement;
        }
        internal static string GetInnerText( XmlNode xmlNode,  string defaultValue)
        {
            string result;
            try
            {
                if (xmlNode != null)
                {
                    result = xmlNode.InnerText;
                    return result;
                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
            // A null node falls through to here and gives the caller's default.
            result = defaultValue;
            return result;
        }
    }
}
