using System;
using System.Runtime.InteropServices;

namespace CruiserUtility
{
    public static class Utility
    {
        /// <summary>
        /// Reads a value of the given type from data at offset, in the type's marshalled layout
        /// (a bool takes 4 bytes there, as a Win32 BOOL).
        /// </summary>
        public static object RawDeserialize(byte[] data, int offset, Type type)
        {
            int size = Marshal.SizeOf(type);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(data, offset, buffer, size);
                return Marshal.PtrToStructure(buffer, type);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
