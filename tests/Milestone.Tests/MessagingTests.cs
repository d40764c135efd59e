/*
 * Checks that typed and untyped MIP messengers on the test site deliver to the other party and not
 * back to the sender. AssertOnlyOtherReceives carries the shared pattern: it subscribes both
 * sides, sends one Reading, waits for the receiver to get it with its fields intact, then waits a
 * little more and checks the sender received nothing. External messengers are tried with both
 * serializer settings and with a cleared SourceID. Internal messengers pair an internal plug-in
 * side with an external-communication server side. Plug-in messengers carry plain objects and stop
 * delivering once MIPMessengerManager.Close has run.
 */
using System;
using System.Collections.Concurrent;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Milestone;
using SolvaVex.Core.Milestone.ExternalComponents;
using SolvaVex.Core.Milestone.PluginComponents;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using Xunit;

namespace Milestone.Tests
{
    public class Reading
    {
        public string Plate { get; set; }
        public int Count { get; set; }
    }

    public class MessagingTests
    {
        /// <summary>
        /// The two subscription callbacks attach handlers before send runs, so the message cannot
        /// arrive before anyone is listening.
        /// </summary>
        private static void AssertOnlyOtherReceives(Action<Reading> send, Action<EventHandler<MIPMessageEventArgs<Reading>>> ownReceived, Action<EventHandler<MIPMessageEventArgs<Reading>>> otherReceived)
        {
            var own = new ConcurrentQueue<Reading>();
            var other = new ConcurrentQueue<Reading>();
            ownReceived((s, e) => own.Enqueue(e.GetMIPMessage()));
            otherReceived((s, e) => other.Enqueue(e.GetMIPMessage()));
            send(new Reading { Plate = "AB12CDE", Count = 3 });
            // Exactly one delivery is required; a duplicate would leave the count at 2 and fail
            // the wait.
            Assert.True(Site.WaitFor(() => other.Count == 1));
            Reading got;
            other.TryPeek(out got);
            Assert.Equal("AB12CDE", got.Plate);
            Assert.Equal(3, got.Count);
            // The pause gives any echo back to the sender time to arrive; without it, own could be
            // empty only because delivery had not happened yet.
            System.Threading.Thread.Sleep(300);
            Assert.Empty(own);
        }

        [Fact]
        public void ExternalMessengersExchangeTypedMessages()
        {
            FQID site = Site.Login();
            // Message communication for the server is started before any external messenger is
            // built.
            MessageCommunicationManager.Start(site.ServerId);
            // Runs the same exchange with netSerializer true and then false, building new
            // messengers for each pass and closing them before the next.
            foreach (bool netSerializer in new[] { true, false })
            {
                var plugin = new ExternalMIPMessenger<Reading>(site, "Readings", "2", MIPMessagingDirection.Bi_Directional, netSerializer);
                var server = new ExternalMIPMessenger<Reading>(site, "Readings", "2", MIPMessagingDirection.Bi_Directional, netSerializer);
                AssertOnlyOtherReceives(m => plugin.SendMessage(m), h => plugin.MessageReceived += h, h => server.MessageReceived += h);
                plugin.Close();
                server.Close();
            }

            // A messenger left without its endpoint (the lookup throws while the SDK is not ready) still receives.
            var sender = new ExternalMIPMessenger<Reading>(site, "Readings", "3", MIPMessagingDirection.Bi_Directional);
            // The object initializer runs after the constructor, so this clears whatever SourceID
            // construction set.
            var late = new ExternalMIPMessenger<Reading>(site, "Readings", "3", MIPMessagingDirection.Bi_Directional) { SourceID = null };
            AssertOnlyOtherReceives(m => sender.SendMessage(m), h => sender.MessageReceived += h, h => late.MessageReceived += h);
            sender.Close();
            late.Close();
        }

        [Fact]
        public void InternalMessengersExchangeTypedMessages()
        {
            FQID site = Site.Login();
            // The plug-in side uses the site FQID with internal messaging, while the server side
            // uses site.ServerId with external message communication.
            var plugin = new InternalMIPMessenger<Reading>(site, "Readings", "1", MIPMessagingType.MIP_Messaging_Internal, MIPMessagingDirection.Bi_Directional);
            var server = new InternalMIPMessenger<Reading>(site.ServerId, "Readings", "1", MIPMessagingType.MIP_Message_Communication_External, MIPMessagingDirection.Bi_Directional);
            AssertOnlyOtherReceives(m => plugin.SendMessage(m), h => plugin.MessageReceived += h, h => server.MessageReceived += h);
            plugin.Close();
            server.Close();

            // This time the receiver with the cleared SourceID is created before the sender.
            var late = new InternalMIPMessenger<Reading>(site.ServerId, "Readings", "1", MIPMessagingType.MIP_Message_Communication_External, MIPMessagingDirection.Bi_Directional) { SourceID = null };
            var sender = new InternalMIPMessenger<Reading>(site, "Readings", "1", MIPMessagingType.MIP_Messaging_Internal, MIPMessagingDirection.Bi_Directional);
            AssertOnlyOtherReceives(m => sender.SendMessage(m), h => sender.MessageReceived += h, h => late.MessageReceived += h);
            sender.Close();
            late.Close();
        }

        [Fact]
        public void PluginMessengersDeliverThroughTheManager()
        {
            FQID site = Site.Login();
            // An outgoing-only messenger using external communication sends to a bi-directional
            // internal messenger built without an FQID.
            var sender = new MIPPluginMessenger(site, "Status", MIPMessagingType.MIP_Message_Communication_External, MIPMessagingDirection.Outgoing);
            var receiver = new MIPPluginMessenger("Status", MIPMessagingType.MIP_Messaging_Internal, MIPMessagingDirection.Bi_Directional);
            var received = new ConcurrentQueue<object>();
            // Only the Data payload is kept, so the final comparison is on the raw objects sent.
            receiver.MessageReceived += (s, e) => received.Enqueue(e.Milestone_Message.Data);
            sender.SendMessage("ready");
            Assert.True(Site.WaitFor(() => received.Count == 1));
            // Internal messages stay in this process, so they arrive without the server's message communication.
            MessageCommunicationManager.Stop(site.ServerId);
            // A throw-away outgoing messenger is enough, because the receiver listens by message
            // name.
            new MIPPluginMessenger("Status", MIPMessagingType.MIP_Messaging_Internal, MIPMessagingDirection.Outgoing).SendMessage("local");
            Assert.True(Site.WaitFor(() => received.Count == 2));
            // After the manager is closed, a message with the same name sent straight through
            // EnvironmentManager must not reach the receiver. The pause and exact array check
            // prove that only "ready" and "local" arrived, in that order.
            MIPMessengerManager.Close();
            EnvironmentManager.Instance.SendMessage(new Message("Status", "after close"));
            System.Threading.Thread.Sleep(300);
            Assert.Equal(new object[] { "ready", "local" }, received.ToArray());
        }
    }
}
