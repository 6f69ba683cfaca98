using System;
using System.IO.Pipes;
using System.Threading;
using PipeClient;
using Xunit;

namespace Tests
{
    public class PipeClientTests
    {
        /// <summary>
        /// Exposes the protected protocol the way OCPipeClient's requests use it.
        /// </summary>
        private class Client : PipeClientBase
        {
            public Client(string path) : base(path)
            {
            }

            public bool Send(PipeData data)
            {
                // protocol stays null until a connection succeeds, so a write before that gives
                // false instead of throwing.
                return this.protocol != null && this.protocol.Write(data);
            }
        }

        [Fact]
        public void MessagesTravelBothWaysThroughTheFraming()
        {
            string name = "tests-" + Guid.NewGuid().ToString("N");
            // One instance is enough, since only this client connects.
            using (NamedPipeServerStream server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                Client client = new Client(@"\\.\pipe\" + name);
                PipeData received = null;
                ManualResetEventSlim arrived = new ManualResetEventSlim();
                client.DataReceived += (sender, rc) => { received = rc; arrived.Set(); };

                // WaitForConnection blocks until the client connects, so it runs on its own
                // thread. Join makes sure the server side is connected before it writes.
                Thread accept = new Thread(() => server.WaitForConnection());
                accept.Start();
                client.Connect();
                accept.Join();

                PipeProtocol serverSide = new PipeProtocol(server);
                Assert.True(serverSide.Write(new PipeData { commandId = 0xB6, Data = new byte[] { 4, 0, 0, 0 } }));
                // DataReceived may be raised on another thread, so the test waits up to 5 s for
                // it.
                Assert.True(arrived.Wait(5000));
                Assert.Equal(0xB6, received.commandId);
                Assert.Equal(new byte[] { 4, 0, 0, 0 }, received.Data);

                // Two writes back to back read as two messages. The pipe is in byte mode, so only
                // the framing keeps them apart.
                Assert.True(client.Send(new PipeData { commandId = 183, Data = new byte[] { 1, 2, 3 } }));
                Assert.True(client.Send(new PipeData { commandId = 187 }));
                PipeData first = serverSide.Read();
                PipeData second = serverSide.Read();
                Assert.Equal(183, first.commandId);
                Assert.Equal(new byte[] { 1, 2, 3 }, first.Data);
                Assert.Equal(187, second.commandId);
                // A message sent without Data comes back with null Data, not an empty array.
                Assert.Null(second.Data);

                client.Disconnect();
                Assert.Null(serverSide.Read());
            }
        }

        [Fact]
        public void WriteBeforeConnectOrWithNoServerReturnsFalse()
        {
            Client client = new Client(@"\\.\pipe\tests-absent-" + Guid.NewGuid().ToString("N"));
            Assert.False(client.Send(new PipeData { commandId = 188 }));
            client.Connect();
            // Connect with no server does not throw, and the write still fails.
            Assert.False(client.Send(new PipeData { commandId = 188 }));
        }
    }
}
