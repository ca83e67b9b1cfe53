/*
 * Gives .NET access to the native credential store. The constructor takes the store and registers
 * master-password callbacks, whose static handlers convert the native context back to the store
 * and raise GetMasterPassword or SetMasterPassword. Entries are native pointers, looked up or
 * added by hostname and walked as a linked list, and each entry holds credentials grouped by
 * CredStoreType and identified by Guid. Readers copy strings into fixed-size unmanaged buffers,
 * decode them from UTF-8 and free the buffers; writers pass UTF-8 copies that live only for the
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowCredStore : NowObject, IEnumerable<IntPtr> {

        /// <summary>
        /// Byte sizes of the unmanaged buffers allocated for username and password reads, which are
        /// passed along with their size to the native getters.
        /// </summary>
        private const int MAX_USERNAME_LENGTH = 128;
        private const int MAX_PASSWORD_LENGTH = 64;

        /// <summary>
        /// Handlers behind the master-password callbacks. With no subscriber, both the get path and
        /// the set path report false to native code.
        /// </summary>
        public delegate string GetMasterPasswordHandler();
        public delegate bool SetMasterPasswordHandler(string password);

        public event GetMasterPasswordHandler GetMasterPassword;
        public event SetMasterPasswordHandler SetMasterPassword;

        /// <summary>
        /// Kept in fields so that the delegates whose addresses are registered stay reachable for
        /// the store's lifetime, rather than being collected while native code can still call them.
        /// </summary>
        readonly fnCredStoreGetMasterPasswordEx onGetMasterPassword = OnGetMasterPassword;
        readonly fnCredStoreSetMasterPassword onSetMasterPassword = OnSetMasterPassword;

        public NowCredStore() : base(Native.NativeNow.NowCredStore_Get()) {
            // Registers the plain GetMasterPassword name with a null delegate and the Ex variant
            // with the managed handler; each registration also hands the store itself to native
            // code as its last argument.
            RegisterCallback("GetMasterPassword", null);
            RegisterCallback("GetMasterPasswordEx", onGetMasterPassword);
            RegisterCallback("SetMasterPassword", onSetMasterPassword);
        }

        /// <summary>
        /// Counts elements starting from the head entry that NowCredStore_GetEntries returns.
        /// </summary>
        public int Count() => NativeNow.NowCredStore_GetElementCount(NativeNow.NowCredStore_GetEntries(this));

        public bool Save() {
           return NativeNow.NowCredStore_Save(this);
        }

        public IntPtr GetEntry(string hostname) {
            using (NativeUtf8String nativeHostname = hostname) {
                return NativeNow.NowCredStore_GetEntry(this, nativeHostname);
            }
        }

        public IntPtr AddEntry(string hostname) {
            using (NativeUtf8String nativeHostname = hostname) {
                return NativeNow.NowCredStore_AddEntry(this, nativeHostname);
            }
        }

        /// <summary>
        /// The native count goes through ToUInt64, and the cast to UInt32 keeps only the low 32
        /// bits in the default unchecked context.
        /// </summary>
        public UInt32 Count(IntPtr entry, CredStoreType type) => (UInt32)NativeNow.NowCredStoreEntry_GetElementCount(this, entry, (byte)type).ToUInt64();

        /// <summary>
        /// The type starts as None and goes to native code by reference. On success, the type,
        /// username and password are set from the native output; otherwise the ref strings stay
        /// unchanged and the type stays None. Both buffers are freed on either path.
        /// </summary>
        public bool GetLoginForId(Guid id, out CredStoreType type, ref string username, ref string password) {
            var nativeId = id.ToGUID();
            type = CredStoreType.None;
            byte nativeType = (byte)type;

            // AllocHGlobal memory isn't zeroed, so the buffers are decoded only after the native
            // call reports success.
            var usernameBuffer = Marshal.AllocHGlobal(MAX_USERNAME_LENGTH);
            var passwordBuffer = Marshal.AllocHGlobal(MAX_PASSWORD_LENGTH);

            var result = NativeNow.NowCredStore_GetLoginForIdEx(this, ref nativeId, ref nativeType, usernameBuffer, new UIntPtr(MAX_USERNAME_LENGTH), passwordBuffer, new UIntPtr(MAX_PASSWORD_LENGTH));
            if (result) {
                type = (CredStoreType)nativeType;
                username = WaykMarshaller.GetUtf8String(usernameBuffer);
                password = WaykMarshaller.GetUtf8String(passwordBuffer);
            }

            Marshal.FreeHGlobal(usernameBuffer);
            Marshal.FreeHGlobal(passwordBuffer);

            return result;
        }

        /// <summary>
        /// Follows the same flow as GetLoginForId but is keyed by hostname, which exists as UTF-8
        /// only during the native call.
        /// </summary>
        public bool GetLoginForHost(string hostname, out CredStoreType type, ref string username, ref string password) {
            bool result = false;

            type = CredStoreType.None;
            byte nativeType = (byte)type;

            var usernameBuffer = Marshal.AllocHGlobal(MAX_USERNAME_LENGTH);
            var passwordBuffer = Marshal.AllocHGlobal(MAX_PASSWORD_LENGTH);

            using (NativeUtf8String nativeHostname = hostname) {
                result = NativeNow.NowCredStore_GetLoginForHostEx(this, nativeHostname, ref nativeType, usernameBuffer, new UIntPtr(MAX_USERNAME_LENGTH), passwordBuffer, new UIntPtr(MAX_PASSWORD_LENGTH));
            }
            if (result) {
                type = (CredStoreType)nativeType;
                username = WaykMarshaller.GetUtf8String(usernameBuffer);
                password = WaykMarshaller.GetUtf8String(passwordBuffer);
            }

            Marshal.FreeHGlobal(usernameBuffer);
            Marshal.FreeHGlobal(passwordBuffer);

            return result;
        }

        /// <summary>
        /// Stores a username and password of the given type under a Guid key, and native code
        /// receives both strings as UTF-8 copies only for the call.
        /// </summary>
        public bool NowCredStore_SetSharedEntry(Guid key, CredStoreType type, String username, String password) {
            GUID nativeKey = key.ToGUID();
            using (NativeUtf8String nativeUsername = username) {
                using (NativeUtf8String nativePassword = password) {
                    return NativeNow.NowCredStore_SetSharedEntry(this, ref nativeKey, (byte)type, nativeUsername, nativePassword);
                }
            }
        }

        /// <summary>
        /// A native return of 0 leaves the ref strings unchanged and comes back as
        /// (CredStoreType)0. Any other value is treated as the found type, and in that case both
        /// buffers are decoded.
        /// </summary>
        public CredStoreType GetSharedEntry(Guid key, ref String username, ref String password) {
            GUID nativeKey = key.ToGUID();

            var usernameBuffer = Marshal.AllocHGlobal(MAX_USERNAME_LENGTH);
            var passwordBuffer = Marshal.AllocHGlobal(MAX_PASSWORD_LENGTH);

            // Zero-fills both buffers by copying fresh zeroed arrays, unlike the login getters, so
            // any byte that native code doesn't write reads as zero.
            Marshal.Copy(new byte[MAX_USERNAME_LENGTH], 0, usernameBuffer, MAX_USERNAME_LENGTH);
            Marshal.Copy(new byte[MAX_PASSWORD_LENGTH], 0, passwordBuffer, MAX_PASSWORD_LENGTH);

            var type = (byte)NativeNow.NowCredStore_GetSharedEntry(this, ref nativeKey, usernameBuffer, new UIntPtr(MAX_USERNAME_LENGTH), passwordBuffer, new UIntPtr(MAX_PASSWORD_LENGTH));

            if (type != 0) {
                username = WaykMarshaller.GetUtf8String(usernameBuffer);
                password = WaykMarshaller.GetUtf8String(passwordBuffer);
            }

            Marshal.FreeHGlobal(usernameBuffer);
            Marshal.FreeHGlobal(passwordBuffer);

            return (CredStoreType)type;
        }

        /// <summary>
        /// Passes the delegate's native address together with the store itself. A non-null delegate
        /// passed here must stay reachable, as the constructor ensures with its fields.
        /// </summary>
        public void RegisterCallback(string name, Delegate function) {
            using (NativeUtf8String nativeName = name) {
                NativeNow.NowCredStore_RegisterCallback(this, nativeName, WaykMarshaller.GetDelegateAddress(function), this);
            }
        }

        /// <summary>
        /// Releases the native store before the base cleanup, pairing with the NowCredStore_Get in
        /// the constructor.
        /// </summary>
        public override void Dispose() {
            NativeNow.NowCredStore_Release();
            base.Dispose();
        }

        /// <summary>
        /// Writes the master password as UTF-8 followed by a zero byte into the native buffer.
        /// Returns false when no handler supplies a password or its byte count leaves no room for the zero byte in cchPassword.
        /// </summary>
        private static bool OnGetMasterPassword(IntPtr ctx, IntPtr pszPassword, int cchPassword, IntPtr param) {
            var credStore = (NowCredStore)ctx;
            var password = credStore.GetMasterPassword?.Invoke();

            if (password == null) {
                return false;
            }

            // The array is used only for its length; the bytes actually copied come from a second
            // GetBytes call.
            var buffer = new byte[System.Text.Encoding.UTF8.GetByteCount(password)];

            // For example, with cchPassword 8, a 6-byte password gets its bytes at offsets 0 to 5
            // and the zero at offset 6, while an 8-byte password fails because 8 >= 8.
            if (buffer.Length >= cchPassword) {
                return false;
            }

            Marshal.Copy(System.Text.Encoding.UTF8.GetBytes(password), 0, pszPassword, buffer.Length);
            Marshal.WriteByte(pszPassword, buffer.Length, 0);

            return true;
        }

        private static bool OnSetMasterPassword(IntPtr ctx, IntPtr password, IntPtr param) {
            var credStore = (NowCredStore)ctx;
            // Returns false when no handler is subscribed; with several handlers, the delegate
            // call returns the last handler's result.
            return credStore.SetMasterPassword?.Invoke(WaykMarshaller.GetUtf8String(password)) ?? false;
        }

        public IEnumerator<IntPtr> GetEnumerator() {
            return new NowCredStoreEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Walks the entry list. The current pointer starts at IntPtr.Zero, the first MoveNext
        /// fetches the head, and later calls follow NowCredStoreEntry_GetNext. At the end, current
        /// keeps the last entry, so further MoveNext calls keep returning false; in an empty store,
        /// each call queries the head again.
        /// </summary>
        public class NowCredStoreEnumerator : IEnumerator<IntPtr> {
            private NowCredStore credStore;
            private IntPtr current = IntPtr.Zero;

            public NowCredStoreEnumerator(NowCredStore credStore) {
                this.credStore = credStore;
            }

            public IntPtr Current => current;

            object IEnumerator.Current => Current;

            public bool MoveNext() {
                if (current == IntPtr.Zero) {
                    current = NativeNow.NowCredStore_GetEntries(credStore);
                    return current != IntPtr.Zero;
                } else {
                    var ptr = NativeNow.NowCredStoreEntry_GetNext(current);
                    if (ptr == IntPtr.Zero)
                        return false;
                    current = ptr;
                    return true;
                }
            }

            /// <summary>
            /// Returns to the not-started state, so the next MoveNext fetches the head again.
            /// </summary>
            public void Reset() => current = IntPtr.Zero;

            public void Dispose() { /* No-op */ }
        }

        /// <summary>
        /// Enumerates one entry's elements of a single type by index. The count is read once at
        /// construction, index starts at -1, and MoveNext increments before comparing, so with
        /// count 2 it yields indexes 0 and 1 and then returns false.
        /// </summary>
        public class NowCredStoreEntryEnumerator : IEnumerator<(Guid, string)> {
            private NowCredStore credStore;
            private CredStoreType type;
            private IntPtr entry;
            private uint count;
            private int index = -1;

            public NowCredStoreEntryEnumerator(NowCredStore credStore, IntPtr entry, CredStoreType type) {
                this.credStore = credStore;
                this.entry = entry;
                this.type = type;
                this.count = (uint)NativeNow.NowCredStoreEntry_GetElementCount(this.credStore, this.entry, (byte)this.type).ToUInt64();
            }

            /// <summary>
            /// Each read queries native code again for the current index, so read it only after
            /// MoveNext returns true; at index -1, the value passed would be the uint 4294967295.
            /// </summary>
            public (Guid, string) Current {
                get {
                    NowCredStoreEntryData data = new NowCredStoreEntryData();
                    NativeNow.NowCredStoreEntry_GetData(credStore, entry, (byte)type, (uint)index, ref data);
                    // The username is decoded from the fixed byte array up to its first zero byte.
                    return (data.id.ToGuid(), WaykMarshaller.GetUtf8String(data.username, 0, Array.IndexOf(data.username, (byte)0)));
                }
            }

            object IEnumerator.Current => Current;

            public void Dispose() { /* No-op */ }

            public bool MoveNext() {
                index++;
                return index < count;
            }

            public void Reset() => index = -1;
        }

        public string GetHostname(IntPtr entry) => WaykMarshaller.GetUtf8String(NativeNow.NowCredStoreEntry_GetHostnameEx(entry));
        /// <summary>
        /// Reads one element by index, like the entry enumerator's Current but without a count
        /// check, and casts the index to uint.
        /// </summary>
        public (Guid, string) GetData(IntPtr entry, CredStoreType type, int index) {
            NowCredStoreEntryData data = new NowCredStoreEntryData();
            NativeNow.NowCredStoreEntry_GetData(this, entry, (byte)type, (uint)index, ref data);
            return (data.id.ToGuid(), WaykMarshaller.GetUtf8String(data.username, 0, Array.IndexOf(data.username, (byte)0)));
        }

        /// <summary>
        /// Writes an element of the given type with a username, a password and an auto-login flag;
        /// both strings exist as UTF-8 only for the call.
        /// </summary>
        public bool SetData(IntPtr entry, CredStoreType type, string username, string password, bool autoLogin) {
            using (NativeUtf8String nativeUsername = username) {
                using (NativeUtf8String nativePassword = password) {
                    return NativeNow.NowCredStoreEntry_SetData(this, entry, (byte)type, nativeUsername, nativePassword, autoLogin);
                }
            }
        }

        public bool ClearData(IntPtr entry, CredStoreType type, Guid id) {
            var nativeId = id.ToGUID();
            return NativeNow.NowCredStoreEntry_ClearData(this, entry, (byte)type, ref nativeId);
        }

        public bool HasPassword(IntPtr entry, CredStoreType type, Guid id) {
            var nativeId = id.ToGUID();
            return NativeNow.NowCredStoreEntry_HasPassword(this, entry, (byte)type, ref nativeId);
        }

        /// <summary>
        /// Returns null when native code reports failure and otherwise decodes the password from a
        /// 64-byte buffer; GetUsername follows the same pattern with 128 bytes.
        /// </summary>
        public string GetPassword(IntPtr entry, CredStoreType type, Guid id) {
            string result = null;
            var nativeId = id.ToGUID();
            var passwordBuffer = Marshal.AllocHGlobal(MAX_PASSWORD_LENGTH);
            if (NativeNow.NowCredStoreEntry_GetPasswordEx(this, entry, (byte)type, ref nativeId, passwordBuffer, new UIntPtr(MAX_PASSWORD_LENGTH))) {
                result = WaykMarshaller.GetUtf8String(passwordBuffer);
            }
            Marshal.FreeHGlobal(passwordBuffer);
            return result;
        }

        public string GetUsername(IntPtr entry, CredStoreType type, Guid id) {
            string result = null;
            var nativeId = id.ToGUID();
            var usernameBuffer = Marshal.AllocHGlobal(MAX_USERNAME_LENGTH);
            if (NativeNow.NowCredStoreEntry_GetUsernameEx(this, entry, (byte)type, ref nativeId, usernameBuffer, new UIntPtr(MAX_USERNAME_LENGTH))) {
                result = WaykMarshaller.GetUtf8String(usernameBuffer);
            }
            Marshal.FreeHGlobal(usernameBuffer);
            return result;
        }

        public bool SetAutoLogin(IntPtr entry, CredStoreType type, Guid id) {
            var nativeId = id.ToGUID();
            return NativeNow.NowCredStoreEntry_SetAutoLogin(this, entry, (byte)type, ref nativeId);
        }

        /// <summary>
        /// The returned byte is cast to CredStoreType, and id is converted and assigned from
        /// nativeId even when that type signals no auto-login.
        /// </summary>
        public CredStoreType HasAutoLogin(IntPtr entry, out Guid id) {
            GUID nativeId = new GUID();
            byte type = NativeNow.NowCredStoreEntry_HasAutoLoginEx(this, entry, ref nativeId);
            id = nativeId.ToGuid();
            return (CredStoreType)type;
        }
    }
}
