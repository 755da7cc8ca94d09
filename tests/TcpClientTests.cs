/*
 * Checks EvroVan.TcpClient against a loopback TcpListener that each instance opens on a port the
 * system picks. Each case connects, accepts the server-side socket, and then exercises connection
 * state, request and reply through SendPacket, the minimum reply timeout, disconnecting and
 * disposing, and the DisconnectEvent raised when the server goes away.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    // Run alone: Connect waits a fixed second for a connect that Mono completes on the thread
    // pool, which the other tests may keep busy for longer.
    [CollectionDefinition(nameof(TcpClientTests), DisableParallelization = true)]
    [Collection(nameof(TcpClientTests))]
    public class TcpClientTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system assign a free port, which the constructor reads back from
        /// LocalEndpoint.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly EvroVan.TcpClient client = new EvroVan.TcpClient();

        public TcpClientTests()
        {
            listener.Start();
            client.Ip = "127.0.0.1";
            client.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Dispose()
        {
            client.Dispose();
            listener.Stop();
        }

        private Socket ConnectAndAccept()
        {
            Assert.True(client.Connect());
            Socket server = listener.AcceptSocket();
            // The receive timeout keeps the server side from blocking indefinitely when the client
            // sends nothing.
            server.ReceiveTimeout = 5000;
            return server;
        }

        [Fact(Timeout = 10000)]
        public async Task ConnectSucceedsOnlyForAListeningParsableEndpoint()
        {
            // Yielding first makes the body run asynchronously, so the xUnit Timeout can be
            // enforced.
            await Task.Yield();
            using (Socket server = ConnectAndAccept())
            {
                Assert.True(client.IsConnect);
            }

            // A second client on the same port must fail once the listener is stopped.
            var closed = new EvroVan.TcpClient { Ip = "127.0.0.1", Port = client.Port };
            listener.Stop();
            Assert.False(closed.Connect());

            var unparsable = new EvroVan.TcpClient { Ip = "not an address", Port = client.Port };
            Assert.False(unparsable.Connect());
        }

        [Fact(Timeout = 10000)]
        public async Task SendPacketIsTrueOnlyWhenTheServerAnswersInTime()
        {
            await Task.Yield();
            using (Socket server = ConnectAndAccept())
            {
                // The server sends back the bytes of one Receive, which gives SendPacket its
                // reply.
                var echo = Task.Run(() =>
                {
                    var buffer = new byte[64];
                    int n = server.Receive(buffer);
                    server.Send(buffer, n, SocketFlags.None);
                });
                Assert.True(client.SendPacket(Encoding.ASCII.GetBytes("ping")));
                await echo;

                client.Timeout = 200;
                // A 200 ms setting reads back as 500, the smallest value the client keeps.
                Assert.Equal(500, client.Timeout);
                var started = DateTime.UtcNow;
                Assert.False(client.SendPacket(Encoding.ASCII.GetBytes("silence")));
                // With no reply, SendPacket fails only after about the 500 ms timeout, checked
                // with 50 ms of slack.
                Assert.True(DateTime.UtcNow - started >= TimeSpan.FromMilliseconds(450));
            }
        }

        [Fact(Timeout = 10000)]
        public async Task DisconnectAndDisposeCloseTheConnection()
        {
            await Task.Yield();
            using (Socket server = ConnectAndAccept())
            {
                Assert.True(client.Disconnect());
                Assert.False(client.IsConnect);
                Assert.False(client.SendPacket(new byte[] { 1 }));
                // A zero-byte Receive on the server means the client closed the connection in an
                // orderly way.
                Assert.Equal(0, server.Receive(new byte[8]));

                Assert.True(client.Connect());
                using (Socket second = listener.AcceptSocket())
                {
                    // Disposing while connected must also close the second connection.
                    client.Dispose();
                    second.ReceiveTimeout = 5000;
                    Assert.Equal(0, second.Receive(new byte[8]));
                }
            }
        }

        [Theory(Timeout = 10000)]
        [InlineData(true)]
        [InlineData(false)]
        public async Task ServerResetOrCloseRaisesDisconnectEvent(bool reset)
        {
            await Task.Yield();
            var raised = new ManualResetEventSlim();
            client.DisconnectEvent += (s, e) => raised.Set();
            Socket server = ConnectAndAccept();
            if (reset)
            {
                // Linger on with zero time makes Close send a reset instead of a normal close;
                // either way DisconnectEvent must be raised within five seconds.
                server.LingerState = new LingerOption(true, 0);
            }
            server.Close();
            Assert.True(raised.Wait(5000));
        }
    }
}
