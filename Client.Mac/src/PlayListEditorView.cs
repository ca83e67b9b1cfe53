/*
 * Registered Objective-C view class for the playlist editor, with the handle and coder
 * constructors needed when it is created from a nib or archive; it declares no outlets, so
 * ReleaseDesignerOutlets is empty.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using System.CodeDom.Compiler;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Commands;
using CoreGraphics;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListEditorView")]
    public class PlayListEditorView : BaseView
    {
        public PlayListEditorView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PlayListEditorView(NSCoder coder) : base(coder)
        {
        }

        #region Boilerplate

        void ReleaseDesignerOutlets()
        {
        }

        #endregion



    }
}
