using System;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under its C# class name for XIB lookup; holds no logic of its own and only backs
    /// the playlist order editor's view.
    /// </summary>
    [Register(nameof(PlayListOrderEditorView))]
    public class PlayListOrderEditorView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public PlayListOrderEditorView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PlayListOrderEditorView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }

}
