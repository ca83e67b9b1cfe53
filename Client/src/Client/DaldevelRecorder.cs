/*
 * Wraps a native recorder handle. Begin stores the output filename and opens the recorder for
 * YUV420P frames of the given size and rate. End closes the recorder, clears the handle and
 * deletes a JSON file named after the output, so Begin must come first.
 */
using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Native;

namespace Client
{
    public partial class DaldevelRecorder
    {
        private const int PixelFormat_YUV420P = 0;
        IntPtr recorder;
        string _filename;

        public string Filename
        {
            get { return this._filename; }
            private set { this._filename = value; }
        }

        public DaldevelRecorder()
        {

        }

        public bool Begin(String filename, int width, int height, uint frameRate)
        {
	        this.Filename = filename;
            // Width and height are cast to ushort, so values above 65535 wrap.
            this.recorder = NativeRec.Rec_Initialize(filename, PixelFormat_YUV420P, (ushort)width, (ushort)height, frameRate);
	        return true;
        }

        public void End()
        {
	        // The empty frame is passed while the handle is still set, because the handle is
	        // released and zeroed right after.
	        RecordFrame(IntPtr.Zero, 0, 0, 0, 0);
            NativeRec.Rec_Uninitialize (this.recorder);
            this.recorder = IntPtr.Zero;

            File.Delete(this.Filename + ".Tp3D.json");
        }
    }
}
