/*
 * Shared test fixture for the tests that use the site. The first use of Site writes a site
 * description into a fresh temp folder and points VIDEOHOST_SITE_FILE at it. Login then
 * initializes the SDK, adds the server at Uri with Basic credentials, logs in and returns the
 * master site. WaitFor polls conditions that become true asynchronously. Test parallelization is
 * switched off for the assembly because the tests share static SDK and environment state.
 */
using System;
using System.IO;
using System.Threading;
using VideoOS.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Milestone.Tests
{
    /// <summary>Writes the video-host stand-in's site file and logs in to that site.</summary>
    internal static class Site
    {
        public const string Uri = "http://localhost:8081/";
        public static readonly Guid CameraId = new Guid("7d2f6a3e-1c44-4b7e-9a50-3c1f2e4d5a61");
        /// <summary>
        /// Unique per run; the whole folder and its contents are deleted when the process exits.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "milestone-tests-" + Guid.NewGuid().ToString("N"));

        static Site()
        {
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(Folder, true);
            string file = Path.Combine(Folder, "site.txt");
            // Describes one camera with CameraId, named Entrance and carrying a pair of
            // coordinates, plus two roles with their members. The other tests assert against these
            // exact values.
            File.WriteAllText(file, "server=" + Uri + "\nname=Test site\nuser=admin\npassword=secret\ngroup=Lobby\ncamera=" + CameraId + ";Entrance;;12.5 55.7\n"
                + "role=Operators;UserDefined\nmember=bob;S-1-5-21-1002\nmember=carol;S-1-5-21-1003\nrole=Administrators;Adminstrative\nmember=alice;S-1-5-21-1001\n");
            // Set only after the file is complete, so anything reading the variable finds the full
            // contents.
            System.Environment.SetEnvironmentVariable("VIDEOHOST_SITE_FILE", file);
        }

        public static FQID Login()
        {
            VideoOS.Platform.SDK.Environment.Initialize();
            System.Uri uri = new System.Uri(Uri);
            var credentials = VideoOS.Platform.Login.Util.BuildCredentialCache(uri, "admin", "secret", "Basic");
            VideoOS.Platform.SDK.Environment.AddServer(VideoOS.Platform.SDK.Environment.LoadSiteItem(uri, credentials), credentials);
            VideoOS.Platform.SDK.Environment.Login(uri);
            return EnvironmentManager.Instance.MasterSite;
        }

        /// <summary>
        /// Sleeps 50 ms between checks until the time is spent; the default 5000 allows up to 100
        /// sleeps. It re-evaluates once at the end, so a condition that turns true during the last
        /// sleep still passes.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            for (int waited = 0; !condition() && waited < milliseconds; waited += 50)
            {
                Thread.Sleep(50);
            }
            return condition();
        }
    }
}
