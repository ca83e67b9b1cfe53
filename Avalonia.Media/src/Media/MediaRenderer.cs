/*
 * Base class for media renderers that ask their host to repaint or to schedule another update
 * through two callbacks. The constructor that takes callbacks makes the renderer usable at once.
 * The parameterless constructor starts in deferred mode, where DoInvalidate and
 * DoRegisterNextUpdate throw until SetRendererCallbacks supplies the callbacks and ends that mode.
 */
using System;
using System.Runtime.CompilerServices;
using Avalonia;

namespace Avalonia.Media;

public abstract class MediaRenderer
{
    private Action? _doInvalidate;
    private Action? _doRegisterNextUpdate;
    /// <summary>
    /// True only from the parameterless constructor until the first SetRendererCallbacks call.
    /// </summary>
    private bool _isDeferredRendererEnabled;

    public abstract void OnMessage(object command);
    public abstract void Update(TimeSpan compositorTime);
    public abstract void Render(ImmediateDrawingContext ctx, Rect renderBounds, TimeSpan renderTime);
    protected MediaRenderer() => _isDeferredRendererEnabled = true;
    protected MediaRenderer(Action doInvalidate, Action doRegisterNextUpdate)
    {
        _doInvalidate = doInvalidate;
        _doRegisterNextUpdate = doRegisterNextUpdate;
        _isDeferredRendererEnabled = false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    protected void DoInvalidate()
    {
        // Outside deferred mode a missing callback is a silent no-op; for example, after
        // SetRendererCallbacks(null, null) both helpers do nothing.
        if (_isDeferredRendererEnabled && _doInvalidate == null)
        {
            throw new InvalidOperationException(
                "Cannot invoke DoInvalidate when renderer is deferred and the callback is still not set.");
        }
        _doInvalidate?.Invoke();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    protected void DoRegisterNextUpdate()
    {
        if (_isDeferredRendererEnabled && _doRegisterNextUpdate == null)
        {
            throw new InvalidOperationException(
                "Cannot invoke DoRegisterNextUpdateCallback when renderer is deferred and the callback is still not set.");
        }
        _doRegisterNextUpdate?.Invoke();
    }

    public void SetCompositorTimeProvider(Func<TimeSpan> timeProvider)
    {
    }
    /// <summary>
    /// Sets renderer callback and enables the fully-functional mode over the renderer.
    /// </summary>
    /// <param name="doInvalidate">Callback for invalidating the rendering area.</param>
    /// <param name="doRegisterNextUpdate">Callback for registering the next update.</param>
    public void SetRendererCallbacks(Action doInvalidate,
        Action doRegisterNextUpdate)
    {
        // Leaving deferred mode is permanent, because no member sets the flag back to true.
        _isDeferredRendererEnabled = false;

        _doInvalidate = doInvalidate;
        _doRegisterNextUpdate = doRegisterNextUpdate;
    }
}
