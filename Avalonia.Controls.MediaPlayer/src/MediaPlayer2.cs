/*
 * Drives a native AVPlayer. The constructor builds an instance from the class handle and calls
 * Init, and each member then sends one selector from this partial class's static fields to Handle.
 * Floats and ints are marshalled directly, and nothing is cached here, so every read queries the
 * player.
 */
using Avalonia.Media.AVFoundation.Interop.AVFoundation;

internal partial class MediaPlayer2 : NativeObject
{
    public MediaPlayer2()
        : base(Class)
    {
        Init();
    }

    public float Volume
    {
        get => MarshalInterop.objc_msgSend_float(Handle, SelectVolume);
        set => MarshalInterop.objc_msgSend_void_float(Handle, SelectSetVolume, value);
    }

    public bool IsMuted
    {
        // The native BOOL comes back as an int, and only exactly 1 reads as true; true is written
        // as 1 and false as 0.
        get => MarshalInterop.objc_msgSend_int(Handle, SelectMuted) == 1;
        set => MarshalInterop.objc_msgSend_void_int(Handle, SelectSetMuted, value ? 1 : 0);
    }

    public float Rate
    {
        get => MarshalInterop.objc_msgSend_float(Handle, SelectRate);
        set => MarshalInterop.objc_msgSend_void_float(Handle, SelectSetRate, value);
    }

    /// <summary>
    /// The native integer status is cast straight to the enum, so an unlisted value passes through
    /// as is.
    /// </summary>
    public AVPlayerStatus Status => (AVPlayerStatus)MarshalInterop.objc_msgSend_int(Handle, SelectStatus);

    public PlayerItem? CurrentItem
    {
        get
        {
            IntPtr item = MarshalInterop.objc_msgSend(Handle, SelectCurrentItem);
            if (item == IntPtr.Zero)
            {
                return null;
            }

            // A new wrapper is created on each read and is marked as not owning the native item.
            return new PlayerItem(item, false);
        }
    }

    public void SeekTo(CmTime time)
    {
        MarshalInterop.objc_msgSend_void_time(Handle, SelectSeekToTime, time);
    }

    public void SeekWithTolerance(CmTime time, CmTime toleranceBefore, CmTime toleranceAfter, IntPtr completionHandler)
    {
        MarshalInterop.objc_msgSend_void_time_time_time_ptr(Handle, SelectSeekToTimeTolerance, time, toleranceBefore, toleranceAfter, completionHandler);
    }

    public void Play()
    {
        MarshalInterop.objc_msgSend_void(Handle, SelectPlay);
    }

    public void Pause()
    {
        MarshalInterop.objc_msgSend_void(Handle, SelectPause);
    }

    public void ReplaceCurrentItem(PlayerItem? item)
    {
        // A null item sends a zero handle.
        MarshalInterop.objc_msgSend_void_ptr(Handle, SelectReplaceCurrentItem, item is not null ? item.Handle : IntPtr.Zero);
    }
}
