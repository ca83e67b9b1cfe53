using System;
using System.Collections.Generic;
using Avalonia.Logging;
using Avalonia.Media;

/// <summary>
/// Receives the events of one libvlc event manager. Attach attaches an event type, Handler receives each
/// event on libvlc's thread, and Dispose detaches every attached type.
/// </summary>
internal unsafe class MediaEventManager : IDisposable
{
    private readonly void* _manager;
    private readonly List<KeyCode> _attached = [];

    /// <summary>
    /// Held in a field so the delegate stays reachable while libvlc keeps its pointer.
    /// </summary>
    private readonly ICleanupCallback _callback;

    public MediaEventManager(IHandle owner, void* manager)
    {
        _manager = manager;
        _callback = OnNativeEvent;
    }

    public EventDispatch? Handler { get; set; }

    public void Attach(KeyCode type)
    {
        if (NativeLogBinder.AttachEvent(_manager, type, _callback, null) != 0)
            throw new NativeException(NativeLogBinder.ErrorMessage());

        _attached.Add(type);
    }

    /// <summary>
    /// Exceptions must not cross into native code, so a failing handler is logged instead.
    /// </summary>
    private void OnNativeEvent(EventMessage* message, void* userData)
    {
        try
        {
            Handler?.Invoke((KeyCode)message->Kind, message);
        }
        catch (Exception ex)
        {
            MediaPlayerLogDispatcher.Log(LogEventLevel.Error, typeof(MediaEventManager), "Native event handler failed.", ex, null);
        }
    }

    public void Dispose()
    {
        foreach (var type in _attached)
            NativeLogBinder.DetachEvent(_manager, type, _callback, null);

        _attached.Clear();
    }
}

internal unsafe delegate void EventDispatch(KeyCode type, EventMessage* message);
