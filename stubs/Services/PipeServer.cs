// Part of the services stand-in: serves one named pipe, any number of clients at once, with the
// shared library's framing. Each request is handed to the service with the connection to answer on.
using System;
using System.IO.Pipes;
using System.Threading;
using PipeClient;

namespace Services
{
    public class PipeServer
    {
        private readonly string pipeName;
        private readonly Action<PipeData, PipeProtocol> handle;

        public PipeServer(string pipeName, Action<PipeData, PipeProtocol> handle)
        {
            this.pipeName = pipeName;
            this.handle = handle;
        }

        /// <summary>
        /// The first pipe instance exists when this returns, so a client can connect at once.
        /// </summary>
        public void Start()
        {
            NamedPipeServerStream first = this.NewInstance();
            Thread accept = new Thread(() => this.AcceptLoop(first));
            accept.IsBackground = true;
            accept.Start();
        }

        private NamedPipeServerStream NewInstance()
        {
            return new NamedPipeServerStream(this.pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private void AcceptLoop(NamedPipeServerStream waiting)
        {
            while (true)
            {
                waiting.WaitForConnection();
                NamedPipeServerStream connected = waiting;
                Thread serve = new Thread(() => this.Serve(connected));
                serve.IsBackground = true;
                serve.Start();
                waiting = this.NewInstance();
            }
        }

        private void Serve(NamedPipeServerStream connection)
        {
            using (connection)
            {
                PipeProtocol protocol = new PipeProtocol(connection);
                PipeData request;
                while ((request = protocol.Read()) != null)
                {
                    this.handle(request, protocol);
                }
            }
        }
    }
}
