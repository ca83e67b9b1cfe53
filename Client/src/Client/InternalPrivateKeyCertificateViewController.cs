/*
 * Controller for a private-key certificate editor whose state lives entirely on an external
 * key-value-coding object assigned to PrivateKeyObserver, read and written through the keys
 * privateKeyCertificateType, privateKeyCertificateData and privateKeyCertificateFileName.
 * PrivateKeyObserver must be set before AwakeFromNib, which adds view, paste, delete and browse
 * buttons, starts observing the type key and picks which of two scroll views to show. Whenever the
 * type changes or the data is edited, SetControlStates recomputes dataEnabled and fileEnabled, and
 * the buttons follow them through Cocoa bindings. The KVO registration is removed in Dispose from
 * the same object it was added to.
 */
using System;
using AppKit;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("InternalPrivateKeyCertificateViewController")]
	public class InternalPrivateKeyCertificateViewController : BaseViewController
	{
		/// <summary>
		/// Key under which PrivateKeyObserver is exposed for key-value coding and observing; the
		/// setter sends change notifications with it.
		/// </summary>
		public const string PRIVATE_KEY_OBSERVER_KEY = "privateKeyObserver";

		private bool dataEnabled;

		private bool fileEnabled;

		private NSObject privateKeyObserver;

		/// <summary>
		/// Remembers the object that received AddObserver, so Dispose removes the observation from
		/// that object even if PrivateKeyObserver is reassigned later.
		/// </summary>
		private NSObject observedPrivateKeyObserver;



		/// <summary>
		/// Starts true and is not changed in this class; it feeds the second enabled binding of
		/// every button.
		/// </summary>
		private bool enabled = true;


		public InternalPrivateKeyCertificateViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public InternalPrivateKeyCertificateViewController(NSCoder coder) : base(coder)
		{
		}

		public InternalPrivateKeyCertificateViewController(ConnectionEngine engine) : base(engine, nameof(InternalPrivateKeyCertificateView), NSBundle.MainBundle)
		{
		}

		[Export(PRIVATE_KEY_OBSERVER_KEY)]
		public NSObject PrivateKeyObserver
		{
			get { return this.privateKeyObserver; }
			set
			{
				WillChangeValue(PRIVATE_KEY_OBSERVER_KEY);
				this.privateKeyObserver = value;
				DidChangeValue(PRIVATE_KEY_OBSERVER_KEY);
			}
		}


		public new InternalPrivateKeyCertificateView View => (InternalPrivateKeyCertificateView) base.View;


		[Export("dataEnabled")]
		private bool DataEnabled
		{
			get => dataEnabled;
			set
			{
				WillChangeValue("dataEnabled");
				this.dataEnabled = value;
				DidChangeValue("dataEnabled");
			}
		}

		[Export("enabled")]
		private bool Enabled
		{
			get => this.enabled;
			set
			{
				WillChangeValue("enabled");
				this.enabled = value;
				DidChangeValue("enabled");
			}
		}

		[Export("fileEnabled")]
		private bool FileEnabled
		{
			get => this.fileEnabled;
			set
			{
				WillChangeValue("fileEnabled");
				this.fileEnabled = value;
				DidChangeValue("fileEnabled");
			}
		}


		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.actionBar.TranslatesAutoresizingMaskIntoConstraints = false;

			var btnView = this.actionBar.AddActionButton(this.ViewCertificate, Resources.ViewTemplate, UIResources.lblView);
			// Binding "enabled" and "enabled2" makes Cocoa AND the two values, so each button is
			// active only while both dataEnabled and enabled are true.
			btnView.Bind("enabled", this, "dataEnabled", null);
			btnView.Bind("enabled2", this, "enabled", null);

            var btnPaste = this.actionBar.AddActionButton(this.Paste, Resources.CopyTemplate, UIResources.lblPaste);
			btnPaste.Bind("enabled", this, "dataEnabled", null);
			btnPaste.Bind("enabled2", this, "enabled", null);

			var btnDelete = this.actionBar.AddActionButton(this.Clear, Resources.DeleteTemplate, UIResources.lblDelete);
			btnDelete.Bind("enabled", this, "dataEnabled", null);
			btnDelete.Bind("enabled2", this, "enabled", null);

			var btnBrowse = this.actionBar.AddActionButton(this.BrowseCertificate, NSImage.ImageNamed(NSImageName.ActionTemplate),UIResources.lblBrowse);
			btnBrowse.Bind("enabled", this, "dataEnabled", null);
			btnBrowse.Bind("enabled2", this, "enabled", null);

			// Requires privateKeyObserver to be non-null here; only type changes are observed, and
			// ObserveValue reacts to them.
			this.privateKeyObserver.AddObserver(this, "privateKeyCertificateType", NSKeyValueObservingOptions.New, IntPtr.Zero);
			this.observedPrivateKeyObserver = this.privateKeyObserver;

			// The data key is converted with ToString, so an empty or whitespace-only value counts
			// as empty and shows the editable data view.
			var isEmpty = string.IsNullOrWhiteSpace(this.privateKeyObserver.ValueForKey(new NSString("privateKeyCertificateData")).ToString());

			// Exactly one view shows: the message view when there is content, so stored data is
			// not displayed, the data view otherwise.
			this.svData.Hidden = !isEmpty;
			this.svMessage.Hidden = isEmpty;

			this.SetControlStates();
		}

		protected override void Dispose(bool disposing)
		{
			// Only the disposing path removes the observation, and the field is cleared so it is
			// never removed twice.
			if (disposing && this.observedPrivateKeyObserver != null)
			{
				this.observedPrivateKeyObserver.RemoveObserver(this, "privateKeyCertificateType");
				this.observedPrivateKeyObserver = null;
			}

			base.Dispose(disposing);
		}

		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, nint context)
		{
			// Type changes from the current PrivateKeyObserver refresh the button states; any
			// other notification goes to the base class.
			if (observed == this.PrivateKeyObserver && (string) keyPath == "privateKeyCertificateType")
			{
				this.SetControlStates();
			}
			else
			{
				base.ObserveValue(keyPath, observed, change, context);
			}
		}		

		[Outlet]
        private ActionBar actionBar { get; set; }

        [Outlet]
        private NSScrollView svData { get; set; }

        [Outlet]
        private NSScrollView svMessage { get; set; }
        [Outlet]
        private NSTextView tvData { get; set; }
        [Outlet]
        private NSTextView tvMessage { get; set; }


        [Action("BrowseFile:")]
        private void BrowseFile(NSObject sender)
        {
            // Stores only the first selected file's path on the file-name key; an empty selection
            // leaves it unchanged.
            UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, fileNames =>
            {
                if (!ArrayUtils.IsNullOrEmpty(fileNames))
                {
                    this.PrivateKeyObserver.SetValueForKey(new NSString(fileNames[0]), new NSString("privateKeyCertificateFileName"));
                }
            }, true, true);
			
			this.SetControlStates();
        }

        private void BrowseCertificate(object sender, EventArgs args)
        {
            UIService.ShowOpenPanel( FilterConsts.ALL_FILES_FILTER, false, fileNames =>
            {
                if (ArrayUtils.IsNullOrEmpty(fileNames))
                {
                    return;
                }

                // Loading a file switches from the message view to the data view so the newly
                // loaded content is shown.
                if (this.svData.Hidden)
                {
	                this.svData.Hidden = false;
	                this.svMessage.Hidden = true;
                }

                // The whole file is read as text and replaces the data key; the using block
                // disposes the reader even if reading throws.
                using (var reader = new System.IO.StreamReader(fileNames[0]))
                {
                    this.PrivateKeyObserver.SetValueForKey(new NSString(reader.ReadToEnd()), new NSString("privateKeyCertificateData"));
					reader.Close();
				} 

                this.SetControlStates();
            }, true, true);
        }

        private void Clear(object sender, EventArgs args)
        {
            var str = this.PrivateKeyObserver.ValueForKey(new NSString("privateKeyCertificateData")) as NSString;
			// Confirmation is asked only when data already exists; declining leaves everything as
			// it was.
			if (!string.IsNullOrEmpty(str) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDeletePrivateKeyCertificateInformations))
            {
                return;
            }

            if (this.svData.Hidden)
            {
	            this.svData.Hidden = false;
	            this.svMessage.Hidden = true;
            }
            

			// Clearing writes an empty string rather than removing the value, so later reads still
			// find an NSString.
			this.PrivateKeyObserver.SetValueForKey(new NSString(string.Empty), new NSString("privateKeyCertificateData"));
            this.SetControlStates();
        }
        
        
        private void Paste(object sender, EventArgs args)
        {
            var str = this.PrivateKeyObserver.ValueForKey(new NSString("privateKeyCertificateData")) as NSString;
			// Same rule as Clear: existing data is overwritten only after the user confirms.
			if (!string.IsNullOrEmpty(str) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToOverridePrivateKeyCertificateInformations))
            {
                return;
            }

            if (this.svData.Hidden)
            {
	            this.svData.Hidden = false;
	            this.svMessage.Hidden = true;
            }

			this.PrivateKeyObserver.SetValueForKey(new NSString(ClipboardManager.GetText()), new NSString("privateKeyCertificateData"));
            this.SetControlStates();
        }


        private void SetControlStates()
        {
            // A type value that is not an EnumValueModel is treated as 0 before the cast; values
            // outside the three cases leave both flags unchanged.
            var type = (PrivateKeyCertificateType)(((this.PrivateKeyObserver.ValueForKey(new NSString("privateKeyCertificateType"))) as EnumValueModel)?.Value ?? 0);
            switch (type)
            {
	            case PrivateKeyCertificateType.Data:
		            this.FileEnabled = false;
		            this.DataEnabled = true;
		            break;
	            case PrivateKeyCertificateType.File:
		            this.FileEnabled = true;
		            this.DataEnabled = false;
		            break;
	            case PrivateKeyCertificateType.None:
		            this.FileEnabled = false;
		            this.DataEnabled = false;
		            break;
            }

            // Both text views stay read-only in every case; changes go only through the action
            // buttons.
            this.tvData.Editable = false;
            this.tvMessage.Editable = false;
        }

        private void ViewCertificate(object sender, EventArgs args)
        {
            var str = this.PrivateKeyObserver.ValueForKey(new NSString("privateKeyCertificateData")) as NSString;
            // Nothing is shown when no data is stored.
            if (string.IsNullOrEmpty(str?.ToString()))
            {
                return;
            }

            var frm = new ViewPrivateKeyViewController(str?.ToString());

            try
            {
                DialogHelper.RunSheetForController(frm, true);
            }
            finally
            {
                // Runs after the sheet call returns, including when it throws, so the controller
                // is released on both paths.
                frm.Release();
            }
        }

        private void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and nulled, so calling this again skips the ones already
            // released.
            if (this.actionBar != null)
            {
                this.actionBar.Dispose();
                this.actionBar = null;
            }

            if (this.svData != null)
            {
                this.svData.Dispose();
                this.svData = null;
            }

            if (this.svMessage != null)
            {
                this.svMessage.Dispose();
                this.svMessage = null;
            }

            if (this.tvData != null)
            {
                this.tvData.Dispose();
                this.tvData = null;
            }

            if (this.tvMessage != null)
            {
                this.tvMessage.Dispose();
                this.tvMessage = null;
            }
        }
	}
}
