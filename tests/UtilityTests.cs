using System;
using CruiserUtility;
using OverClock;
using Xunit;

namespace Tests
{
    public class UtilityTests
    {
        [Fact]
        public void RawDeserializeReadsValuesAtOffsets()
        {
            byte[] data = new byte[64];
            BitConverter.GetBytes(41u).CopyTo(data, 0);
            BitConverter.GetBytes(1.25f).CopyTo(data, 4);
            data[12] = 1;
            // Offset 31 is not a multiple of 4, so the int is read unaligned.
            BitConverter.GetBytes(-7).CopyTo(data, 31);

            Assert.Equal(41u, (uint)Utility.RawDeserialize(data, 0, typeof(uint)));
            Assert.Equal(1.25f, (float)Utility.RawDeserialize(data, 4, typeof(float)));
            Assert.Equal((byte)1, (byte)Utility.RawDeserialize(data, 12, typeof(byte)));
            // The same byte, 1, reads as true, and the untouched zero at 13 reads as false.
            Assert.True((bool)Utility.RawDeserialize(data, 12, typeof(bool)));
            Assert.False((bool)Utility.RawDeserialize(data, 13, typeof(bool)));
            Assert.Equal(-7, (int)Utility.RawDeserialize(data, 31, typeof(int)));
        }

        /// <summary>
        /// The pages decode these structs from bytes the service lays out: Value follows Id at
        /// offset 8, and the benchmark's long Timestamp follows the int Status at offset 32.
        /// </summary>
        [Fact]
        public void RawDeserializeReadsThePagesStructLayouts()
        {
            byte[] monitor = new byte[256];
            BitConverter.GetBytes((uint)MONITOR_ID.PackageTemperature).CopyTo(monitor, 0);
            // Bytes 4 to 7 stay zero as the padding before the double.
            BitConverter.GetBytes(61.5).CopyTo(monitor, 8);
            MonitorData data = (MonitorData)Utility.RawDeserialize(monitor, 0, typeof(MonitorData));
            Assert.Equal(MONITOR_ID.PackageTemperature, data.Id);
            Assert.Equal(61.5, data.Value);

            byte[] benchmark = new byte[256];
            BitConverter.GetBytes(1234.5).CopyTo(benchmark, 0);
            BitConverter.GetBytes(88.0).CopyTo(benchmark, 8);
            BitConverter.GetBytes(4.6).CopyTo(benchmark, 16);
            BitConverter.GetBytes((int)BenchMarkStatus.BenchmarkSuccess).CopyTo(benchmark, 24);
            BitConverter.GetBytes(1765000000L).CopyTo(benchmark, 32);
            XtuBenchmarkData result = (XtuBenchmarkData)Utility.RawDeserialize(benchmark, 0, typeof(XtuBenchmarkData));
            Assert.Equal(1234.5, result.BenchmarkScore);
            Assert.Equal(88.0, result.HighestCpuTemperature);
            Assert.Equal(4.6, result.MaxCpuFrequency);
            Assert.Equal((int)BenchMarkStatus.BenchmarkSuccess, result.Status);
            Assert.Equal(1765000000L, result.Timestamp);
        }
    }
}
