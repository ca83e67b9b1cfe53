/*
 * Drives an AVFoundation player through interop wrappers: it opens a URI, reports when the media
 * is prepared, controls playback and seeking, and pulls decoded video frames on demand. Open
 * rebuilds every native object in SetSource and creates a preparation task.
 * OnPlayerOrItemStatusChanged settles that task once the player is ready and data has loaded. The
 * owner then calls PumpFrame, which copies the frame due at the current host time either to an
 * external callback or into a pooled bitmap. Seek-completion and end-of-playback callbacks are
 * handed to marshalToOwner before they touch the shared playing and seek flags. Cleanup tears
 * everything down, and Dispose also releases the bitmap target.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Media.AVFoundation.Interop.AVFoundation;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

#nullable enable
#pragma warning disable IDE0055
#pragma warning disable IDE0046

internal sealed class Decoder:
    System.IDisposable
{
    private    static readonly NativeString StatusKey;
    private    static readonly NativeString CurrentItemKey;
    private    static readonly nint         SeekCompletedCallback;
    private    static readonly NativeString PlayedToEndNotification;

    public    event System.Action? PlaybackFinished;
    public    event System.Action? CompositionRequested;

    /// <summary>
    /// Runs an action on the owner's side. The seek-completion callback and the end-of-playback
    /// callback both pass their work through it instead of changing state inside the native
    /// callback.
    /// </summary>
    private    readonly System.Action<System.Action> marshalToOwner;
    private    bool                  disposed;
    private    MediaPlayer2?         player;
    private    PlayerItem?           item;
    private    GpuHandleWrapper?     output;
    private    MediaDataWillChangeObserver? mediaDataObserver;
    private    MainDispatchQueue?    dispatchQueue;
    private    DisposableBag?        pool;
    private    System.IDisposable?   endObserverSubscription;
    /// <summary>
    /// PumpFrame uses the bitmap path only when both the pool entry and its size are set.
    /// </summary>
    private    FramePool<Avalonia.Media.Imaging.WriteableBitmap, Avalonia.Size>.FramePoolEntry? bitmapCache;
    private    Avalonia.Size?        bitmapCacheSize;
    private    System.Action<PixelBuffer, System.TimeSpan>? externalFrameConsumer;
    /// <summary>
    /// Set once a frame consumer is given and never reset by Cleanup or SetFrameCallback(null).
    /// Later sources keep the extra pixel buffer attributes chosen in SetSource.
    /// </summary>
    private    bool                  externalPresentation;
    private    bool                  playing;
    private    bool                  loop;
    /// <summary>
    /// seekInProgress is true while a native seek runs. pendingSeek holds only the latest target
    /// requested meanwhile. pausedForSeek records that playback was paused for the seek chain and
    /// must be resumed when the chain ends.
    /// </summary>
    private    bool                  seekInProgress;
    private    CmTime?               pendingSeek;
    private    bool                  pausedForSeek;
    /// <summary>
    /// Handle to this instance, passed as the seek block's context so the static OnSeekCompleted
    /// can find the decoder. It is allocated at the end of SetSource and freed in Cleanup.
    /// </summary>
    private    System.Runtime.InteropServices.GCHandle selfPin;
    private    CmTime?               preparedDuration;
    /// <summary>
    /// PumpFrame's HasDuration is true only while this is non-null, which means after a successful
    /// preparation.
    /// </summary>
    private    System.TimeSpan?      preparedDurationTimeSpan;
    /// <summary>
    /// Created fresh for each source. RunContinuationsAsynchronously keeps awaiting code from
    /// running inline inside the status callback that completes the task.
    /// </summary>
    private    System.Threading.Tasks.TaskCompletionSource<MediaInfo>? prepareTcs;

    static unsafe Decoder()
    {
        // The key paths the player is observed on, the seek completion block's function and the
        // item's end-of-playback notification name (AVFoundation's exported constant).
        StatusKey = NativeString.FromString("status");
        CurrentItemKey = NativeString.FromString("currentItem");
        // Function pointer to the UnmanagedCallersOnly method below, with the matching cdecl
        // signature.
        SeekCompletedCallback = (nint)(delegate* unmanaged[Cdecl]<nint, byte, void>)&OnSeekCompleted;
        PlayedToEndNotification = DynamicLibrary.ReadObjectFromLibrary(
            "/System/Library/Frameworks/AVFoundation.framework/AVFoundation", "AVPlayerItemDidPlayToEndTimeNotification");
    }

    public Decoder(System.Action<System.Action> marshalToOwner)
    {
        this.marshalToOwner = marshalToOwner ?? throw new System.ArgumentNullException(nameof(marshalToOwner));
    }

    /// <summary>
    /// A second call returns at once. Cleanup does not touch the bitmap target, so it is disposed
    /// here as well.
    /// </summary>
    public void Dispose()
    {
        if (disposed)
        {
            return;
        }
        disposed = true;

        Cleanup();
        DisposeBitmapCache();
    }

    /// <summary>
    /// Read only when playback reaches the end, in OnPlaybackEnded. SetSource overwrites it with
    /// its own argument.
    /// </summary>
    public void SetLooping(bool value)
    {
        loop = value;
    }

    public void SetVolume(double value)
    {
        var player = this.player;
        if (player is null)
        {
            return;
        }

        // Clamped to the player's range: 1.5 becomes 1 and -0.2 becomes 0.
        player.Volume = (float)Math.Clamp(value, 0, 1);
    }

    /// <summary>
    /// Applies while playing; a paused player keeps its rate of zero.
    /// </summary>
    public void SetRate(double value)
    {
        var player = this.player;
        if (player is null || !playing)
        {
            return;
        }

        // Passed through without clamping.
        player.Rate = (float)value;
    }

    public void SetMuted(bool value)
    {
        var player = this.player;
        if (player is null)
        {
            return;
        }

        player.IsMuted = value;
    }

    /// <summary>
    /// The old pool entry is disposed only when a different entry (including null) is supplied.
    /// Re-passing the same entry with a new size keeps it and only updates the size.
    /// </summary>
    public void SetBitmapTarget(
        FramePool<WriteableBitmap, Size>.FramePoolEntry? createConsumer,
        Size? size)
    {
        if (!ReferenceEquals(bitmapCache, createConsumer))
        {
            DisposeBitmapCache();
        }
        bitmapCache = createConsumer;
        bitmapCacheSize = size;
    }

    /// <summary>
    /// A non-null consumer takes priority over the bitmap path in PumpFrame, and the bitmap target
    /// is dropped. Passing null clears the consumer but leaves externalPresentation set.
    /// </summary>
    public void SetFrameCallback(
        System.Action<PixelBuffer, System.TimeSpan>? consumer)
    {
        externalFrameConsumer = consumer;
        if (consumer is not null)
        {
            externalPresentation = true;
            DisposeBitmapCache();
        }
    }

    public void Open(
        System.Uri    uri,
        double volume,
        bool   muted,
        bool loop)
    {
        System.ArgumentNullException.ThrowIfNull(uri);

        // SetSource first runs Cleanup, so any previous source is torn down and its unfinished
        // preparation task is cancelled.
        SetSource(uri, volume, muted, loop);
    }

    /// <summary>
    /// Throws when no source is open, which includes after Cleanup or Dispose. The returned task
    /// faults on load failure and is cancelled if the source is replaced before it becomes ready.
    /// </summary>
    public System.Threading.Tasks.Task<MediaInfo> GetPreparationTask()
    {
        if (prepareTcs is not null)
        {
            return prepareTcs.Task;
        }

        throw new System.InvalidOperationException("Source is not set.");
    }

    public void Play()
    {
        var player = this.player;
        if (player is null)
        {
            return;
        }

        playing = true;
        player.Play();
    }

    public void Pause()
    {
        var player = this.player;
        if (player is null)
        {
            return;
        }

        playing = false;
        player.Pause();
    }

    /// <summary>
    /// Clearing pausedForSeek here means that a seek completing after Stop finds nothing to resume
    /// and leaves playback stopped.
    /// </summary>
    public void Stop()
    {
        var player = this.player;
        if (player is null)
        {
            return;
        }

        playing = false;
        seekInProgress = false;
        pendingSeek = default;
        pausedForSeek = false;

        player.Pause();
        player.SeekTo(CmTime.Zero);
    }

    /// <summary>
    /// Requests are coalesced. For seeks to 5s, 10s and 15s issued quickly, the 5s seek starts at
    /// once, 10s is overwritten by 15s, and 15s starts when 5s completes.
    /// </summary>
    public void Seek(
        CmTime value)
    {
        var player = this.player;
        if (player is null)
        {
            return;
        }

        pendingSeek = value;
        if (seekInProgress)
        {
            return;
        }

        ApplyPendingSeek();
    }

    /// <summary>
    /// Serves both to start a seek and to continue the chain after each completion, through
    /// OnSeekCompleted.
    /// </summary>
    private void ApplyPendingSeek()
    {
        var player = this.player;
        if (player is null)
        {
            return;
        }

        // With nothing pending, the chain is over. If the chain paused playback, it resumes at
        // rate 1, and then a redraw is requested.
        if (pendingSeek is not { } start)
        {
            seekInProgress = false;
            if (pausedForSeek)
            {
                pausedForSeek = false;
                playing = true;
                player.Play();
                player.Rate = 1f;
            }
            UpdateCompositionState();
            return;
        }

        pendingSeek = default;
        seekInProgress = true;
        // Pauses only on the first seek of a chain, so playback resumes once after the last one.
        if (playing && !pausedForSeek)
        {
            pausedForSeek = true;
            player.Pause();
        }

        // The block carries the pinned handle to this decoder. Zero tolerance on both sides asks
        // for an exact seek, and the block is released right after the call returns.
        var block = BlockLiteral.CreateGlobalBlock(SeekCompletedCallback, GCHandle.ToIntPtr(selfPin));
        player.SeekWithTolerance(start, CmTime.Zero, CmTime.Zero, block);
        BlockLiteral.ReleaseBlock(block);
    }

    public void RequestRedraw()
    {
        UpdateCompositionState();
    }

    /// <summary>
    /// Maps the current host uptime to item time through the output, then copies a new frame if one
    /// exists for that time. When no frame is written, the returned position is that expected time.
    /// When a frame is written, it is the frame's actual time.
    /// </summary>
    public unsafe DecodeResult PumpFrame()
    {
        var output = this.output;
        if (player is null || output is null)
        {
            return default;
        }

        var expectedDisplayTime = output.ItemTimeForHostTime(MachTimeConverter.GetUptime().TotalSeconds);
        var position = TimeSpan.FromSeconds(expectedDisplayTime.Seconds);

        var wrote = false;

        // The consumer receives the copied buffer and its actual time. This path does not dispose
        // the buffer.
        if (externalFrameConsumer is not null)
        {
            if (output.HasNewPixelBufferForItemTime(expectedDisplayTime))
            {
                CmTime actualTime = default;
                var pixelBuffer = output.CopyPixelBufferForItemTime(expectedDisplayTime, ref actualTime);
                if (pixelBuffer is not null)
                {
                    var actualPosition = TimeSpan.FromSeconds(actualTime.Seconds);
                    externalFrameConsumer(pixelBuffer, actualPosition);
                    wrote = true;
                    position = actualPosition;
                }
            }
        }
        else if (bitmapCache is { } cache &&
             bitmapCacheSize is { } size &&
             output.HasNewPixelBufferForItemTime(expectedDisplayTime))
        {
            CmTime actualTime = default;
            using var pixelBuffer = output.CopyPixelBufferForItemTime(expectedDisplayTime, ref actualTime);
            // The using declarations dispose in reverse order: first the bitmap lock is released,
            // then the frame is ended, and the pixel buffer is released last.
            using var _ = cache.BeginFrame(size, out var bitmap);
            using var lockedBitmap = bitmap.Lock();
            // A return of zero means the base address was locked.
            if (pixelBuffer is not null &&
                pixelBuffer.LockBaseAddress(AccessFlags.Granted) == 0)
            {
                try
                {
                    var src = pixelBuffer.BaseAddress;
                    var dst = lockedBitmap.Address;
                    if (src != System.IntPtr.Zero && dst != System.IntPtr.Zero)
                    {
                        var srcBytesPerRow = pixelBuffer.BytesPerRow;
                        var dstBytesPerRow = lockedBitmap.RowBytes;
                        // Copies the overlapping area only. For example, a 1080-row source with
                        // 7680 bytes per row into a 720-row bitmap with 5120 bytes per row copies
                        // 720 rows of 5120 bytes. Each pointer steps by its own stride because row
                        // padding can differ.
                        var height = Math.Min(pixelBuffer.Height, lockedBitmap.Size.Height);
                        if (srcBytesPerRow > 0 && dstBytesPerRow > 0 && height > 0)
                        {
                            var copyBytesPerRow = Math.Min(srcBytesPerRow, dstBytesPerRow);
                            byte* srcPixels = (byte*)src.ToPointer();
                            byte* dstPixels = (byte*)dst.ToPointer();
                            long dstStride = dstBytesPerRow;
                            for (var y = 0; y < height; y++)
                            {
                                // The destination size argument is the destination stride, so a
                                // single row copy cannot exceed it.
                                System.Buffer.MemoryCopy(srcPixels, dstPixels, dstStride, copyBytesPerRow);
                                srcPixels += srcBytesPerRow;
                                dstPixels += dstBytesPerRow;
                            }
                            wrote = true;
                            position = TimeSpan.FromSeconds(actualTime.Seconds);
                        }
                    }
                }
                finally
                {
                    // Runs even if the copy throws, so the buffer is never left locked.
                    pixelBuffer.UnlockBaseAddress(AccessFlags.Granted);
                }
            }
        }

        // When paused and no frame came out, playback will not produce new frames, so the output
        // is asked for another media-data change notification.
        if (!wrote && !playing)
        {
            output.RequestMediaDataChangeNotification(0);
        }

        return new DecodeResult(
                position,
                wrote,
                playing,
                preparedDurationTimeSpan is not null);
    }

    /// <summary>
    /// Shared by RequestRedraw and the end of a seek chain.
    /// </summary>
    private void UpdateCompositionState()
    {
        output?.RequestMediaDataChangeNotification(0);
        CompositionRequested?.Invoke();
    }

    /// <summary>
    /// Order matters: Cleanup runs first, then a new preparation task and pool are created. The
    /// pool owns the player, both key-value observers, the output and the item, so one Dispose in
    /// Cleanup releases them all.
    /// </summary>
    private void SetSource(
        System.Uri uri,
        double    volume,
        bool  muted,
        bool loop)
    {
        Cleanup();

        this.loop = loop;
        playing = false;
        prepareTcs = new System.Threading.Tasks.TaskCompletionSource<MediaInfo>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
        pool = new DisposableBag();

        player = new MediaPlayer2();
        player.Volume = (float)Math.Clamp(volume, 0, 1);
        player.IsMuted = muted;
        pool.Add(player);

        // Changes to either the status or the current item re-run the preparation check.
        pool.Add(player.AddObserver(StatusKey, ObjectFlags.Standard, new System.Action<TimeChangedArgs>(_ => {
            OnPlayerOrItemStatusChanged();
        })));
        pool.Add(player.AddObserver(CurrentItemKey, ObjectFlags.Standard, new System.Action<TimeChangedArgs>(_ => {
            OnPlayerOrItemStatusChanged();
        })));

        // BGRA output matches the Bgra8888 bitmaps that VisualUpdate creates, so PumpFrame copies
        // rows without any pixel conversion.
        var attributes = new PixelBufferAttributes { Table = FourCharCode.Bgra32 };
        if (externalPresentation)
        {
            ((HandleTableBase)attributes).Table.SetValue(NativeDictionary.Create(Array.Empty<nint>(), Array.Empty<nint>(), 0u), PixelBuffer.IOSurfacePropertiesKey);
            ((HandleTableBase)attributes).Table.SetValue(TrackOptions.Enabled, PixelBuffer.MetalCompatibilityKey);
        }

        output = new GpuHandleWrapper(((HandleTableBase)attributes).Table);
        pool.Add(output);

        mediaDataObserver = new MediaDataWillChangeObserver(
                new System.Action(() => CompositionRequested?.Invoke()));
        dispatchQueue = MainDispatchQueue.MainQueue;
        output.Attach(mediaDataObserver, dispatchQueue);

        var url = new NativeUrl(uri.ToString());
        item = new PlayerItem(url);
        pool.Add(item);

        output.Attach(null, null);
        item.RemoveOutput(output);
        player.ReplaceCurrentItem(item);

        // Checks the status once right away instead of waiting for the first observer callback.
        RegisterEndObserver();
        OnPlayerOrItemStatusChanged();
        // Frees any handle still held before pinning again. Allocating it last means that a seek
        // started after this point finds a valid context.
        if (selfPin.IsAllocated)
        {
            selfPin.Free();
        }
        selfPin = GCHandle.Alloc(this);
    }

    /// <summary>
    /// Settles the preparation task at most once. Failure of either the player or the item faults
    /// it. Otherwise it waits until the player is ready, has a current item and has loaded data. An
    /// exception thrown while reading the info also faults the task.
    /// </summary>
    private void OnPlayerOrItemStatusChanged()
    {
        if (prepareTcs is null || prepareTcs.Task.IsCompleted)
        {
            return;
        }

        if (player is null)
        {
            prepareTcs.TrySetException(new System.InvalidOperationException(
                "AVPlayer is null during preparation."));
            return;
        }

        if (player.Status == AVPlayerStatus.Failed ||
            item?.Status == AVPlayerItemStatus.Failed)
        {
            prepareTcs.TrySetException(ReadError());
            return;
        }

        if (player.Status != AVPlayerStatus.ReadyToPlay)
        {
            return;
        }

        var currentItem = player.CurrentItem;
        if (currentItem is null)
        {
            return;
        }
        if (!HasPlayableMedia(currentItem))
        {
            return;
        }

        try
        {
            var info = ReadInfo(currentItem);
            preparedDuration = info.Duration;
            preparedDurationTimeSpan = info.Duration is { } duration
                ? TimeSpan.FromSeconds(duration.Seconds)
                : null;
            _ = prepareTcs.TrySetResult(info);
        }
        catch (System.Exception exception)
        {
            _ = prepareTcs.TrySetException(exception);
        }
    }

    /// <summary>
    /// Adds the player and item status text to the exception's Data. If reading the details throws,
    /// that error is logged and a generic "Failed to load media." exception is returned instead.
    /// </summary>
    private System.Exception ReadError()
    {
        try
        {
            var exception = ReadErrorDetails();
            AttachError(exception, "PlayerStatus", player?.Status.ToString());
            AttachError(exception, "PlayerItemStatus", item?.Status.ToString());
            return exception;
        }
        catch (System.Exception exception)
        {
            MediaPlayerLogDispatcher.Log(
                Avalonia.Logging.LogEventLevel.Error,
                "AvFoundationDecoder",
                "Failed to extract AVFoundation error details.",
                "AVFoundation",
                exception,
                null);
            return new System.InvalidOperationException("Failed to load media.");
        }
    }

    private System.Exception ReadErrorDetails()
    {
        var itemError = item?.Error;
        if (itemError is null)
        {
            return new System.InvalidOperationException("Failed to load media.");
        }

        return ErrorInfo.ToException(itemError.Handle);
    }

    /// <summary>
    /// Null or whitespace values are skipped, so Data only gets keys that have content.
    /// </summary>
    private static void AttachError(System.Exception exception, string key, System.String? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        exception.Data[key] = value;
    }

    /// <summary>
    /// Returns true as soon as any loaded range ends after zero seconds. An empty list gives false,
    /// and preparation is retried only on the next status or current-item change.
    /// </summary>
    private static bool HasPlayableMedia(PlayerItem item)
    {
        var ranges = item.LoadedTimeRanges;
        var count = (ulong)ranges.Count;
        for (ulong i = 0; i < count; i++)
        {
            NativeValue.GetValue<RangePair>(ranges[i], out var range);
            if (range.End.Seconds > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// HasVideo needs a positive width and height. For audio-only media with a 0×0 presentation
    /// size, HasVideo is false and VideoSize is null. The media counts as seekable when any
    /// seekable range has a non-zero end, and the loop stops at the first one found.
    /// </summary>
    private static MediaInfo ReadInfo(PlayerItem item)
    {
        var size = item.PresentationSize;
        var hasVideo = size.Width > 0 && size.Height > 0;
        var videoSize = hasVideo
            ? new Avalonia.Size(size.Width, size.Height)
            : (Avalonia.Size?)null;

        var duration = item.Asset.Duration;
        var isSeekable = false;
        var ranges = item.SeekableTimeRanges;
        var count = (ulong)ranges.Count;
        for (ulong i = 0; i < count && !isSeekable; i++)
        {
            NativeValue.GetValue<RangePair>(ranges[i], out var range);
            isSeekable = range.End.Seconds != 0;
        }

        return new MediaInfo(
                hasVideo,
                videoSize,
                duration,
                isSeekable);
    }

    /// <summary>
    /// Drops any earlier subscription before observing the current item's end notification. The
    /// handler passes OnPlaybackEnded through marshalToOwner. The subscription is also added to the
    /// pool.
    /// </summary>
    private void RegisterEndObserver()
    {
        endObserverSubscription?.Dispose();
        endObserverSubscription = null;

        if (item is null || pool is null)
        {
            return;
        }

        endObserverSubscription = ObjCInterop.NotificationCenter.Default.AddObserver(PlayedToEndNotification, item, new System.Action<ObjCInterop.NotificationData>(_ => marshalToOwner(new System.Action(OnPlaybackEnded))));
        pool.Add(endObserverSubscription);
    }

    /// <summary>
    /// When looping, playback rewinds and plays again without raising an event. Otherwise it
    /// pauses, rewinds to zero and raises PlaybackFinished.
    /// </summary>
    private void OnPlaybackEnded()
    {
        var player = this.player;
        if (player is null)
        {
            return;
        }

        if (loop)
        {
            player.SeekTo(CmTime.Zero);
            player.Play();
            playing = true;
            return;
        }

        playing = false;
        player.Pause();
        player.SeekTo(CmTime.Zero);
        PlaybackFinished?.Invoke();
    }

    /// <summary>
    /// Native entry point for seek completion. It recovers the decoder from the block context and
    /// returns silently if the context is zero or no longer refers to a Decoder. The second
    /// argument is ignored.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedCallersOnly(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
    private static void OnSeekCompleted(nint context, byte _)
    {
        var selfHandle = BlockLiteral.GetContext(context);
        if (selfHandle == System.IntPtr.Zero)
        {
            return;
        }

        var handle = GCHandle.FromIntPtr(selfHandle);
        if (handle.Target is not Decoder self)
        {
            return;
        }

        self.marshalToOwner(new System.Action(self.ApplyPendingSeek));
    }

    /// <summary>
    /// Resets the seek state, cancels an unfinished preparation task, removes the observers,
    /// detaches the item from the player, and disposes the pool. It then frees the pin and clears
    /// preparation, playback and consumer state. The loop flag, externalPresentation and the bitmap
    /// target are left as they are.
    /// </summary>
    private void Cleanup()
    {
        seekInProgress = false;
        pendingSeek = default;
        pausedForSeek = false;

        if (prepareTcs is { Task.IsCompleted: false } tcs)
        {
            _ = tcs.TrySetCanceled();
        }

        try
        {
            mediaDataObserver?.Dispose();
        }
        catch { }
        mediaDataObserver = null;
        dispatchQueue = null;

        endObserverSubscription?.Dispose();
        endObserverSubscription = null;

        if (item is not null && output is not null)
        {
            try
            {
                item.AddOutput(output);
            }
            catch { }
        }
        player?.ReplaceCurrentItem(null);

        item = null;
        output = null;
        pool?.Dispose();
        pool = null;
        player = null;

        if (selfPin.IsAllocated)
        {
            selfPin.Free();
        }
        preparedDuration = null;
        preparedDurationTimeSpan = null;
        prepareTcs = null;
        playing = false;
        externalFrameConsumer = null;
    }

    /// <summary>
    /// Exceptions from disposing the entry are swallowed, and both the entry and its size are
    /// cleared either way.
    /// </summary>
    private void DisposeBitmapCache()
    {
        try
        {
            bitmapCache?.Dispose();
        }
        catch { }
        bitmapCache = null;
        bitmapCacheSize = null;
    }
}
