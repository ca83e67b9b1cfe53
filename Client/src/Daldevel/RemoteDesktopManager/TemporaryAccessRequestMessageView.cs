/*
 * View class for the request message sheet, with the constructors the runtime uses to wrap a
 * native view or unarchive it from the nib.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register( "TemporaryAccessRequestMessageView" )]
    public class TemporaryAccessRequestMessageView : BaseView
    {
        public TemporaryAccessRequestMessageView( IntPtr handle ) : base( handle ) {}

        [Export( "initWithCoder:" )]
        public TemporaryAccessRequestMessageView( NSCoder coder ) : base( coder ) {}
    }
}
