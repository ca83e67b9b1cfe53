/*
 * Wraps the native surface manager taken from a shared context. Every property asks native code
 * again on each read, so values reflect the current native state. Setting SurfaceId selects a
 * surface natively. Surface then reads whichever id is selected at that moment. Surfaces and
 * Surface copy native surface definitions into managed structs, so later native changes don't
 * reach copies already returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk surfman_t
    /// </summary>
    public class NowSurfaceManager : NowObject
    {
        public bool SelectEnabled => NativeNow.NowSurfaceManager_IsSelectEnabled(this);
        public int SurfaceCount => NativeNow.NowSurfaceManager_GetSurfaceCount(this);
        
        public ushort SurfaceId
        {
            get => NativeNow.NowSurfaceManager_GetSurfaceId(this);
            set => NativeNow.NowSurfaceManager_SelectSurface(this, value);
        }

        public List<NowSurfaceDefStruct> Surfaces
        {
            get
            {
                List<NowSurfaceDefStruct> surfaces = new List<NowSurfaceDefStruct>();

                // SurfaceCount is read from native code on every pass of the loop. Each index is
                // cast to ushort for the lookup.
                for (int i = 0; i < SurfaceCount; i++)
                {
                    surfaces.Add(Marshal.PtrToStructure<NowSurfaceDefStruct>(NativeNow.NowSurfaceManager_GetSurface(this, (ushort)i)));
                }

                return surfaces;
            }
        }

        /// <summary>
        /// This reads SurfaceId and fetches that surface, so it depends on the most recent
        /// selection.
        /// </summary>
        public NowSurfaceDefStruct Surface => Marshal.PtrToStructure<NowSurfaceDefStruct>(NativeNow.NowSurfaceManager_GetSurface(this, SurfaceId));

        public string SurfaceName(int surfaceIndex)
        {
            // Native code fills a 64-byte buffer with the name. The bytes are copied into a
            // managed string before the buffer is freed, so the result outlives the buffer. The
            // same index is used both to look up the surface and as the index argument.
            IntPtr name = Marshal.AllocHGlobal(64);
            NativeNow.NowSurfaceManager_GetSurfaceName(this, NativeNow.NowSurfaceManager_GetSurface(this, (ushort)surfaceIndex), surfaceIndex, name);
            string utf8 = WaykMarshaller.GetUtf8String(name);
            Marshal.FreeHGlobal(name);
            return utf8;
        }

        public NowSurfaceManager(IntPtr context) : base(NativeNow.NowShared_GetSurfaceManager(context))
        {
        }
    }
}
