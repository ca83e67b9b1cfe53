/*
 * Defines what a session draws into: a memory buffer, scaling and zoom options, a clipboard-sync
 * switch, resizing, and full or partial updates.
 */
using Daldevel.Sessions.Memory;
using System;

namespace Daldevel.Sessions.Rendering
{
    public delegate void RendererBufferChangedEventHandler(IRenderer renderer, IMemoryBuffer memoryBuffer);

    public interface IRenderer : IDisposable
    {
        IMemoryBuffer Buffer { get; }
        ISession Session { get; }

        bool Scaled { get; set; }
        float ZoomScale { get; set; }
        bool DisableClipboardSync { get; set; }

        void Resize(int width, int height);

        void Update();
        void UpdateRegion(int x, int y, int width, int height);
    }

    /// <summary>
    /// Internal variant with a settable Session, which Session.Connect uses to attach itself before
    /// it connects.
    /// </summary>
    interface ISessionRenderer : IRenderer
    {
        new ISession Session { get; set; }
    }
}
