/*
 * Drives one server connection manager through a refused login, an accepted one, a dropped SDK
 * session and a stopped message communication, checking after each step whether the server reports
 * itself logged in. A refused login must add nothing to UsedServers, while the accepted one must
 * list the site's camera under the new server. The finally block closes the manager, so it is
 * released even when an assertion fails.
 */
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Milestone.ExternalComponents;
using VideoOS.Platform;
using Xunit;

namespace Milestone.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void LogsInToTheSiteAndAgainAfterADrop()
        {
            Site.Login();
            XProtectServerConnectionManager manager = new XProtectServerConnectionManager(false);
            try
            {
                Assert.False(manager.LoginToServer(Site.Uri, AuthorizationType.Basic_User, "admin", "wrong"));
                Assert.Empty(manager.UsedServers);

                Assert.True(manager.LoginToServer(Site.Uri, AuthorizationType.Basic_User, "admin", "secret", "", true));
                XProtectServer server = manager.UsedServers[0];
                Assert.True(server.CheckLoggedInStatus);
                Assert.Contains(server.CamerasForThisServer, c => c.FQID.ObjectId == Site.CameraId);

                // A dropped session is what the login checker finds; it logs out and in again.
                VideoOS.Platform.SDK.Environment.Logout(new System.Uri(Site.Uri));
                Assert.False(server.CheckLoggedInStatus);
                // Logging out first and then in again is the same recovery order the login checker
                // follows.
                server.LogoutServer();
                Assert.True(server.LoginServer());
                Assert.True(server.CheckLoggedInStatus);

                // Logged in by the SDK but without the server's message communication counts as logged out.
                VideoOS.Platform.Messaging.MessageCommunicationManager.Stop(server.ServerItem.FQID.ServerId);
                // Stop removes the server's entry so Get returns null, closes the communication
                // and raises ConnectionStateChangedEvent, while the SDK session itself stays
                // logged in.
                Assert.False(server.CheckLoggedInStatus);
            }
            finally
            {
                manager.Close();
            }
        }
    }
}
