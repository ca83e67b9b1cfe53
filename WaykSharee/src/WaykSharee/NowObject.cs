using System;

namespace WaykSharee
{
    /// <summary>
    /// Base class for handle wrappers. It holds the raw native pointer and never frees it itself.
    /// </summary>
    internal abstract class NowObject
    {
        /// <summary>
        /// Subclasses may set the pointer after construction, as NowSharee and NowDen do.
        /// </summary>
        public IntPtr NowPointer { get; protected set; }

        protected NowObject(IntPtr nowPointer)
        {
            NowPointer = nowPointer;
        }
    }
}
