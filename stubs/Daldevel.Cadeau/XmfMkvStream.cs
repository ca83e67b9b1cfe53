// Stand-in for the maker's session recording library (not in the first commit): the stream an XmfRecorder writes
// into (through bb's handle) and the recorder's caller reads the recorded bytes from.
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Cadeau
{
    public class XmfMkvStream
    {
        public readonly BipBuffer bb = new BipBuffer();

        public int Read(byte[] data, int offset, int count) => bb.Read(data, offset, count);
    }

    /// <summary>
    /// A byte queue; Handle lets native-style callers (XmfRecorder.SetBipBuffer) name it.
    /// </summary>
    public class BipBuffer
    {
        private readonly object sync = new object();
        private byte[] data = new byte[0];
        private GCHandle handle;

        public IntPtr Handle
        {
            get
            {
                if (!handle.IsAllocated)
                {
                    handle = GCHandle.Alloc(this);
                }
                return GCHandle.ToIntPtr(handle);
            }
        }

        public ulong GetUsedSize()
        {
            lock (sync)
            {
                return (ulong)data.Length;
            }
        }

        internal void Write(byte[] bytes)
        {
            lock (sync)
            {
                var joined = new byte[data.Length + bytes.Length];
                data.CopyTo(joined, 0);
                bytes.CopyTo(joined, data.Length);
                data = joined;
            }
        }

        internal int Read(byte[] target, int offset, int count)
        {
            lock (sync)
            {
                var read = Math.Min(count, data.Length);
                Array.Copy(data, 0, target, offset, read);
                data = data[read..];
                return read;
            }
        }
    }
}
