/*
 * Wraps an AVQueuePlayer from AVFoundation by sending Objective-C messages to its handle, using
 * selectors resolved once in static fields. The parameterless constructor creates the native
 * instance from the class and then calls Initialize. Properties read and write volume, mute and
 * status, and the methods start playback, pause it, seek, and swap the current item.
 */
using System;
using System.Runtime.CompilerServices;
using Avalonia.Media.AVFoundation.Interop.AVFoundation;

// https://developer.apple.com/documentation/avfoundation/avqueueplayer?language=objc

internal class QueuePlayer : NativeObject
{
    private static readonly nint _class = NativeClassLookup.GetClass("AVQueuePlayer");
    private static readonly nint _selCurrentItem = ObjCMessage.MakeSelector("currentItem");
    private static readonly nint _selVolume = ObjCMessage.MakeSelector("volume");
    private static readonly nint _selSetVolume = ObjCMessage.MakeSelector("setVolume:");
    private static readonly nint _selIsMuted = ObjCMessage.MakeSelector("isMuted");
    private static readonly nint _selSetMuted = ObjCMessage.MakeSelector("setMuted:");
    private static readonly nint _selStatus = ObjCMessage.MakeSelector("status");
    private static readonly nint _selPlay = ObjCMessage.MakeSelector("play");
    private static readonly nint _selPause = ObjCMessage.MakeSelector("pause");
    private static readonly nint _selReplaceCurrentItemWithPlayerItem = ObjCMessage.MakeSelector("replaceCurrentItemWithPlayerItem:");
    private static readonly nint _selSeekToTime = ObjCMessage.MakeSelector("seekToTime:");

    public QueuePlayer() : base(_class)
    {
        Initialize();
    }

    public PlayerItem? CurrentItem
    {
        get
        {
            var handle = ObjCMessage.SendMessage(Handle, _selCurrentItem);
            // A zero handle means there is no current item and gives null; otherwise the wrapper
            // is built with false as owns.
            return handle != 0 ? new(handle, false) : null;
        }
    }

    public float Volume
    {
        get => ObjCMessage.SendMessage_Float(Handle, _selVolume);
        set => ObjCMessage.SendMessage_Void_Float(Handle, _selSetVolume, value);
    }

    public bool IsMuted
    {
        // The native BOOL comes back as an integer and only 1 counts as true; the setter sends 1
        // or 0.
        get => ObjCMessage.SendMessage_Int(Handle, _selIsMuted) == 1;
        set => ObjCMessage.SendMessage_Void_Int(Handle, _selSetMuted, value ? 1 : 0);
    }

    public AVPlayerStatus Status
    {
        // The integer status is cast straight to AVPlayerStatus with no range check.
        get => (AVPlayerStatus)ObjCMessage.SendMessage_Int(Handle, _selStatus);
    }

    public void Play()
    {
        ObjCMessage.SendMessage_Void(Handle, _selPlay);
    }

    public void Pause()
    {
        ObjCMessage.SendMessage_Void(Handle, _selPause);
    }

    public void ReplaceCurrentItem(PlayerItem? playerItem)
    {
        // A null item is sent as a zero handle.
        ObjCMessage.SendMessage_Void_Pointer(Handle, _selReplaceCurrentItemWithPlayerItem, playerItem != null ? playerItem.Handle : IntPtr.Zero);
    }

    public void SeekToTime(CmTime time)
    {
        ObjCMessage.SendMessage_Void_Time(Handle, _selSeekToTime, time);
    }
}
