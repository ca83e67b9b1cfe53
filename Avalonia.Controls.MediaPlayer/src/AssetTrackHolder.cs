/*
 * Reads the wrapped native object's assetTrack by Objective-C message and returns a wrapper built
 * with owns set to false, or null when the handle is zero.
 */
using System;

internal sealed class AssetTrackHolder(nint handle, bool owns) : NativeObject(handle, owns)
{
    private static readonly IntPtr _selAssetTrack = ObjCMessage.MakeSelector("assetTrack");

    public AssetTrack? Track
    {
        get
        {
            var trackHandle = ObjCMessage.SendMessage(Handle, _selAssetTrack);
            return trackHandle != IntPtr.Zero ? new(trackHandle, false) : null;
        }
    }
}
