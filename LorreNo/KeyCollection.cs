using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace LorreNo
{
    /// <summary>
    /// A macro's key sequence, and its byte form in the registry: each entry takes 8 bytes, the
    /// type (1), the key (1), the scan code (2) and the delay (4), in the machine's byte order.
    /// </summary>
    public class KeyCollection : ObservableCollection<KeyInfo>, ICloneable
    {
        private const int EntrySize = 8;

        public KeyCollection()
        {
        }

        public KeyCollection(List<KeyInfo> keys) : base(keys)
        {
        }

        /// <summary>
        /// A separate list of copies of the entries, so editing one list leaves the other as it
        /// was.
        /// </summary>
        public object Clone()
        {
            return new KeyCollection(this.Select(key => new KeyInfo
            {
                VKey = key.VKey,
                Timestamp = key.Timestamp,
                Type = key.Type,
                ScanCode = key.ScanCode,
                DelayTime = key.DelayTime
            }).ToList());
        }

        /// <summary>
        /// The UserInputData value: delays in milliseconds.
        /// </summary>
        public byte[] SetBytesToEC()
        {
            return this.ToBytes(1);
        }

        /// <summary>
        /// The Data value the keyboard plays: delays in 10 ms units.
        /// </summary>
        public byte[] SetBytesToEC10MsBase()
        {
            return this.ToBytes(10);
        }

        /// <summary>
        /// Replaces the entries with those SetBytesToEC wrote. Null or empty bytes leave the
        /// collection empty.
        /// </summary>
        public void GetBytesFromEC(byte[] data)
        {
            this.Clear();
            for (int offset = 0; data != null && offset + EntrySize <= data.Length; offset += EntrySize)
            {
                this.Add(new KeyInfo
                {
                    Type = (KeyInfoType)data[offset],
                    VKey = (Key)data[offset + 1],
                    ScanCode = BitConverter.ToUInt16(data, offset + 2),
                    DelayTime = BitConverter.ToInt32(data, offset + 4)
                });
            }
        }

        private byte[] ToBytes(int delayUnit)
        {
            byte[] data = new byte[this.Count * EntrySize];
            for (int i = 0; i < this.Count; i++)
            {
                int offset = i * EntrySize;
                data[offset] = (byte)this[i].Type;
                data[offset + 1] = (byte)this[i].VKey;
                BitConverter.GetBytes((ushort)this[i].ScanCode).CopyTo(data, offset + 2);
                BitConverter.GetBytes(this[i].DelayTime / delayUnit).CopyTo(data, offset + 4);
            }
            return data;
        }
    }
}
