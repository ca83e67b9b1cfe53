/*
 * Each parameter writes one value at a given unmanaged address and returns the object that must
 * stay alive while that memory is in use. GetSize tells the caller how far to advance before the
 * next write. Implicit conversions pick the subclass from the C# type, so int, uint, IntPtr,
 * string and NowT values can be mixed in one parameter array.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk TypedParameter
    /// </summary>
    public abstract class NowTypedParameter : IDisposable
    {
        public abstract IDisposable Write(IntPtr buffer);

        public void Dispose()
        {
        }

        /// <summary>
        /// The default width is the pointer size, 4 or 8 bytes. The string, IntPtr and NowT
        /// parameters use it, and only the integer parameter overrides it.
        /// </summary>
        public virtual int GetSize()
        {
            return IntPtr.Size;
        }

        public static implicit operator NowTypedParameter(int value)
        {
            return new NowIntegerParameter(value);
        }

        /// <summary>
        /// In an unchecked context the bits are kept, so 0xFFFFFFFF is written as -1.
        /// </summary>
        public static implicit operator NowTypedParameter(uint value)
        {
            return new NowIntegerParameter((int)value);
        }

        public static implicit operator NowTypedParameter(IntPtr value)
        {
            return new NowIntPtrParameter(value);
        }

        public static implicit operator NowTypedParameter(string value)
        {
            return new NowStringParameter(value);
        }

        public static implicit operator NowTypedParameter(NowT value)
        {
            return new NowTParameter(value);
        }
    }

    public sealed class NowIntegerParameter : NowTypedParameter
    {
        int value;

        public NowIntegerParameter(int value)
        {
            this.value = value;
        }

        public override int GetSize()
        {
            return sizeof(int);
        }

        /// <summary>
        /// Writes 4 bytes through a one-element array. It returns itself because it holds nothing
        /// extra to release.
        /// </summary>
        public override IDisposable Write(IntPtr buffer)
        {
            Marshal.Copy(new[] { value }, 0, buffer, 1);

            return this;
        }
    }

    public sealed class NowStringParameter : NowTypedParameter
    {
        string value;

        public NowStringParameter(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// The string is converted to native UTF-8 and its address is written. It returns that
        /// native string rather than itself, so that the owner's Dispose reaches the converted
        /// copy.
        /// </summary>
        public override IDisposable Write(IntPtr buffer)
        {
            NativeUtf8String value = this.value;

            Marshal.Copy(new[] { (IntPtr)value }, 0, buffer, 1);

            return value;
        }
    }

    public sealed class NowIntPtrParameter : NowTypedParameter
    {
        IntPtr value;

        public NowIntPtrParameter(IntPtr value)
        {
            this.value = value;
        }

        /// <summary>
        /// Writes the pointer exactly as given and takes no ownership of what it points to.
        /// </summary>
        public override IDisposable Write(IntPtr buffer)
        {
            Marshal.Copy(new[] { value }, 0, buffer, 1);

            return this;
        }
    }

    public sealed class NowTParameter : NowTypedParameter
    {
        NowT value;

        public NowTParameter(NowT value)
        {
            this.value = value;
        }

        public override IDisposable Write(IntPtr buffer)
        {
            // Writes the NowT handle through its IntPtr conversion. It returns the NowT, whose
            // Dispose does nothing.
            Marshal.Copy(new[] { (IntPtr)value }, 0, buffer, 1);

            return value;
        }
    }
}
