using System;
using CruiserUtility;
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
            BitConverter.GetBytes(-7).CopyTo(data, 31);

            Assert.Equal(41u, (uint)Utility.RawDeserialize(data, 0, typeof(uint)));
            Assert.Equal(1.25f, (float)Utility.RawDeserialize(data, 4, typeof(float)));
            Assert.Equal((byte)1, (byte)Utility.RawDeserialize(data, 12, typeof(byte)));
            Assert.True((bool)Utility.RawDeserialize(data, 12, typeof(bool)));
            Assert.False((bool)Utility.RawDeserialize(data, 13, typeof(bool)));
            Assert.Equal(-7, (int)Utility.RawDeserialize(data, 31, typeof(int)));
        }
    }
}
