using System;
using System.Runtime.InteropServices;
using System.Text;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The user's macOS keychain: a value is kept as the generic password of its service and account, read and
    /// written through the Security framework (the items' own calls; an existing item gets its data replaced).
    /// </summary>
    public class KeychainService : IKeychainService
    {
        private const string Security = "/System/Library/Frameworks/Security.framework/Security";
        private const string CoreFoundation = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
        private const int ItemNotFound = -25300;

        [DllImport(Security)]
        private static extern int SecKeychainFindGenericPassword(IntPtr keychainOrArray, uint serviceNameLength, byte[] serviceName, uint accountNameLength, byte[] accountName, out uint passwordLength, out IntPtr passwordData, out IntPtr itemRef);

        [DllImport(Security)]
        private static extern int SecKeychainAddGenericPassword(IntPtr keychain, uint serviceNameLength, byte[] serviceName, uint accountNameLength, byte[] accountName, uint passwordLength, byte[] passwordData, IntPtr itemRef);

        [DllImport(Security)]
        private static extern int SecKeychainItemModifyAttributesAndData(IntPtr itemRef, IntPtr attrList, uint length, byte[] data);

        [DllImport(Security)]
        private static extern int SecKeychainItemFreeContent(IntPtr attrList, IntPtr data);

        [DllImport(CoreFoundation)]
        private static extern void CFRelease(IntPtr cf);

        public string ServiceName => "KeychainService";

        /// <summary>
        /// The item's data; null when the keychain has no such item.
        /// </summary>
        public byte[] LoadByteArrayFromKeychain(string serviceName, string accountName)
        {
            byte[] service = Encoding.UTF8.GetBytes(serviceName ?? string.Empty), account = Encoding.UTF8.GetBytes(accountName ?? string.Empty);
            int status = SecKeychainFindGenericPassword(IntPtr.Zero, (uint)service.Length, service, (uint)account.Length, account, out uint length, out IntPtr data, out IntPtr item);
            if (status == ItemNotFound)
            {
                return null;
            }

            Check(status);
            try
            {
                var bytes = new byte[length];
                Marshal.Copy(data, bytes, 0, (int)length);
                return bytes;
            }
            finally
            {
                SecKeychainItemFreeContent(IntPtr.Zero, data);
                CFRelease(item);
            }
        }

        /// <summary>
        /// The tree shows no scheme for these objects (the legacy shared password provider saves with a salt and
        /// loads with another key): D6.
        /// </summary>
        public T LoadObjectFromEncryptedKeychainPassword<T>(string serviceName, string accountName, string machineName = null) => throw new NotSupportedException();

        public bool SaveByteArrayToKeychain(string serviceName, string accountName, byte[] bytes)
        {
            byte[] service = Encoding.UTF8.GetBytes(serviceName ?? string.Empty), account = Encoding.UTF8.GetBytes(accountName ?? string.Empty);
            bytes ??= [];
            int status = SecKeychainFindGenericPassword(IntPtr.Zero, (uint)service.Length, service, (uint)account.Length, account, out _, out IntPtr data, out IntPtr item);
            if (status == ItemNotFound)
            {
                return SecKeychainAddGenericPassword(IntPtr.Zero, (uint)service.Length, service, (uint)account.Length, account, (uint)bytes.Length, bytes, IntPtr.Zero) == 0;
            }

            Check(status);
            try
            {
                return SecKeychainItemModifyAttributesAndData(item, IntPtr.Zero, (uint)bytes.Length, bytes) == 0;
            }
            finally
            {
                SecKeychainItemFreeContent(IntPtr.Zero, data);
                CFRelease(item);
            }
        }

        /// <summary>
        /// See LoadObjectFromEncryptedKeychainPassword (D6).
        /// </summary>
        public bool SaveObjectToEncryptedKeychainPassword(string serviceName, string accountName, object value, string salt) => throw new NotSupportedException();

        private static void Check(int status)
        {
            if (status != 0)
            {
                throw new InvalidOperationException("Keychain error " + status);
            }
        }
    }
}
