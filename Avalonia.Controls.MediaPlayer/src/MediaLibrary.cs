/*
 * Wraps a native context created from a list of argument strings and acts as the root that media
 * and list sessions are built from. The constructor creates the context, throws with the native
 * error text if creation fails, hooks a native exit notification to the Exited event, and records
 * itself in MediaRegistry. The Load methods and CreateSession pass this object to Media2 and
 * MediaListView factories. Release undoes the setup once: it removes the registry entry, frees the
 * context and nulls the handle.
 */
using System;
using System.IO;
using System.Linq;

internal unsafe class MediaLibrary : IDisposable, IHandle, IOwnedHandle
{
    private readonly IFinalizeCallback _exitCallback;
    private bool _disposed;
    private NativeContext* _handle;
    public MediaLibrary(string[] arguments)
    {
        // A null argument list is treated as empty, so New receives a count of 0.
        if (arguments == null) {
            arguments = Array.Empty<string>();
        }
        Handle = NativeLogBinder.New(arguments.Length, arguments);
        // A zero pointer means the native side could not create the context.
        if ((nuint)Handle == 0u) {
            throw new NativeException(NativeLogBinder.ErrorMessage());
        }
        // The delegate is kept in a field so it stays reachable as long as this object does, not
        // just during the SetExitHandler call.
        _exitCallback = new IFinalizeCallback(OnExitCallback);
        NativeLogBinder.SetExitHandler(Handle, _exitCallback, null);
        MediaRegistry.Register(this);
    }

    public void Dispose()
    {
        Release(disposing: true);
    }

    public NativeContext* Handle {
        get {
            return _handle;
        }
        private set {
            _handle = value;
        }
    }

    void* IHandle.Pointer => Handle;

    public MediaLibrary Owner => this;

    protected void Release(bool disposing)
    {
        if (!_disposed) {
            // The registry keys on Pointer, which reads Handle, so the entry must be removed
            // before Handle is set to null.
            MediaRegistry.Unregister(this);
            NativeLogBinder.Release(Handle);
            Handle = null;
            _disposed = true;
        }
    }

    public bool AddInterface(string name)
    {
        // The native call reports success as 0, and any other code becomes false.
        return NativeLogBinder.AddInterface(Handle, name) == 0;
    }

    public void SetUserAgent(string name, string http)
    {
        NativeLogBinder.SetUserAgent(Handle, name, http);
    }

    public void SetAppId(string id, string version, string icon)
    {
        NativeLogBinder.SetAppId(Handle, id, version, icon);
    }

    public NativeEntry[] GetAudioFilters()
    {
        using NativeEnumerator entries = new NativeEnumerator(NativeLogBinder.AudioFilterListGet(Handle));
        return entries.ToArray();
    }

    public NativeEntry[] GetVideoFilters()
    {
        using NativeEnumerator records = new NativeEnumerator(NativeLogBinder.VideoFilterListGet(Handle));
        return records.ToArray();
    }

    public Media2 Load(string url)
    {
        return Media2.FromLocation(this, url);
    }

    public Media2 LoadFile(string path)
    {
        return Media2.FromPath(this, path);
    }

    public Media2 LoadAsNode(string name)
    {
        return Media2.AsNode(this, name);
    }

    public Media2 LoadStream(Stream Stream)
    {
        return Media2.FromStream(this, Stream);
    }

    public MediaListView CreateSession()
    {
        return MediaListView.Create(this);
    }

    public event EventHandler<EventArgs>? Exited;

    private void OnExitCallback(void* user_data)
    {
        // Copying the event to a local avoids calling a handler list that becomes null between the
        // check and the call. user_data is ignored.
        EventHandler<EventArgs>? exit = Exited;
        exit?.Invoke(this, EventArgs.Empty);
    }
}
