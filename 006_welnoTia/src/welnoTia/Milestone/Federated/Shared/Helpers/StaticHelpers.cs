/*
 * Creates a directory when it is missing and grants the built-in Users group Modify rights on it.
 * Both methods swallow every exception and return true on every path, so the result does not show
 * whether creating the directory or changing its permissions worked.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace welnoTia.Milestone.Federated.Shared.Helpers
{
    public static class StaticHelpers
    {
        public static bool Check_Create_Directory_Allow_Public_Access(string path)
        {
            try
            {
                // An existing directory also gets the access rule, but the result of that call is
                // ignored.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);

                    if (Directory.Exists(path))
                    {
                        if (GrantAccess(path))
                            return true;
                    }
                }
                else GrantAccess(path);
            }
            catch
            { }
            return true;
        }

        private static bool GrantAccess(string fullPath)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(fullPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                var SI = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                // ObjectInherit and ContainerInherit pass the rule to files and subfolders, and
                // NoPropagateInherit limits that to direct children, not deeper levels.
                dSecurity.AddAccessRule(new FileSystemAccessRule(SI, FileSystemRights.Modify, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                dInfo.SetAccessControl(dSecurity);
            }
            catch
            { }
            return true;
        }
    }

}
