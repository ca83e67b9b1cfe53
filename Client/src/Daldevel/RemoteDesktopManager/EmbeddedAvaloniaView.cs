/*
 * Hosts an Avalonia control tree inside AppKit. The constructor creates an embeddable Avalonia
 * root and, when its platform handle is the macOS kind, wraps its native view as AvnView. Setting
 * Content hands the control to the root, sizes the view and prepares it. Start begins rendering,
 * and Dispose stops rendering before releasing the root and then the native view.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Embedding;
using Avalonia.Platform;
using AppKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedAvaloniaView : IDisposable
    {
        readonly EmbeddableControlRoot topLevel;
        
        Control content;

        public EmbeddedAvaloniaView()
        {
            topLevel = new EmbeddableControlRoot();
            
            var handle = topLevel.TryGetPlatformHandle();

            if (handle is IMacOSTopLevelPlatformHandle macOsHandle)
            {
                AvnView = Runtime.GetNSObject(macOsHandle.NSView) as NSView;
            }
        }

        public NSView AvnView { get; }

        public Control Content
        {
            get => content;
            set
            {
                content = value;

                ((ContentControl)topLevel).Content = content;

                if (content is null)
                    return;

                content?.Measure(Size.Infinity);
                AvnView.SetFrameSize(new CGSize(981, 574));

                topLevel.Prepare();
            }
        }

        public void Dispose()
        {
            topLevel.StopRendering();
            topLevel.Dispose();
            AvnView.Dispose();
        }

        public void Start() => topLevel.StartRendering();
    }
}
