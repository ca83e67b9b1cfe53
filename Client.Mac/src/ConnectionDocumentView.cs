/*
 * Registers the view class for the document connection editor. Both the handle constructor and the
 * coder constructor call Initialize, so the same setup runs whether the view is created in code or
 * loaded from an archive.
 */
using System;
using Client;
using Foundation;
using AppKit;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Utils.Collections;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ConnectionDocumentView")]
    public partial class ConnectionDocumentView : BaseView
	{
		public ConnectionDocumentView (IntPtr handle) : base (handle)
		{
			Initialize();
		}
		
        [Export("initWithCoder:")]
        public ConnectionDocumentView (NSCoder coder) : base (coder)
        {
			Initialize();  
        }      
		
		private void ReleaseDesignerOutlets()
		{

		}
    }
}
