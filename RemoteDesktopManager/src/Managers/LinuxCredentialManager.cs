using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The Linux keyring (the desktop's secret service, through libsecret): a password is stored under a
    /// schema name with one attribute, "key". Both methods return false rather than throwing when the
    /// keyring can't be reached or holds nothing under that key.
    /// </summary>
    public static class LinuxCredentialManager
    {
        private const string SecretLibrary = "libsecret-1.so.0";
        private const string GLibLibrary = "libglib-2.0.so.0";
        private const string KeyAttribute = "key";

        // SecretSchema: name, flags, 32 attributes (name, type), reserved int and 7 reserved pointers
        private const int SchemaSize = 16 + 32 * 16 + 8 + 7 * 8;

        [DllImport(SecretLibrary)]
        private static extern IntPtr secret_password_lookupv_sync(IntPtr schema, IntPtr attributes, IntPtr cancellable, out IntPtr error);

        [DllImport(SecretLibrary)]
        private static extern bool secret_password_storev_sync(IntPtr schema, IntPtr attributes, [MarshalAs(UnmanagedType.LPUTF8Str)] string collection, [MarshalAs(UnmanagedType.LPUTF8Str)] string label, [MarshalAs(UnmanagedType.LPUTF8Str)] string password, IntPtr cancellable, out IntPtr error);

        [DllImport(SecretLibrary)]
        private static extern void secret_password_free(IntPtr password);

        [DllImport(GLibLibrary)]
        private static extern IntPtr g_hash_table_new(IntPtr hashFunc, IntPtr equalFunc);

        [DllImport(GLibLibrary)]
        private static extern bool g_hash_table_insert(IntPtr table, IntPtr key, IntPtr value);

        [DllImport(GLibLibrary)]
        private static extern void g_hash_table_unref(IntPtr table);

        [DllImport(GLibLibrary)]
        private static extern void g_error_free(IntPtr error);

        public static bool TryGetPassword(string schemaName, string key, out SecureString password)
        {
            password = null;
            try
            {
                var found = IntPtr.Zero;
                var error = IntPtr.Zero;
                WithSchema(schemaName, key, (schema, attributes) => found = secret_password_lookupv_sync(schema, attributes, IntPtr.Zero, out error));
                if (error != IntPtr.Zero)
                {
                    g_error_free(error);
                }

                if (found == IntPtr.Zero)
                {
                    return false;
                }

                var text = Marshal.PtrToStringUTF8(found);
                secret_password_free(found);
                password = new SecureString();
                foreach (var c in text)
                {
                    password.AppendChar(c);
                }

                password.MakeReadOnly();
                return true;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
        }

        public static bool TryStorePassword(string schemaName, string key, SecureString password)
        {
            try
            {
                var text = string.Empty;
                if (password != null)
                {
                    var unmanaged = Marshal.SecureStringToGlobalAllocUnicode(password);
                    try
                    {
                        text = Marshal.PtrToStringUni(unmanaged);
                    }
                    finally
                    {
                        Marshal.ZeroFreeGlobalAllocUnicode(unmanaged);
                    }
                }

                var stored = false;
                var error = IntPtr.Zero;
                WithSchema(schemaName, key, (schema, attributes) => stored = secret_password_storev_sync(schema, attributes, "default", schemaName + " " + key, text, IntPtr.Zero, out error));
                if (error != IntPtr.Zero)
                {
                    g_error_free(error);
                }

                return stored && error == IntPtr.Zero;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the schema (its name and the "key" string attribute) and the attribute table holding the key,
        /// runs the call and frees both.
        /// </summary>
        private static void WithSchema(string schemaName, string key, Action<IntPtr, IntPtr> call)
        {
            var glib = NativeLibrary.Load(GLibLibrary);
            var schema = Marshal.AllocHGlobal(SchemaSize);
            var name = Marshal.StringToCoTaskMemUTF8(schemaName);
            var attributeName = Marshal.StringToCoTaskMemUTF8(KeyAttribute);
            var attributeValue = Marshal.StringToCoTaskMemUTF8(key ?? string.Empty);
            var attributes = IntPtr.Zero;
            try
            {
                for (var offset = 0; offset < SchemaSize; offset += 8)
                {
                    Marshal.WriteInt64(schema, offset, 0);
                }

                Marshal.WriteIntPtr(schema, 0, name);
                // the first attribute: "key", SECRET_SCHEMA_ATTRIBUTE_STRING (0); the next one's null name ends the list
                Marshal.WriteIntPtr(schema, 16, attributeName);

                attributes = g_hash_table_new(NativeLibrary.GetExport(glib, "g_str_hash"), NativeLibrary.GetExport(glib, "g_str_equal"));
                g_hash_table_insert(attributes, attributeName, attributeValue);
                call(schema, attributes);
            }
            finally
            {
                if (attributes != IntPtr.Zero)
                {
                    g_hash_table_unref(attributes);
                }

                Marshal.ZeroFreeCoTaskMemUTF8(attributeValue);
                Marshal.FreeCoTaskMem(attributeName);
                Marshal.FreeCoTaskMem(name);
                Marshal.FreeHGlobal(schema);
            }
        }
    }
}
