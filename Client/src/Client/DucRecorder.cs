using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Client;

/// <summary>
/// Wraps one native encoder context; Begin must run before RecordFrame and End, and End leaves the
/// context zeroed.
/// </summary>
public class DucRecorder {
    private const int WEBM_RECORDER = 0; // ducrecorder native code

    private IntPtr context;

    public string Filename { get; private set; }

    public bool Begin(string filename, int width, int height, uint frameRate) {
        Filename = filename;

        context = NativeDuc.Duc_Initialize(
            filename,
            WEBM_RECORDER, // different encoders can be selected, for now the only encoder is webm
            (UInt16) width,
            (UInt16) height,
            frameRate
        );

        return true;
    }

    public void End() {
        // A null buffer with zero size is sent as a last frame before the context is released.
        RecordFrame(IntPtr.Zero, 0, 0, 0, 0);
        NativeDuc.Duc_Uninitialize(context);
        context = IntPtr.Zero;

        // Removes a side file named after the output with a trailing underscore once encoding
        // ends.
        File.Delete(Filename + "_");
    }

    public void RecordFrame(IntPtr buffer, UInt16 x, UInt16 y, UInt16 w, UInt16 h) {
        // The timestamp is the system tick count cast to uint, so frames are stamped in
        // milliseconds of uptime.
        NativeDuc.Duc_WEBMEncode(context, buffer, x, y, w, h, (uint) Environment.TickCount);
    }
}
