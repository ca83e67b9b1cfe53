/*
 * Connects a MediaRenderer to a composition visual handler. Invalidation and frame requests pass
 * through to the base handler, and messages go to the renderer. On each animation frame, the
 * handler first drains the backend's pending flags and then updates the renderer with the
 * composition time; rendering passes the render bounds and that same time.
 */
using System.ComponentModel;
using Avalonia.Media;

internal abstract partial class MediaBackend<T> : IVisualHost, IRenderSource, INotifyPropertyChanged
    where T : MediaRenderer
{
    /// <summary>
    /// Declares its own T, separate from the outer T but with the same constraint; backend is typed
    /// with this inner T.
    /// </summary>
    protected class RenderBinding<T>(T renderer, MediaBackend<T> backend) : RendererVisualHandler<T>
        where T : MediaRenderer
    {
        public void RequestInvalidate()
        {
            Invalidate();
        }

        public void RequestAnimationFrameUpdate()
        {
            RegisterForNextAnimationFrameUpdate();
        }

        public override void OnMessage(object message)
        {
            renderer.OnMessage(message);
        }

        public override void OnAnimationFrameUpdate()
        {
            // Runs before Update so whatever it applies is in place when the renderer updates.
            backend.DrainPendingFlags();
            renderer.Update(CompositionNow);
        }

        public override void OnRender(ImmediateDrawingContext context)
        {
            renderer.Render(context, GetRenderBounds(), CompositionNow);
        }

        public override T Renderer => renderer;
    }
}
