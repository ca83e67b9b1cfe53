/*
 * A renderer contract that exposes a pixel buffer with width, height and stride, and an interface
 * for objects that hold such a renderer.
 */
using CoreGraphics;
using System;
using System.Security.Cryptography.X509Certificates;

namespace WaykSharee
{
    public interface IRendered
    {
        IRenderer Renderer { get; set; }
    }

    public interface IRenderer
    {
        uint Width { get; set; }

        uint Height { get; set; }

        uint Stride { get; set; }

        IntPtr Buffer { get; }

        void InitializeRender();

        void Update(CGRect dirtyRect);
    }
}
