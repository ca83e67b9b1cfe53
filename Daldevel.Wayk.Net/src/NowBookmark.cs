/*
 * Wraps native bookmarks and a bookmark list loaded from a file. NowBookmark reads and writes one
 * native bookmark, and its Next property walks the native linked list one node at a time.
 * NowBookmarkList keeps the head pointer and the file path from its constructor. Every list
 * operation except Free does nothing, or returns an empty or false result, when loading produced
 * no head. Sorting writes the list back to the same path at once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowBookmark : NowObject
    {
        public NowBookmark() : base(NativeNow.NowBookmark_New()) {
        }

        public NowBookmark(IntPtr ctx) : base(ctx) {
        }

        public bool Save() {
            return NativeNow.NowBookmark_Save(this, IntPtr.Zero);
        }

        public void Delete() {
            NativeNow.NowBookmark_Delete(this, IntPtr.Zero);
        }

        /// <summary>
        /// Native code fills a Guid-sized buffer and also returns a string pointer. When the Guid
        /// is empty the string is returned; otherwise the Guid is returned in its default
        /// hyphenated 36-character form. The buffer is freed on both paths.
        /// </summary>
        public String Id {
            get {
                var pointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                var String = NativeNow.NowBookmark_GetId(this, pointer);
                var guid = Marshal.PtrToStructure<Guid>(pointer);
                if (guid == Guid.Empty) {
                    Marshal.FreeHGlobal(pointer);
                    return WaykMarshaller.GetUtf8String(String);
                } else {
                    Marshal.FreeHGlobal(pointer);
                    return guid.ToString();
                }
            }
        }

        public String Label {
            get => WaykMarshaller.GetUtf8String(NativeNow.NowBookmark_GetLabel(this));
            set {
                using(var sbvalue = (NativeUtf8String)value) {
                    NativeNow.NowBookmark_SetLabel(this, sbvalue);
                }
            }
        }

        public String TargetId {
            get => WaykMarshaller.GetUtf8String(NativeNow.NowBookmark_GetTargetId(this));
            set {
                using(var sbValue = (NativeUtf8String)value) {
                    NativeNow.NowBookmark_SetTargetId(this, sbValue);
                }
            }
        }

        /// <summary>
        /// Returns Guid.Empty when the native getter reports failure.
        /// </summary>
        public Guid UniqueId {
            get {
                var pointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                if (NativeNow.NowBookmark_GetUniqueId(this, pointer)) {
                    var guid = Marshal.PtrToStructure<Guid>(pointer);
                    Marshal.FreeHGlobal(pointer);
                    return guid;
                } else {
                    Marshal.FreeHGlobal(pointer);
                    return Guid.Empty;
                }
            }
            set => NativeNow.NowBookmark_SetUniqueId(this, value);
        }

        /// <summary>
        /// Yields null at the end of the native list, which ends the loop in
        /// NowBookmarkList.GetBookmarks.
        /// </summary>
        public NowBookmark Next => (NativeNow.NowBookmark_Next(this) == IntPtr.Zero) ? null : new NowBookmark(NativeNow.NowBookmark_Next(this));

        public string GetTargetIdFromUniqueId(string uniqueId, string url) {
            using (var uniqueIdNative = (NativeUtf8String)uniqueId)
            using (var urlNative = (NativeUtf8String)url) {
                // Fixed 256-byte output buffer. Its size is passed to native code as the limit,
                // and the UTF-8 result is read before the buffer is freed.
                IntPtr ptr = Marshal.AllocHGlobal(256);


                // A false result from native code returns null instead of a string.
                if (!NativeNow.NowClientData_RetrieveTargetId(uniqueIdNative, urlNative, ptr, 256)) {
                    Marshal.FreeHGlobal(ptr);
                    return null;

                }

                string retrived = WaykMarshaller.GetUtf8String(ptr);
                Marshal.FreeHGlobal(ptr);
                return retrived;

            }
        }

        /// <summary>
        /// Frees the native bookmark through this wrapper's handle before base cleanup runs.
        /// Because of this, disposing a wrapper obtained from Next or FindById affects a node that
        /// the list still links to.
        /// </summary>
        public override void Dispose() {
            NativeNow.NowBookmark_Free(this);
            base.Dispose();
        }
    }

    public class NowBookmarkList
    {
        /// <summary>
        /// Passed to NowBookmarkList_Save every time the list is saved.
        /// </summary>
        private const UInt32 BOOKMARK_FLAG_GUID_NAME = 0x00000001;

        public NowBookmarkList(string path) { 
            this.path = path;

            using (var pathNative = (NativeUtf8String)path) {
                this.head = NativeNow.NowBookmarkList_Load(pathNative);
            }
        }

        public List<(string, string)> GetBookmarks() {
            var bookmarks = new List<(String, String)>();
            
            if (head == IntPtr.Zero) {
                return bookmarks;
            }
            
            for (NowBookmark now_bookmark = new NowBookmark(head); now_bookmark != null; now_bookmark = now_bookmark.Next) {
                bookmarks.Add((now_bookmark.Id, now_bookmark.Label));
            }

            return bookmarks;
        }

        public void Append(NowBookmark bookmark) {
            if (head == IntPtr.Zero) {
                return;
            }
            // The head is passed by reference so that native code can update it.
            NativeNow.NowBookmarkList_Append(ref head, bookmark);
        }

        public bool Save() {
            if (head == IntPtr.Zero) {
                return false;
            }

            using (var pathNative = (NativeUtf8String)path) {
                return NativeNow.NowBookmarkList_Save(head, pathNative, BOOKMARK_FLAG_GUID_NAME); 
            }            
        }

        public void SortByAlpha() {
            if (head == IntPtr.Zero) {
                return;
            }
            // Sorting rewrites the head and then saves to the load path, so the new order is
            // written to disk immediately.
            NativeNow.NowBookmarkList_SortByAlpha(ref head);
            this.Save();
        }

        public bool FindById(string id, out NowBookmark nowBookmark) {
            nowBookmark = null;
            if (head == IntPtr.Zero) {
                return false;
            }

            // Ids that do not parse as a Guid return false. This includes the plain string ids
            // that Id yields when a bookmark's Guid is empty.
            if (!Guid.TryParse(id, out Guid guid)) {
                return false;
            }

            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
            Marshal.StructureToPtr(guid, ptr,false);

            // True only when the lookup returns a node; the wrapper holds that node.
            var found = NativeNow.NowBookmarkList_FindById(head, ptr);
            Marshal.FreeHGlobal(ptr);
            if (found == IntPtr.Zero) {
                return false;
            }
            nowBookmark = new NowBookmark(found);
            return true;
        }
    
        /// <summary>
        /// Native code receives the head by reference, so it can reset the pointer that the other
        /// methods check.
        /// </summary>
        public void Free() { 
            NativeNow.NowBookmarkList_Free(ref head);
        }

        private IntPtr head;
        private string path;
    }
}
