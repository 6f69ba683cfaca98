using System.Text;
using OverClockAMD.PipeClientAMD;
using PipeClient;
using Services;
using Xunit;

namespace Tests
{
    public class OverClockAmdTests
    {
        /// <summary>
        /// Splits a reply's fields as PageWireFram's Pipe_DataReceived does.
        /// </summary>
        private static string[] Fields(PipeData rc)
        {
            // NULs are removed first, so any padding after the text does not end up in the last
            // field.
            return Encoding.ASCII.GetString(rc.Data).Replace("\0", string.Empty).Split(',');
        }

        [Fact]
        public void DefaultsParseAndSetValuesShowInTheCurrentReply()
        {
            OCAMDPipeClient client = new OCAMDPipeClient(Replies.Serve(new AmdService().Handle));
            Replies replies = new Replies(client);
            client.Connect();

            Assert.True(client.GetDefault());
            string[] defaults = Fields(replies.Next((int)OverClockCommandID.COMMAND_GetDefault));
            Assert.Equal(36, int.Parse(defaults[0]));
            Assert.Equal(1.25, double.Parse(defaults[1]));
            Assert.Equal(3600, double.Parse(defaults[2]));

            Assert.True(client.SetMultiper(40));
            Assert.True(client.SetVoltage(1.3));
            // The server handles one connection's requests in order, so both sets are applied
            // before this request.
            Assert.True(client.GetCurrent());
            string[] current = Fields(replies.Next((int)OverClockCommandID.COMMAND_GetCurrent));
            Assert.Equal(40, int.Parse(current[0]));
            Assert.Equal(1.3, double.Parse(current[1]));
            // The frequency field tracks the multiplier at 100 per step: 36 gives 3600 and 40
            // gives 4000.
            Assert.Equal(4000, double.Parse(current[2]));

            Assert.True(client.GetFrequency());
            Assert.Equal(4000, double.Parse(Fields(replies.Next((int)OverClockCommandID.COMMAND_GetFrequency))[0]));
        }
    }
}
