/*
 * Packs an array of typed parameters into one unmanaged memory block, one after another with no
 * padding, and keeps the IDisposable each write returns so that what it refers to lasts as long as
 * the block. Ptr hands out the block's address until Dispose runs. Dispose releases every kept
 * object, frees the block and zeroes the pointer, so a second call returns at once.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk NowMultiTypedParameter
    /// </summary>
    public class NowMultiTypedParameter : IDisposable
    {
        public IDisposable[] parameters;
        IntPtr ptr;

        public IntPtr Ptr
        {
            get
            {
                if (ptr == IntPtr.Zero)
                {
                    throw new Exception("MultiTypedParameter has already been disposed");
                }
                return ptr;
            }
        }

        public NowMultiTypedParameter(NowTypedParameter[] parameters)
        {
            this.parameters = new IDisposable[parameters.Length];

            // The block size is the sum of GetSize over all parameters. For example, an int (4
            // bytes) plus a pointer (8 on a 64-bit process) gives 12 bytes, with the pointer
            // written at offset 4.
            var bytes = parameters.Sum(x => x.GetSize());
            ptr = Marshal.AllocHGlobal(bytes);

            var buffer = ptr;

            for (var i = 0; i < parameters.Length; i++)
            {
                this.parameters[i] = parameters[i].Write(buffer);
                buffer = buffer + parameters[i].GetSize();
            }
        }

        public void Dispose()
        {
            if (ptr == IntPtr.Zero)
            {
                return;
            }

            for (var i = 0; i < parameters.Length; i++)
            {
                parameters[i].Dispose();
            }

            Marshal.FreeHGlobal(ptr);
            ptr = IntPtr.Zero;
        }
    }
}
