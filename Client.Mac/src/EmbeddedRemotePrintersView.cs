/*
 * Declares a view registered with the Objective-C runtime; both constructors only pass their
 * argument on to BaseView.
 */
using System;
using Client;
using Foundation;
using Color = System.Drawing.Color;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedRemotePrintersView")]
    public class EmbeddedRemotePrintersView : BaseView
    {
        #region Constructors

        public EmbeddedRemotePrintersView(nint handle) : base(handle)
        {
        }
         
        /// <summary>
        /// Exported as initWithCoder: so the runtime can build this view when decoding it from an
        /// archive.
        /// </summary>
        [Export("initWithCoder:")]
        public EmbeddedRemotePrintersView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }
}
