/*
 * Declares a BaseViewController subclass with no behaviour of its own; each constructor only
 * forwards to the base, whether built directly, from a native handle, from an archive or from a
 * named nib.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    public class BasePasswordViewController : BaseViewController
    {
        public BasePasswordViewController() : base()
        {
        }

        public BasePasswordViewController(IntPtr handle)
            : base(handle)
        {
        }

		// Called when created from unmanaged code
		public BasePasswordViewController(Foundation.NSCoder coder) 
			: base(coder)
		{
		}

        /// <summary>
        /// The nib is always looked up in the main bundle, so this overload cannot load one from
        /// any other bundle.
        /// </summary>
        public BasePasswordViewController(string nibName) : base(nibName, Foundation.NSBundle.MainBundle)
        {
        }
    }
}
