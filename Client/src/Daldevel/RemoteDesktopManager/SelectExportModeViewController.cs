/*
 * Holds the export options for a view loaded from the SelectExportModeView nib: whether to include
 * credentials, whether to use a master key, and the master key itself. Each property raises
 * key-value change notifications so that bound controls stay current. AwakeFromNib binds the
 * master key field's text to masterKey and its enabled state to useMasterKey, so the key can be
 * typed only while UseMasterKey is true.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectExportModeViewController")]
	public class SelectExportModeViewController : BaseViewController
	{

		#region Constructors

		// Called when created from unmanaged code
		public SelectExportModeViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SelectExportModeViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public SelectExportModeViewController () : base ("SelectExportModeView", NSBundle.MainBundle)
		{
		}

		#endregion

		[Outlet]
		private RDMPasswordView pvMasterKey { get; set; }

        #region Properties

        /// <summary>
        /// Each setter wraps the assignment in WillChangeValue and DidChangeValue with the same key
        /// used in its Export attribute; if the two strings differed, bound controls would not
        /// refresh.
        /// </summary>
        private bool _includeCredentials = false;
		[Export ("includeCredentials")]
		public bool IncludeCredentials {
			get { return _includeCredentials; }
			set {
				WillChangeValue ("includeCredentials");
				_includeCredentials = value;
				DidChangeValue ("includeCredentials");
			}
		}

		private string _masterKey = String.Empty;
		[Export ("masterKey")]
		public string MasterKey {
			get { return _masterKey; }
			set {
				WillChangeValue ("masterKey");
				_masterKey = value;
				DidChangeValue ("masterKey");
			}
		}

		private bool _useMasterKey = false;
		[Export ("useMasterKey")]
		public bool UseMasterKey {
			get { return _useMasterKey; }
			set {
				WillChangeValue ("useMasterKey");
				_useMasterKey = value;
				DidChangeValue ("useMasterKey");
			}
		}	
        #endregion

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            this.pvMasterKey.ShowOptionButton = true;
            this.pvMasterKey.ShowToggleButton = true;

            // An empty options dictionary gives a plain two-way binding, with values committed
            // when editing ends.
            this.pvMasterKey.TextField.Bind (Extensions.ToNSString ("StringValue"), this, "masterKey", ObjectHelper.NSDictionaryEmpty);
            this.pvMasterKey.Bind (Extensions.ToNSString ("Enabled"), this, "useMasterKey", ObjectHelper.NSDictionaryEmpty);
        }

        //strongly typed view accessor
        public new SelectExportModeView View {
            get {
                return (SelectExportModeView)base.View;
            }
        }

		/// <summary>
		/// Disposes the master key outlet and clears it; the null check makes a second call do
		/// nothing.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			if (pvMasterKey != null) {
				pvMasterKey.Dispose ();
				pvMasterKey = null;
			}
		}

	}
}
