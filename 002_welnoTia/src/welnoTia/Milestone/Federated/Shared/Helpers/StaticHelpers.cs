/*
 * Makes sure a directory exists and grants the built-in Users group Modify rights on it, inherited
 * by its files and subfolders. Every exception is swallowed.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace welnoTia.Milestone.Federated.Shared.Helpers
{
    /// <summary>
    /// helpers
    /// </summary>
    public static class StaticHelpers
    {
        /// <summary>
        /// Check_Create_Directory_Allow_Public_Access
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool Check_Create_Directory_Allow_Public_Access(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    if (Directory.Exists(path))
                    {
                        if (GrantAccess(path))
                            return true;
                    }
                }
                else
                {
                    GrantAccess(path);
                }
            }
            catch 
            {

            }
            // Returns true on every path, including when creation or granting fails, so callers
            // cannot detect a failure from the result.
            return true;
        }

        private static bool GrantAccess(string fullPath)
        {
            try 
            { 
                var dInfo = new DirectoryInfo(fullPath);
                var dSecurity = dInfo.GetAccessControl();
                var sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                // ObjectInherit and ContainerInherit carry the rule to files and subfolders.
                // NoPropagateInherit limits that inheritance to the directory's direct children.
                dSecurity.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.Modify, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                dInfo.SetAccessControl(dSecurity);
            }
            catch
            {

            }
            return true;
        }
    }
}
