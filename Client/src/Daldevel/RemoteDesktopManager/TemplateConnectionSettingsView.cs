/*
 * Backs the registered TemplateConnectionSettingsView class with a BaseView subclass, giving the
 * handle and coder constructors used when the native side creates it, such as from a nib.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("TemplateConnectionSettingsView")]
    public class TemplateConnectionSettingsView : BaseView
	{
		public TemplateConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public TemplateConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
