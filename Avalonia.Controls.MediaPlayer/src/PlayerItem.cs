/*
 * Wraps an AVPlayerItem that is created from an asset or a URL through class factory methods, or
 * from an existing handle. Properties send one selector each and build fresh wrappers around the
 * results on every read. The array and asset wrappers are marked as not owning what they wrap.
 */
using System;
using Avalonia.Media.AVFoundation.Interop.AVFoundation;

internal partial class PlayerItem : NativeObject
{
    public PlayerItem(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    /// <summary>
    /// Factory results are marked as owned by this wrapper.
    /// </summary>
    public PlayerItem(MediaAsset asset)
        : this(MarshalInterop.objc_msgSend_ptr(Class, SelectPlayerItemWithAsset, asset.Handle), true)
    {
    }

    public PlayerItem(NativeUrl url)
        : this(MarshalInterop.objc_msgSend_ptr(Class, SelectPlayerItemWithUrl, url.Handle), true)
    {
    }

    public NativeArray SeekableTimeRanges => new NativeArray(MarshalInterop.objc_msgSend(Handle, SelectSeekableTimeRanges), false);

    public NativeArray LoadedTimeRanges => new NativeArray(MarshalInterop.objc_msgSend(Handle, SelectLoadedTimeRanges), false);

    public MediaAsset Asset => new MediaAsset(MarshalInterop.objc_msgSend(Handle, SelectAsset), false);

    public NativeArray Tracks => new NativeArray(MarshalInterop.objc_msgSend(Handle, SelectTracks), false);

    /// <summary>
    /// Returned by value as a NativeSize, whose layout must match the native size structure.
    /// </summary>
    public NativeSize PresentationSize => MarshalInterop.objc_msgSend_size(Handle, SelectPresentationSize);

    public AVPlayerItemStatus Status => (AVPlayerItemStatus)MarshalInterop.objc_msgSend_int(Handle, SelectStatus);

    /// <summary>
    /// Null when the item reports no error; otherwise a new wrapper around the error object.
    /// </summary>
    public ErrorInfo? Error
    {
        get
        {
            IntPtr error = MarshalInterop.objc_msgSend(Handle, SelectError);
            if (error == IntPtr.Zero)
            {
                return null;
            }

            return new ErrorInfo(error);
        }
    }

    public void AddOutput(GpuHandleWrapper videoOutput)
    {
        // A null output is rejected before any message is sent.
        if (videoOutput == null)
        {
            throw new ArgumentNullException(nameof(videoOutput));
        }

        MarshalInterop.objc_msgSend_void_ptr(Handle, SelectRemoveOutput, videoOutput.Handle);
    }

    public void RemoveOutput(GpuHandleWrapper videoOutput)
    {
        if (videoOutput == null)
        {
            throw new ArgumentNullException(nameof(videoOutput));
        }

        MarshalInterop.objc_msgSend_void_ptr(Handle, SelectAddOutput, videoOutput.Handle);
    }
}
