using System;
using CruiserUtility;
using OverClock;
using PipeClient;
using Services;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each request path the OverClock pages use, through OCPipeClient against the service
    /// stand-in, decoding the reply as the page does.
    /// </summary>
    public class OverClockServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own service and pipe,
        /// and a tuning change never reaches another test.
        /// </summary>
        private readonly OverClockService service = new OverClockService();
        private readonly OCPipeClient client;
        private readonly Replies replies;

        public OverClockServiceTests()
        {
            this.client = new OCPipeClient(Replies.Serve(this.service.Handle));
            this.replies = new Replies(this.client);
            this.client.Connect();
        }

        [Fact]
        public void ServiceStatusReportsRunning()
        {
            Assert.True(this.client.GetXtuServiceStatus());
            PipeData rc = this.replies.Next((int)OverClockCommandID.COMMAND_XTU_SERVICE_STATUS_REPORT);
            Assert.True(BitConverter.ToBoolean(rc.Data, 0));
        }

        [Fact]
        public void PhysicalCoresAndMonitoringValues()
        {
            Assert.True(this.client.GetPhysicalCores());
            PipeData rc = this.replies.Next((ushort)COMMAND_ID.GET_TUNING_USENUM_EX);
            Assert.Equal(4u, (uint)Utility.RawDeserialize(rc.Data, 0, typeof(uint)));

            Assert.True(this.client.GetMonitoringValue((ulong)MONITOR_ID.MaxProcessorFrequency));
            MonitorData data = (MonitorData)Utility.RawDeserialize(this.replies.Next(0xB5).Data, 0, typeof(MonitorData));
            Assert.Equal(MONITOR_ID.MaxProcessorFrequency, data.Id);
            Assert.Equal(4.6, data.Value, 3);
        }

        [Fact]
        public void TuningProposalChangesTheNextControlReply()
        {
            Assert.Equal(43f, this.ReadControl(CONTROL_ID.PROCESSOR_CORE_RATIO).ActiveValue);

            // 45 lies within the control's 8 to 50, so the service accepts it.
            CruiserTuningProposal proposal = new CruiserTuningProposal((uint)CONTROL_ID.PROCESSOR_CORE_RATIO, 45f, false);
            Assert.True(this.client.Tuning(proposal));
            PipeData rc = this.replies.Next((ushort)COMMAND_ID.GET_TUNING_CONTROLSETTING_EX);
            Assert.Equal((uint)CONTROL_ID.PROCESSOR_CORE_RATIO, (uint)Utility.RawDeserialize(rc.Data, 0, typeof(uint)));
            // Offset 9 holds the Result byte, which is 1 when the value was set.
            Assert.True(Convert.ToBoolean((byte)Utility.RawDeserialize(rc.Data, 9, typeof(byte))));

            CruiserClientTuningControl control = this.ReadControl(CONTROL_ID.PROCESSOR_CORE_RATIO);
            Assert.Equal(45f, control.ActiveValue);
            // Tuning changes only the active value. The default and the bounds stay as the service
            // built them.
            Assert.Equal(43f, control.DefaultValue);
            Assert.Equal(8f, control.MinPossibleValue);
            Assert.Equal(50f, control.MaxPossibleValue);
        }

        [Fact]
        public void BenchmarkRunReportsProgressThenAScore()
        {
            Assert.True(this.client.StartBenchmark());
            // Progress comes in steps of 10 every 300 ms, so the whole run, about 3.3 s, fits
            // within Next's 10 s wait.
            Assert.Equal(0.0, BitConverter.ToDouble(this.replies.Next(0xB3).Data, 0));
            PipeData rc = this.replies.Next(0xB4);
            XtuBenchmarkData data = (XtuBenchmarkData)Utility.RawDeserialize(rc.Data, 0, typeof(XtuBenchmarkData));
            Assert.True(data.BenchmarkScore > 0);
            Assert.Equal((int)BenchMarkStatus.BenchmarkSuccess, data.Status);
        }

        [Fact]
        public void StopBenchmarkTellsAUserCancelFromAnotherStop()
        {
            foreach (bool userCancel in new[] { true, false })
            {
                Assert.True(this.client.StartBenchmark());
                Assert.True(this.client.StopBenchmark(userCancel));
                // The service answers requests in order, so this reply follows the stop's handling.
                Assert.True(this.client.GetXtuServiceStatus());
                this.replies.Next((int)OverClockCommandID.COMMAND_XTU_SERVICE_STATUS_REPORT);
                Assert.Equal(userCancel, this.service.StoppedByUser);
            }
        }

        /// <summary>
        /// Requests a control and decodes the reply at PageTunning's offsets.
        /// </summary>
        private CruiserClientTuningControl ReadControl(CONTROL_ID id)
        {
            Assert.True(this.client.GetTuningControl((uint)id));
            byte[] data = this.replies.Next((ushort)COMMAND_ID.GET_TUNING_CONTROLSETTING_ALL_EX).Data;
            CruiserClientTuningControl control = new CruiserClientTuningControl();
            control.Id = (uint)Utility.RawDeserialize(data, 0, typeof(uint));
            control.DefaultValue = (float)Utility.RawDeserialize(data, 4, typeof(float));
            control.ActiveValue = (float)Utility.RawDeserialize(data, 8, typeof(float));
            // Bytes 12 to 22 hold the flag bytes, Ratio and TrailLength, which the tests leave
            // unread.
            control.MinPossibleValue = (float)Utility.RawDeserialize(data, 23, typeof(float));
            control.MaxPossibleValue = (float)Utility.RawDeserialize(data, 27, typeof(float));
            Assert.Equal((uint)id, control.Id);
            return control;
        }
    }
}
