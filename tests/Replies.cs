using System;
using System.Collections.Concurrent;
using PipeClient;
using Services;

namespace Tests
{
    /// <summary>
    /// Starts a service stand-in on a pipe of its own and collects what a client receives.
    /// </summary>
    public class Replies
    {
        private readonly BlockingCollection<PipeData> received = new BlockingCollection<PipeData>();

        public static string Serve(Action<PipeData, PipeProtocol> handle)
        {
            string name = "tests-" + Guid.NewGuid().ToString("N");
            new PipeServer(name, handle).Start();
            return @"\\.\pipe\" + name;
        }

        public Replies(PipeClientBase client)
        {
            client.DataReceived += (sender, rc) => this.received.Add(rc);
        }

        /// <summary>
        /// The next message with the given command id; messages with other ids are passed over.
        /// </summary>
        public PipeData Next(int commandId)
        {
            PipeData data;
            while (this.received.TryTake(out data, 10000))
            {
                if (data.commandId == commandId)
                {
                    return data;
                }
            }
            throw new TimeoutException("No reply " + commandId);
        }
    }
}
