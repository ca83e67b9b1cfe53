using System;

namespace Client
{
	public partial class DucRecorder
	{
		IntPtr framesContext = IntPtr.Zero;
		long firstFrameTicks;

		/// <summary>
		/// Encodes the region (x, y, width, height) of a frame into the recording, stamped with the
		/// milliseconds since the recording's first frame; a null frame (End) flushes the encoder.
		/// </summary>
		public void RecordFrame(IntPtr data, ushort x, ushort y, ushort width, ushort height)
		{
			if (ptr == IntPtr.Zero)
			{
				return;
			}

			if (framesContext != ptr)
			{
				framesContext = ptr;
				firstFrameTicks = Environment.TickCount64;
			}

			NativeDuc.Duc_Encode(ptr, data, x, y, width, height, (uint)(Environment.TickCount64 - firstFrameTicks));
		}
	}
}
