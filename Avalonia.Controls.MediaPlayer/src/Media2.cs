/*
 * Wraps a native media object and exposes its duration, location, state, statistics, metadata,
 * parsing, tracks and events as a managed class. Instances come from static factories that call a
 * native constructor for a location, a path, a node name or a .NET Stream. The stream route hands
 * native code open, read, optional seek and close delegates that work on the backing stream, and
 * keeps each delegate referenced through a GCHandle so the garbage collector cannot reclaim it
 * while native code may still call it. Every instance registers with MediaRegistry and attaches a
 * MediaEventManager whose callbacks OnEvent turns into .NET events. Dispose or the finalizer runs
 * Release, which undoes all of this.
 */
using Avalonia.Logging;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal unsafe class Media2 : IManagedHandle, IOwnedHandle, IHandle, IDisposable
{
    /// <summary>
    /// Set only by the stream constructor. It is cleared by OnClose, by Release, or when native
    /// creation fails, so every callback must check it for null.
    /// </summary>
    private Stream? _backingStream;
    private readonly IEnumerateCallback _openCallback;
    private readonly IReadCallback _readCallback;
    /// <summary>
    /// Stays null when the stream cannot seek, and that null is passed as-is to the native
    /// constructor.
    /// </summary>
    private readonly IWriteCallback? _seekCallback;
    private readonly IQueryCallback _closeCallback;
    /// <summary>
    /// These handles keep the callback delegates reachable for the native side. FreeHandles
    /// releases them, and it tolerates handles that were never allocated, as in instances not built
    /// from a stream.
    /// </summary>
    private GCHandle _openHandle;
    private GCHandle _readHandle;
    private GCHandle _closeHandle;
    private GCHandle? _seekHandle;

    private string? _lastError;

    /// <summary>
    /// Reused buffer. The Statistics getter fills it in place and returns this same instance on
    /// every call, so an object returned earlier changes when the property is read again.
    /// </summary>
    private MediaStatistics2 _statistics = new MediaStatistics2();

    private NativeMedia* _nativeHandle;

    private readonly MediaLibrary _owner;

    public long Duration
    {
        get
        {
            return NativeLogBinder.MediaGetDuration(NativeHandle);
        }
    }

    public string Location
    {
        get
        {
            return NativeLogBinder.MediaGetMrl(NativeHandle);
        }
    }

    /// <summary>
    /// After Release the native pointer is null, so this returns NothingSpecial instead of calling
    /// into native code. The cast assumes NativeState and MediaState share numeric values.
    /// </summary>
    public MediaState State
    {
        get
        {
            if (NativeHandle == null)
            {
                return MediaState.NothingSpecial;
            }

            NativeState state = NativeLogBinder.MediaGetState(NativeHandle);

            // Reading State has a side effect: an Error state copies the native error message into
            // LastError.
            if (state == NativeState.Error)
            {
                LastError = NativeLogBinder.ErrorMessage();
            }

            return (MediaState)state;
        }
    }

    public string? LastError
    {
        get
        {
            return _lastError;
        }
        private set
        {
            _lastError = value;
        }
    }

    public MediaStatistics2 Statistics
    {
        get
        {
            // The fixed block pins the Native field of the reused statistics object while native
            // code writes through the pointer.
            fixed (NativeStatistics* ptr = &_statistics.Native)
            {
                if (NativeLogBinder.MediaGetStats(NativeHandle, ptr))
                {
                    return _statistics;
                }
            }
            // Reached only when native code reports that no statistics could be filled in.
            throw new Exception("Statistics about the media is unavailable");
        }
    }

    public IntPtr UserData
    {
        get
        {
            return new IntPtr(NativeLogBinder.MediaGetUserData(NativeHandle));
        }
        set
        {
            NativeLogBinder.MediaSetUserData(NativeHandle, value.ToPointer());
        }
    }

    [Obsolete("Use 'ParsedStatus' instead")]
    public bool IsParsed
    {
        get
        {
            // True only when the native parsed status equals Level.LevelD; every other status
            // reads as false.
            return NativeLogBinder.MediaGetParsedStatus(NativeHandle) == Level.LevelD;
        }
    }

    public Priority ParsedStatus
    {
        get
        {
            return (Priority)NativeLogBinder.MediaGetParsedStatus(NativeHandle);
        }
    }

    public IntPtr SubItems
    {
        get
        {
            return new IntPtr(NativeLogBinder.MediaSubitems(NativeHandle));
        }
    }

    public NativeMedia* NativeHandle
    {
        get
        {
            return _nativeHandle;
        }
        private set
        {
            _nativeHandle = value;
        }
    }

    void* IHandle.Pointer => NativeHandle;

    public MediaLibrary Owner => _owner;

    public MediaEventManager Resource { get; }

    /// <summary>
    /// Used by the path, location and node factories and by Duplicate. It allocates no stream
    /// callbacks, so FreeHandles finds nothing to free for these instances.
    /// </summary>
    private Media2(IOwnedHandle owner, NativeMedia* handle)
    {
        _owner = owner.Owner;
        NativeHandle = handle;
        MediaRegistry.Register(this);
        Resource = new MediaEventManager(this, NativeLogBinder.MediaEventManager(NativeHandle));
        SubscribeEvents();
    }

    /// <summary>
    /// The delegates are stored in fields and their handles allocated before the native call, so
    /// they already exist by the time native code may invoke them.
    /// </summary>
    private Media2(MediaLibrary library, Stream stream)
    {
        _backingStream = stream;
        _openCallback = OnOpen;
        _readCallback = OnRead;
        _closeCallback = OnClose;

        if (_backingStream.CanSeek)
        {
            _seekCallback = OnSeek;
            _seekHandle = GCHandle.Alloc(_seekCallback);
        }

        _openHandle = GCHandle.Alloc(_openCallback);
        _readHandle = GCHandle.Alloc(_readCallback);
        _closeHandle = GCHandle.Alloc(_closeCallback);

        var ptr = NativeLogBinder.MediaNewCallbacks(library.Handle, _openCallback, _readCallback, _seekCallback, _closeCallback, null);
        // On failure the handles are freed and the caller's stream is disposed before throwing, so
        // the stream is unusable afterwards either way.
        if (ptr == null)
        {
            FreeHandles();
            _backingStream.Dispose();
            _backingStream = null;
            throw new MediaException("Fail to create media.");
        }

        _owner = library.Owner;
        NativeHandle = ptr;
        MediaRegistry.Register(this);
        Resource = new MediaEventManager(this, NativeLogBinder.MediaEventManager(NativeHandle));
        SubscribeEvents();
    }

    /// <summary>
    /// The seven event kinds attached here match the cases in OnEvent. Any other kind reaching that
    /// switch would throw.
    /// </summary>
    private void SubscribeEvents()
    {
        Resource.Attach(KeyCode.MediaMetaChanged);
        Resource.Attach(KeyCode.MediaSubItemAdded);
        Resource.Attach(KeyCode.MediaDurationChanged);
        Resource.Attach(KeyCode.MediaParsedChanged);
        Resource.Attach(KeyCode.MediaFreed);
        Resource.Attach(KeyCode.MediaStateChanged);
        Resource.Attach(KeyCode.MediaSubItemTreeAdded);
        Resource.Handler = OnEvent;
    }

    /// <summary>
    /// The offset is absolute from the start of the stream. The callback returns 0 on success and
    /// -1 after logging any exception, including a missing stream.
    /// </summary>
    private int OnSeek(void* opaque, ulong offset)
    {
        try
        {
            if (_backingStream is null)
            {
                throw new NullReferenceException(nameof(_backingStream));
            }
            _backingStream.Seek((long)offset, SeekOrigin.Begin);
            return 0;
        }
        catch (Exception ex)
        {
            MediaPlayerLogDispatcher.Log(LogEventLevel.Error, typeof(Media2), "Stream seek callback failed.", ex, null);
        }
        return -1;
    }

    /// <summary>
    /// Disposes the stream and frees all callback handles, including the one for this close
    /// delegate. A later OnOpen then returns -1 because the stream is gone, and Release has nothing
    /// left to free.
    /// </summary>
    private int OnClose(void* opaque)
    {
        try
        {
            _backingStream?.Dispose();
            _backingStream = null;
            FreeHandles();
            return 0;
        }
        catch (Exception ex)
        {
            MediaPlayerLogDispatcher.Log(LogEventLevel.Error, typeof(Media2), "Stream close callback failed.", ex, null);
        }
        return -1;
    }

    /// <summary>
    /// Safe to call more than once: each handle is freed only if still allocated. The nullable seek
    /// handle is read into a copy, freed through it, and then reset to null so later calls skip it.
    /// </summary>
    private void FreeHandles()
    {
        if (_openHandle.IsAllocated)
        {
            _openHandle.Free();
        }
        if (_readHandle.IsAllocated)
        {
            _readHandle.Free();
        }
        if (_closeHandle.IsAllocated)
        {
            _closeHandle.Free();
        }
        if (_seekHandle is not null)
        {
            GCHandle value = _seekHandle.GetValueOrDefault();
            if (value.IsAllocated)
            {
                value.Free();
            }
        }
        _seekHandle = null;
    }

    /// <summary>
    /// Returns the number of bytes read, which is 0 at end of stream. A length above int.MaxValue
    /// makes the checked cast throw OverflowException, which is logged and turned into -1.
    /// </summary>
    private long OnRead(void* opaque, byte* buffer, nuint length)
    {
        try
        {
            if (_backingStream is null)
            {
                throw new NullReferenceException(nameof(_backingStream));
            }

            var count = checked((int)length);

            return _backingStream.Read(new Span<byte>(buffer, count));
        }
        catch (Exception ex)
        {
            MediaPlayerLogDispatcher.Log(LogEventLevel.Error, typeof(Media2), "Stream read callback failed.", ex, null);
        }
        return -1;
    }

    /// <summary>
    /// A seekable stream is rewound so every open starts at byte 0 and reports its length. A
    /// non-seekable stream reports ulong.MaxValue as its size. The data pointer is left untouched.
    /// </summary>
    private int OnOpen(void* opaque, void** data, ulong* size)
    {
        try
        {
            if (_backingStream is null)
            {
                return -1;
            }
            if (_backingStream.CanSeek)
            {
                _backingStream.Seek(0, SeekOrigin.Begin);
                *size = (ulong)_backingStream.Length;
            }
            else
            {
                *size = ulong.MaxValue;
            }
            return 0;
        }
        catch (Exception ex)
        {
            MediaPlayerLogDispatcher.Log(LogEventLevel.Error, typeof(Media2), "Stream open callback failed.", ex, null);
        }
        return -1;
    }

    private void OnEvent(KeyCode type, EventMessage* message)
    {
        switch (type)
        {
            case KeyCode.MediaMetaChanged:
                {
                    // Each handler is copied to a local before the null check, so an unsubscribe
                    // between check and call cannot cause a null invocation.
                    EventHandler<MetaChangedEventArgs>? metaChanged = MetaChanged;
                    metaChanged?.Invoke(this, new MetaChangedEventArgs((MetaType)message->Data.AsMediaMetaChanged.Item));
                    break;
                }
            case KeyCode.MediaSubItemAdded:
                {
                    EventHandler<SubItemEventArgs>? itemAdded = SubItemAdded;
                    itemAdded?.Invoke(this, new SubItemEventArgs(message->Data.AsMediaSubItemAdded.Target));
                    break;
                }
            case KeyCode.MediaDurationChanged:
                {
                    EventHandler<DurationChangedEventArgs>? durationChanged = DurationChanged;
                    // The native value is in milliseconds and is converted through
                    // DurationConverter before it is raised.
                    durationChanged?.Invoke(this, new DurationChangedEventArgs(DurationConverter.FromMilliseconds(message->Data.AsMediaDurationChanged.Value)));
                    break;
                }
            case KeyCode.MediaParsedChanged:
                {
                    EventHandler<ParseEventArgs>? parsedChanged = ParsedChanged;
                    parsedChanged?.Invoke(this, new ParseEventArgs((Priority)message->Data.AsMediaParsedChanged.Value));
                    break;
                }
            case KeyCode.MediaFreed:
                {
                    EventHandler<FreedEventArgs>? freed = Freed;
                    freed?.Invoke(this, new FreedEventArgs(message->Data.AsMediaFreed.Target));
                    break;
                }
            case KeyCode.MediaStateChanged:
                {
                    EventHandler<MediaEventArgs>? stateChanged = StateChanged;
                    stateChanged?.Invoke(this, new MediaEventArgs((MediaState)message->Data.AsMediaStateChanged.Value));
                    break;
                }
            case KeyCode.MediaSubItemTreeAdded:
                {
                    EventHandler<SubItemEventArgs>? subItemTreeAdded = SubItemTreeAdded;
                    subItemTreeAdded?.Invoke(this, new SubItemEventArgs(message->Data.AsMediaSubItemTreeAdded.Target));
                    break;
                }
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public event EventHandler<MetaChangedEventArgs>? MetaChanged;

    public event EventHandler<SubItemEventArgs>? SubItemAdded;

    public event EventHandler<DurationChangedEventArgs>? DurationChanged;

    public event EventHandler<ParseEventArgs>? ParsedChanged;

    public event EventHandler<FreedEventArgs>? Freed;

    public event EventHandler<MediaEventArgs>? StateChanged;

    public event EventHandler<SubItemEventArgs>? SubItemTreeAdded;

    /// <summary>
    /// Each native factory returns null on failure, which becomes a MediaException. The cast to
    /// IOwnedHandle selects the handle-wrapping constructor.
    /// </summary>
    public static Media2 FromLocation(MediaLibrary library, string location)
    {
        var ptr = NativeLogBinder.MediaNewLocation(library.Handle, location);

        if (ptr == null)
        {
            throw new MediaException("Fail to create media.");
        }

        return new Media2((IOwnedHandle)library, ptr);
    }

    public static Media2 FromPath(MediaLibrary library, string path)
    {
        var ptr = NativeLogBinder.MediaNewPath(library.Handle, path);

        if (ptr == null)
        {
            throw new MediaException("Fail to create media.");
        }

        return new Media2((IOwnedHandle)library, ptr);
    }

    /// <summary>
    /// The wrapper takes ownership of the stream: the close callback, Release or a failed creation
    /// disposes it.
    /// </summary>
    public static Media2 FromStream(MediaLibrary library, Stream stream)
    {
        return new Media2(library, stream);
    }

    public static Media2 AsNode(MediaLibrary library, string name)
    {
        var ptr = NativeLogBinder.MediaNewAsNode(library.Handle, name);

        if (ptr == null)
        {
            throw new MediaException("Fail to create media.");
        }

        return new Media2((IOwnedHandle)library, ptr);
    }

    /// <summary>
    /// Options are applied one by one, in array order.
    /// </summary>
    public void AddOptions(params string[] options)
    {
        foreach (string option in options)
        {
            NativeLogBinder.MediaAddOption(NativeHandle, option);
        }
    }

    public void AddOptionFlag(string option, uint flags)
    {
        NativeLogBinder.MediaAddOptionFlag(NativeHandle, option, flags);
    }

    /// <summary>
    /// Wraps the native duplicate with this instance as owner source. The copy gets its own
    /// registry entry, its own event manager and no stream callbacks.
    /// </summary>
    public Media2 Duplicate()
    {
        return new Media2(this, NativeLogBinder.MediaDuplicate(NativeHandle));
    }

    public static string GetCodecDescription(Direction type, uint codec)
    {
        return NativeLogBinder.MediaGetCodecDescription((Offset2)type, codec);
    }

    public string? GetMeta(MetaType type)
    {
        return NativeLogBinder.MediaGetMeta(NativeHandle, (NativeMetaType)type);
    }

    /// <summary>
    /// The enumerator is disposed only after ToArray has copied every track into the returned
    /// array.
    /// </summary>
    public Track[] GetTracks()
    {
        uint count = NativeLogBinder.MediaTracksGet(NativeHandle, out var tracks);
        using TrackEnumerator enumerator = new TrackEnumerator(tracks, count);
        return enumerator.ToArray();
    }

    /// <summary>
    /// Any nonzero native result becomes a MediaException. The timeout defaults to 0.
    /// </summary>
    public void Parse(Permissions options, int timeout = 0)
    {
        if (NativeLogBinder.MediaParseWithOptions(NativeHandle, (Options)options, timeout) != 0)
        {
            throw new MediaException("Fail to parse media");
        }
    }

    public void StopParse()
    {
        NativeLogBinder.MediaParseStop(NativeHandle);
    }

    public bool SaveMeta()
    {
        return NativeLogBinder.MediaSaveMeta(NativeHandle);
    }

    public void SetMeta(MetaType type, string value)
    {
        NativeLogBinder.MediaSetMeta(NativeHandle, (NativeMetaType)type, value);
    }

    public MediaListView GetSubItems()
    {
        return MediaListView.FromMedia(this);
    }

    /// <summary>
    /// Order matters. The handler is cleared before the event manager is disposed, so no event
    /// reaches a half-released object. Handles and stream go next, then the native media, and the
    /// pointer is nulled so State returns NothingSpecial and a second Release skips the native
    /// release.
    /// </summary>
    private void Release()
    {
        MediaRegistry.Unregister(this);
        if (Resource is not null)
        {
            Resource.Handler = null;
            Resource.Dispose();
        }
        FreeHandles();
        if (_backingStream is not null)
        {
            _backingStream.Dispose();
            _backingStream = null;
        }
        if (NativeHandle != null)
        {
            NativeLogBinder.MediaRelease(NativeHandle);
        }
        NativeHandle = null;
    }

    /// <summary>
    /// Suppressing finalization stops the finalizer from running Release a second time.
    /// </summary>
    public void Dispose()
    {
        Release();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs Release only for instances that were never disposed.
    /// </summary>
    ~Media2()
    {
        Release();
    }
}
