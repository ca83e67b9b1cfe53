using AppKit;

using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default settings collection view
	/// </summary>
	[Register("DefaultSettingsCollection")]
	public class DefaultSettingsCollection : NSCollectionView
    {
        #region Events

        public event EventHandler OnDoubleClick;

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="handle">Object handle to bind</param>
		public DefaultSettingsCollection(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Occurs when a mouse button is clicked down over the
        /// view. We use this method to detect for double click
        /// in the view
        /// </summary>
        /// <param name="theEvent">The event.</param>
        public override void MouseDown(NSEvent theEvent)
        {
            base.MouseDown(theEvent);
            
            // A ClickCount above 1 also catches triple clicks, and each one fires again. The base
            // handler runs first so that selection is updated before the handler reads it.
            if (theEvent.ClickCount > 1 && OnDoubleClick != null)
                OnDoubleClick(this, EventArgs.Empty);
        }
	}
}
