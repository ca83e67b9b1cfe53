/*
 * Registers the view class for the mapped shortcut editor. It adds no behavior to BaseView and
 * only passes handle-based and coder-based construction on to it.
 */
namespace Daldevel.RemoteDesktopManager
{

    using System;
    using AppKit;
    using Client;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Foundation;

    [Register("MappedShortcutOptionEditorView")]
    public class MappedShortcutOptionEditorView : BaseView
    {
        #region Constructors

        public MappedShortcutOptionEditorView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Invoked when the view is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public MappedShortcutOptionEditorView(NSCoder coder) : base(coder)
        {
        }

		void ReleaseDesignerOutlets()
		{
		}

        #endregion
    }
}
