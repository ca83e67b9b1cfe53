using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// Credentials kept in the user's macOS keychain, one generic password per target (the item's service): its
    /// account is the user name, its data the password, its comment the description; read and written through the
    /// Security framework. The targets are listed from the keychain's item names (the security tool's listing, which
    /// shows no secret).
    /// </summary>
    public class CredentialService : ICredentialService
    {
        private const string Security = "/System/Library/Frameworks/Security.framework/Security";
        private const string CoreFoundation = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
        private const uint AccountTag = 0x61636374; // 'acct'
        private const uint CommentTag = 0x69636d74; // 'icmt'

        [DllImport(Security)]
        private static extern int SecKeychainFindGenericPassword(IntPtr keychainOrArray, uint serviceNameLength, byte[] serviceName, uint accountNameLength, byte[] accountName, out uint passwordLength, out IntPtr passwordData, out IntPtr itemRef);

        [DllImport(Security)]
        private static extern int SecKeychainAddGenericPassword(IntPtr keychain, uint serviceNameLength, byte[] serviceName, uint accountNameLength, byte[] accountName, uint passwordLength, byte[] passwordData, out IntPtr itemRef);

        [DllImport(Security)]
        private static extern int SecKeychainItemCopyContent(IntPtr itemRef, IntPtr itemClass, IntPtr attrList, IntPtr length, IntPtr outData);

        [DllImport(Security)]
        private static extern int SecKeychainItemModifyAttributesAndData(IntPtr itemRef, IntPtr attrList, uint length, IntPtr data);

        [DllImport(Security)]
        private static extern int SecKeychainItemFreeContent(IntPtr attrList, IntPtr data);

        [DllImport(Security)]
        private static extern int SecKeychainItemDelete(IntPtr itemRef);

        [DllImport(CoreFoundation)]
        private static extern void CFRelease(IntPtr cf);

        public string ServiceName => "CredentialService";

        public void Delete(string targetName)
        {
            var item = Find(targetName, out _);
            if (item != IntPtr.Zero)
            {
                SecKeychainItemDelete(item);
                CFRelease(item);
            }
        }

        /// <summary>
        /// The targets of the keychain's generic passwords.
        /// </summary>
        public ICredentialEntry[] GetAvailableEntries()
        {
            var process = Process.Start(new ProcessStartInfo("/usr/bin/security", "dump-keychain") { RedirectStandardOutput = true, UseShellExecute = false });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.Split("keychain: ").Where(item => item.Contains("class: \"genp\""))
                .Select(item => Regex.Match(item, "\"svce\"<blob>=\"(.*)\"").Groups[1].Value)
                .Where(name => name.Length > 0).Distinct().Select(name => (ICredentialEntry)new Entry(name)).ToArray();
        }

        public bool Read(string target, out string user, out string password)
        {
            user = password = null;
            var item = Find(target, out string found);
            if (item == IntPtr.Zero)
            {
                return false;
            }

            password = found;
            user = ReadAttribute(item, AccountTag);
            CFRelease(item);
            return true;
        }

        public bool TargetNameExists(string targetName)
        {
            var item = Find(targetName, out _);
            if (item == IntPtr.Zero)
            {
                return false;
            }

            CFRelease(item);
            return true;
        }

        /// <summary>
        /// Replaces the target's credential (its item is made anew with the user as account), then sets the comment.
        /// </summary>
        public bool Write(string target, string user, string password, string comment)
        {
            Delete(target);
            byte[] service = Bytes(target), account = Bytes(user), data = Bytes(password);
            if (SecKeychainAddGenericPassword(IntPtr.Zero, (uint)service.Length, service, (uint)account.Length, account, (uint)data.Length, data, out IntPtr item) != 0)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(comment))
            {
                WithAttribute(CommentTag, Bytes(comment), list => SecKeychainItemModifyAttributesAndData(item, list, 0, IntPtr.Zero));
            }

            CFRelease(item);
            return true;
        }

        private static byte[] Bytes(string value) => Encoding.UTF8.GetBytes(value ?? string.Empty);

        /// <summary>
        /// The target's item (released by the caller) and its password; zero when there is none.
        /// </summary>
        private static IntPtr Find(string target, out string password)
        {
            password = null;
            var service = Bytes(target);
            if (SecKeychainFindGenericPassword(IntPtr.Zero, (uint)service.Length, service, 0, null, out uint length, out IntPtr data, out IntPtr item) != 0)
            {
                return IntPtr.Zero;
            }

            password = length == 0 ? string.Empty : Marshal.PtrToStringUTF8(data, (int)length);
            SecKeychainItemFreeContent(IntPtr.Zero, data);
            return item;
        }

        /// <summary>
        /// One attribute of the item (SecKeychainItemCopyContent with a one-attribute list).
        /// </summary>
        private static string ReadAttribute(IntPtr item, uint tag)
        {
            string value = null;
            WithAttribute(tag, null, list =>
            {
                int status = SecKeychainItemCopyContent(item, IntPtr.Zero, list, IntPtr.Zero, IntPtr.Zero);
                if (status == 0)
                {
                    var attr = Marshal.ReadIntPtr(list, IntPtr.Size);
                    var length = Marshal.ReadInt32(attr, 4);
                    var data = Marshal.ReadIntPtr(attr, 8);
                    value = length == 0 || data == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUTF8(data, length);
                    SecKeychainItemFreeContent(list, IntPtr.Zero);
                }

                return status;
            });
            return value;
        }

        /// <summary>
        /// A SecKeychainAttributeList { count; attr* } of one SecKeychainAttribute { tag; length; data* }.
        /// </summary>
        private static void WithAttribute(uint tag, byte[] value, Func<IntPtr, int> use)
        {
            IntPtr list = Marshal.AllocHGlobal(2 * IntPtr.Size), attr = Marshal.AllocHGlobal(8 + IntPtr.Size), data = IntPtr.Zero;
            try
            {
                if (value != null)
                {
                    data = Marshal.AllocHGlobal(Math.Max(value.Length, 1));
                    Marshal.Copy(value, 0, data, value.Length);
                }

                Marshal.WriteInt32(attr, 0, (int)tag);
                Marshal.WriteInt32(attr, 4, value?.Length ?? 0);
                Marshal.WriteIntPtr(attr, 8, data);
                Marshal.WriteInt32(list, 0, 1);
                Marshal.WriteIntPtr(list, IntPtr.Size, attr);
                use(list);
            }
            finally
            {
                Marshal.FreeHGlobal(list);
                Marshal.FreeHGlobal(attr);
                if (data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(data);
                }
            }
        }

        private sealed class Entry(string name) : ICredentialEntry
        {
            public string Name => name;
        }
    }
}
