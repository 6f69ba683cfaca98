using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace PipeClient
{
    /// <summary>
    /// One message on a pipe: its command id and its bytes. Data may be null.
    /// </summary>
    public class PipeData
    {
        public UInt16 commandId;
        public byte[] Data;
    }

    public delegate void DataReceivedEventHandler(object sender, PipeData rc);

    /// <summary>
    /// Frames messages on a pipe stream, both ends alike: the command id (2 bytes), the data
    /// length (4 bytes, -1 for null data), then the data, in the machine's byte order.
    /// </summary>
    public class PipeProtocol
    {
        private readonly Stream stream;
        private readonly object writeLock = new object();

        public PipeProtocol(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Returns false when the pipe is closed or broken.
        /// </summary>
        public bool Write(PipeData data)
        {
            int length = data.Data == null ? -1 : data.Data.Length;
            byte[] frame = new byte[6 + Math.Max(length, 0)];
            BitConverter.GetBytes(data.commandId).CopyTo(frame, 0);
            BitConverter.GetBytes(length).CopyTo(frame, 2);
            if (length > 0)
            {
                data.Data.CopyTo(frame, 6);
            }

            try
            {
                lock (this.writeLock)
                {
                    this.stream.Write(frame, 0, frame.Length);
                    this.stream.Flush();
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Blocks for the next message. Returns null once the pipe is closed or broken.
        /// </summary>
        public PipeData Read()
        {
            byte[] header = this.ReadExactly(6);
            if (header == null)
            {
                return null;
            }

            PipeData data = new PipeData();
            data.commandId = BitConverter.ToUInt16(header, 0);
            int length = BitConverter.ToInt32(header, 2);
            if (length >= 0)
            {
                data.Data = this.ReadExactly(length);
                if (data.Data == null)
                {
                    return null;
                }
            }
            return data;
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            try
            {
                for (int read = 0; read < count;)
                {
                    int n = this.stream.Read(buffer, read, count - read);
                    if (n <= 0)
                    {
                        return null;
                    }
                    read += n;
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return null;
            }
            return buffer;
        }
    }

    /// <summary>
    /// A named-pipe client. A path "\\.\pipe\NAME" opens pipe NAME on this machine. Each message
    /// that arrives raises DataReceived on the SynchronizationContext that was current when the
    /// client was created, or on the reader thread where there was none.
    /// </summary>
    public class PipeClientBase
    {
        private const int ConnectTimeout = 1000;
        private readonly string serverName;
        private readonly string pipeName;
        private readonly SynchronizationContext context;
        private NamedPipeClientStream stream;

        /// <summary>
        /// Null until Connect succeeds, and again after Disconnect.
        /// </summary>
        protected PipeProtocol protocol;

        public event DataReceivedEventHandler DataReceived;

        public PipeClientBase(string path)
        {
            string[] parts = path.TrimStart('\\').Split(new[] { '\\' }, 3);
            this.serverName = parts[0];
            this.pipeName = parts[2];
            this.context = SynchronizationContext.Current;
        }

        /// <summary>
        /// With no server to answer, the client stays unconnected and every write returns false.
        /// </summary>
        public void Connect()
        {
            NamedPipeClientStream client = new NamedPipeClientStream(this.serverName, this.pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                client.Connect(ConnectTimeout);
            }
            catch (Exception e) when (e is TimeoutException || e is IOException)
            {
                client.Dispose();
                return;
            }

            this.stream = client;
            PipeProtocol reading = new PipeProtocol(client);
            this.protocol = reading;
            Thread reader = new Thread(() => this.ReadLoop(reading));
            reader.IsBackground = true;
            reader.Start();
        }

        public void Disconnect()
        {
            this.protocol = null;
            if (this.stream != null)
            {
                this.stream.Dispose();
                this.stream = null;
            }
        }

        private void ReadLoop(PipeProtocol reading)
        {
            PipeData data;
            while ((data = reading.Read()) != null)
            {
                PipeData message = data;
                if (this.context != null)
                {
                    this.context.Post(state => this.OnDataReceived(message), null);
                }
                else
                {
                    this.OnDataReceived(message);
                }
            }
        }

        private void OnDataReceived(PipeData data)
        {
            DataReceivedEventHandler handler = this.DataReceived;
            if (handler != null)
            {
                handler(this, data);
            }
        }
    }
}
