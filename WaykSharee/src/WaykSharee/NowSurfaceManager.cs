using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Daldevel.Wayk.Net;
using Daldevel.Wayk.Native;


namespace WaykSharee
{
    /// <summary>
    /// Wraps the surface manager owned by the sharee.
    /// </summary>
    internal class NowSurfaceManager : NowObject
    {
        public NowSurfaceManager(IntPtr sharee)
            : base(NativeNow.NowShared_GetSurfaceManager(sharee))
        {
        }

        public int GetSurfaceCount()
        {
            return NativeNow.NowSurfaceManager_GetSurfaceCount(NowPointer);
        }

        public List<NowSurfaceDefStruct> GetSurfaces()
        {
            var surfaces = new List<NowSurfaceDefStruct>();

            // The count is queried on every pass, so surfaces added or removed during the loop
            // change how many are read.
            for (int i = 0; i < GetSurfaceCount(); i++)
            {
                // Each native definition is copied into a managed struct, so later native changes
                // are not reflected in the list.
                surfaces.Add((NowSurfaceDefStruct)Marshal.PtrToStructure(NativeNow.NowSurfaceManager_GetSurface(NowPointer, (ushort)i), typeof(NowSurfaceDefStruct)));
            }

            return surfaces;
        }

        public ushort GetSurfaceId()
        {
            return NativeNow.NowSurfaceManager_GetSurfaceId(NowPointer);
        }

        public IntPtr GetSurface(ushort id)
        {
            return NativeNow.NowSurfaceManager_GetSurface(NowPointer, id);
        }

        /// <summary>
        /// Despite the name, this selects the surface by index.
        /// </summary>
        public int SetSurface(ushort index)
        {
            return NativeNow.NowSurfaceManager_SelectSurface(NowPointer, index);
        }
    }
}
