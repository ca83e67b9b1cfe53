/*
 * Copies one native graphics-update message into read-only event arguments: the codec, the update
 * rectangle and the size and address of the update data.
 */
using System;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowGraphicsUpdateEventArgs : EventArgs
    {
        public UInt16 CodecId { get; }

        public UInt16 X { get; }

        public UInt16 Y { get; }

        public UInt16 Width { get; }

        public UInt16 Height { get; }

        public UInt32 BufferSize { get; }

        public IntPtr Buffer { get; }

        internal NowGraphicsUpdateEventArgs(NativeNowUpdateGraphicsMsg msg)
        {
            CodecId = msg.codecId;
            // The rectangle array is read in order x, y, width, height.
            X = msg.updateRect[0];
            Y = msg.updateRect[1];
            Width = msg.updateRect[2];
            Height = msg.updateRect[3];
            BufferSize = msg.updateSize;
            // Only the pointer is copied; no pixel bytes are duplicated into managed memory.
            Buffer = msg.updateData;
        }
    }
}
