/*
 * Pack = 1 removes all padding, so the fields occupy exactly 16 consecutive bytes in their
 * declared order.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Licorice
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LicoriceBlock
    {
        public uint Expiration;
        public uint Generation;
        public byte Product;
        public byte Flags;
        public ushort Count;
        public ushort Random;
        public byte Type;
        public byte Shuffle;
    }
}
