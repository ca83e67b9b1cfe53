/*
 * Low-level helpers that move data between native memory and managed values. Strdup builds on
 * CopyTo and returns an AllocHGlobal block, which the caller frees with Marshal.FreeHGlobal, as
 * CliprdrFormat does.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native
{
    public static class Extensions
    {
        public static unsafe void CopyTo(this IntPtr ptr, IntPtr dest, long destSize, long bytesToCopy)
        {
            Buffer.MemoryCopy(ptr.ToPointer(), dest.ToPointer(), destSize, bytesToCopy);
        }

        internal static int Atoi(this string s)
        {
            // Parses the digits at the start after trimming: " 42px" yields 42. A string with no
            // leading digit passes an empty string to int.Parse, which throws FormatException.
            return int.Parse(new string(s.Trim().TakeWhile(char.IsDigit).ToArray()));
        }

        internal static unsafe IntPtr Strdup(this IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                throw new ArgumentNullException(nameof(ptr));
            }

            int length = 0;
            var pBuffer = (byte*)ptr.ToPointer();
            while (pBuffer[length] != 0)
            {
                length++;
            }

            // The terminator is counted too, so "abc" gets a 4-byte block that keeps its NUL.
            length++;

            var result = Marshal.AllocHGlobal(length);
            ptr.CopyTo(result, length, length);
            return result;
        }

        internal static string TrimFromZero(this string input)
        {
            int index = input.IndexOf('\0');

            if (index < 0)
            {
                return input;
            }
            else if (index == 0)
            {
                return string.Empty;
            }
            else
            {
                return input.Substring(0, index);
            }
        }

        internal static unsafe T[] ToArray<T>(this IntPtr ptr, int count)
        {
            // Views count elements of T starting at ptr and copies them into a new array; a count
            // of 0 gives an empty array.
            var span = new Span<T>(ptr.ToPointer(), count);
            return span.ToArray();
        }
    }
}
