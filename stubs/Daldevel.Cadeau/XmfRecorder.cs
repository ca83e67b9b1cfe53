// Stand-in for the maker's session recording library (not in the first commit; its video encoder can't be had):
// records each frame it gets uncompressed, as a 32-byte header (time, x, y, width, height, stride) and the pixel
// rows, to the file set by SetFileName or to the buffer set by SetBipBuffer. No video is encoded.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Daldevel.Cadeau
{
    public class XmfRecorder
    {
        private string fileName;
        private Stream output;
        private BipBuffer buffer;
        private uint frameWidth;
        private uint frameHeight;
        private uint frameRate;
        private ulong currentTime;

        public void SetFileName(string fileName) => this.fileName = fileName;

        /// <summary>
        /// The handle of an XmfMkvStream's buffer (its bb.Handle): frames go there instead of a file.
        /// </summary>
        public void SetBipBuffer(IntPtr handle) => buffer = (BipBuffer)GCHandle.FromIntPtr(handle).Target;

        public void SetFrameSize(uint width, uint height)
        {
            frameWidth = width;
            frameHeight = height;
        }

        public void SetFrameRate(uint frameRate) => this.frameRate = frameRate;

        public void SetCurrentTime(ulong time) => currentTime = time;

        public void Init()
        {
            if (output == null && buffer == null && fileName != null)
            {
                output = File.Create(fileName);
            }
        }

        /// <summary>
        /// Records the rectangle of the frame at pixels (stride bytes per row, 4 bytes per pixel).
        /// </summary>
        public void UpdateFrame(IntPtr pixels, uint x, uint y, uint width, uint height, uint stride)
        {
            Init();
            var header = new byte[32];
            BitConverter.TryWriteBytes(header.AsSpan(0), currentTime);
            BitConverter.TryWriteBytes(header.AsSpan(8), x);
            BitConverter.TryWriteBytes(header.AsSpan(12), y);
            BitConverter.TryWriteBytes(header.AsSpan(16), width);
            BitConverter.TryWriteBytes(header.AsSpan(20), height);
            BitConverter.TryWriteBytes(header.AsSpan(24), stride);
            BitConverter.TryWriteBytes(header.AsSpan(28), frameRate);
            var data = new byte[stride * height];
            Marshal.Copy(pixels, data, 0, data.Length);
            Write(header);
            Write(data);
        }

        /// <summary>
        /// Marks the end of a frame interval; frames are written as they come, so nothing is pending.
        /// </summary>
        public void Timeout()
        {
            output?.Flush();
        }

        public void Uninit()
        {
            output?.Dispose();
            output = null;
        }

        private void Write(byte[] data)
        {
            if (buffer != null)
            {
                buffer.Write(data);
            }
            else
            {
                output?.Write(data, 0, data.Length);
            }
        }
    }
}
