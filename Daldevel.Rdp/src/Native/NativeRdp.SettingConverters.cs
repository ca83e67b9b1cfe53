/*
 * Helpers for handing settings to native code: one wraps a string in an unmanaged UTF-8 buffer
 * that is freed on disposal, and the others convert nullable values to strings and back.
 * EnvSetting pairs a key with such a converter. Reading Value parses the string stored through
 * Environment. Writing Value either stores the converted string or removes the key when conversion
 * yields null or empty.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.Rdp.Native;

public partial class NativeRdp : IDisposable
{
    public partial class SettingsPointerString : IDisposable
    {
        public SettingsPointerString(string value)
        {
            if (value is null)
                return;

            // The buffer gets no terminating zero byte, and Length counts only the encoded bytes;
            // for example, "é" gives a Length of 2.
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            Handle = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, Handle, bytes.Length);
            Length = (uint)bytes.Length;
        }

        public void Dispose()
        {
            if (Handle == IntPtr.Zero)
                return;

            Marshal.FreeHGlobal(Handle);
            // Zeroing Handle makes a second Dispose call do nothing.
            Handle = IntPtr.Zero;
        }
    }


    public class BoolStringConvertable : IStringConvertible<bool?>
    {
        string? IStringConvertible<bool?>.ToStringRepresentation(bool? value) => value?.ToString().ToLowerInvariant();

        bool? IStringConvertible<bool?>.FromStringRepresentation(string? s)
        {
            if (s is null)
                return null;

            if (bool.TryParse(s, out bool result))
                return result;

            // Unparseable text such as "1" or "yes" reads as false rather than null.
            return false;
        }
    }

    internal class StringConvertable : IStringConvertible<string>
    {
        string? IStringConvertible<string>.ToStringRepresentation(string? value) => value;

        string? IStringConvertible<string>.FromStringRepresentation(string? s) => s;
    }

    internal class EnvSetting<TValue, TConverter> : IEnvSetting where TConverter : IStringConvertible<TValue>, new()
    {
        private string Key { get; }

        internal TValue? Value
        {
            get
            {
                TConverter converter = new TConverter();
                string? str = Environment.Get(Key);

                return converter.FromStringRepresentation(str);
            }
            set
            {
                TConverter converter = new TConverter();
                string? str = converter.ToStringRepresentation(value);

                // With this check, false is stored as "false", while a null value removes the key
                // entirely.
                if (string.IsNullOrEmpty(str))
                {
                    Environment.Unset(Key);
                    return;
                }

                Environment.Set(Key, str, true);
            }
        }

        internal EnvSetting(string key)
        {
            Key = key;
        }
        
        void IEnvSetting.Unset()
        {
            Environment.Unset(Key);
        }
    }
}
