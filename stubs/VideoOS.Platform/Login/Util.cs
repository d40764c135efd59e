// Stand-in for the video-management host's SDK: login helpers.
using System;
using System.Net;

namespace VideoOS.Platform.Login
{
    public static class Util
    {
        /// <summary>A credential cache holding the user and password for the server address under the given authentication type.</summary>
        public static CredentialCache BuildCredentialCache(Uri uri, string userName, string password, string authType)
        {
            CredentialCache cache = new CredentialCache();
            cache.Add(uri, authType, new NetworkCredential(userName ?? "", password ?? ""));
            return cache;
        }
    }
}
