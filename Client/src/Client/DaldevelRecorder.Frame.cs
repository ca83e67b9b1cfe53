using System;

namespace Client
{
    public partial class DaldevelRecorder
    {
        /// <summary>
        /// Encodes one frame region; the timestamp is the tick count in milliseconds.
        /// </summary>
        public void RecordFrame(IntPtr buffer, ushort x, ushort y, ushort w, ushort h)
        {
            NativeRec.Rec_Encode(this.recorder, buffer, x, y, w, h, (uint)Environment.TickCount);
        }
    }
}
