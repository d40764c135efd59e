// Stand-in for the video-management host's SDK: the stand-alone environment that adds servers and logs in to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using VideoOS.Platform.SDK.Platform;

namespace VideoOS.Platform.SDK
{
    /// <summary>
    /// Logins succeed only for the server address, user and password of the site file (see SiteHost);
    /// an unknown address fails with ServerNotFoundMIPException, other credentials with InvalidCredentialsMIPException.
    /// </summary>
    public static class Environment
    {
        private class ServerEntry
        {
            public Item SiteItem;
            public CredentialCache Credentials;
            public bool LoggedIn;
        }

        private static readonly List<ServerEntry> servers = new List<ServerEntry>();

        public static void Initialize()
        {
            SiteHost.Load();
        }

        public static void UnInitialize()
        {
            RemoveAllServers();
        }

        /// <summary>Returns the site item of the server at this address, or null when no server answers there.</summary>
        public static Item LoadSiteItem(bool masterOnly, Uri uri, CredentialCache credentialCache)
        {
            // This stub ignores masterOnly and credentialCache and builds the site item from the
            // site file, whereas the SDK contacts the server with the given credentials to load
            // it.
            SiteDefinition site = SiteHost.Current;
            if (!site.Serves(uri))
            {
                return null;
            }
            return SiteItems.ServerItem(site);
        }

        public static Item LoadSiteItem(Uri uri, CredentialCache credentialCache)
        {
            return LoadSiteItem(false, uri, credentialCache);
        }

        public static void AddServer(bool masterOnly, Item siteItem, CredentialCache credentialCache, bool includeChildSites)
        {
            // masterOnly and includeChildSites are ignored here, so only this one server is added,
            // whereas the SDK can also add the child sites below it.
            lock (servers)
            {
                servers.RemoveAll(s => s.SiteItem.FQID.ServerId.Uri == siteItem.FQID.ServerId.Uri);
                servers.Add(new ServerEntry { SiteItem = siteItem, Credentials = credentialCache });
            }
        }

        public static void AddServer(Item siteItem, CredentialCache credentialCache)
        {
            AddServer(false, siteItem, credentialCache, false);
        }

        public static void AddServer(Uri uri, CredentialCache credentialCache)
        {
            Item item = new Item(new FQID(new ServerId { Id = Guid.NewGuid(), Uri = uri }, Guid.Empty, Guid.Empty, FolderType.No, Kind.Server), uri.Host);
            item.FQID.ObjectId = item.FQID.ServerId.Id;
            AddServer(false, item, credentialCache, false);
        }

        public static void Login(Uri uri, bool masterOnly)
        {
            ServerEntry entry = Find(uri);
            SiteDefinition site = SiteHost.Current;
            if (entry == null || !site.Serves(uri))
            {
                throw new ServerNotFoundMIPException(uri == null ? "" : uri.ToString());
            }
            NetworkCredential credential = null;
            foreach (string auth in new[] { "Basic", "Negotiate", "Digest", "NTLM" })
            {
                credential = credential ?? (entry.Credentials == null ? null : entry.Credentials.GetCredential(uri, auth));
            }
            if (credential == null || credential.UserName != site.User || credential.Password != (site.Password ?? ""))
            {
                throw new InvalidCredentialsMIPException(uri.ToString());
            }
            entry.LoggedIn = true;
            entry.SiteItem = SiteItems.ServerItem(site);
        }

        public static void Login(Uri uri)
        {
            Login(uri, false);
        }

        public static bool IsLoggedIn(Uri uri)
        {
            ServerEntry entry = Find(uri);
            return entry != null && entry.LoggedIn;
        }

        public static bool IsServerConnected(Uri uri)
        {
            return IsLoggedIn(uri);
        }

        public static void RemoveServer(Guid serverId)
        {
            lock (servers)
            {
                servers.RemoveAll(s => s.SiteItem.FQID.ServerId.Id == serverId || s.SiteItem.FQID.ObjectId == serverId);
            }
        }

        public static void RemoveServer(Uri uri)
        {
            lock (servers)
            {
                servers.RemoveAll(s => SameServer(s.SiteItem.FQID.ServerId.Uri, uri));
            }
        }

        public static void RemoveAllServers()
        {
            lock (servers)
            {
                servers.Clear();
            }
        }

        public static void Logout()
        {
            lock (servers)
            {
                foreach (ServerEntry entry in servers)
                {
                    entry.LoggedIn = false;
                }
            }
        }

        public static void Logout(Uri uri)
        {
            ServerEntry entry = Find(uri);
            if (entry != null)
            {
                entry.LoggedIn = false;
            }
        }

        /// <summary>The site items of the servers logged in now, master first.</summary>
        internal static List<Item> LoggedInSites()
        {
            lock (servers)
            {
                return servers.Where(s => s.LoggedIn).Select(s => s.SiteItem).ToList();
            }
        }

        private static ServerEntry Find(Uri uri)
        {
            lock (servers)
            {
                return servers.FirstOrDefault(s => SameServer(s.SiteItem.FQID.ServerId.Uri, uri));
            }
        }

        private static bool SameServer(Uri a, Uri b)
        {
            return a != null && b != null
                && Uri.Compare(a, b, UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
