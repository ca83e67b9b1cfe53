using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Orders byte arrays (database row versions) byte by byte, a shorter prefix first; null sorts first.
    /// </summary>
    public static class ByteArrayComparer
    {
        public static int CompareArray(byte[] x, byte[] y)
        {
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;
            return ((ReadOnlySpan<byte>)x).SequenceCompareTo(y);
        }
    }
}
