/*
 * Edits a connection's extra information; when the connection changes, the model is pushed into an
 * object controller outlet. The host button appends a picked host to a semicolon-separated list,
 * and the keyword button runs AddKeywordViewController as a sheet and writes the selected words
 * back as one space-separated string. OnBeforeOKClick clears the expiration and alternate hosts
 * when their options are off.
 */
using System;
using System.Linq;
using AppKit;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionMoreInformationViewController")]
	public class ConnectionMoreInformationViewController : ConnectionModelViewController
	{
		#region Members

		const int LabelSpacing = 8;

		bool hasExpiration;
		bool isDocument;
		bool isEditable;

		[Outlet]
		NSBox alternateHostBox { get; set; }

		[Outlet]
		NSView documentView { get; set; }

		[Outlet]
		NSObjectController ocConnectionModel { get; set; }

		[Outlet]
		NSBox otherBox { get; set; }

		[Outlet]
		RDMPasswordView pvMorePassword { get; set; }

		[Outlet]
		NSScrollView scrollView { get; set; }

		#endregion

		#region Constructors

		public ConnectionMoreInformationViewController (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionMoreInformationViewController (NSCoder coder) : base (coder)
		{
		}

		public ConnectionMoreInformationViewController(bool isEditable) : base("ConnectionMoreInformationViewController")
		{
			IsEditable = isEditable;
		}

		#endregion

		#region Properties

		[Export("isEditable")]
		public bool IsEditable
		{
			get { return isEditable; }
			set { isEditable = value; }
		}

		/// <summary>
		/// Raises change notifications so bindings see updates; OnBeforeOKClick reads the backing
		/// field.
		/// </summary>
		[Export ("hasExpiration")]
		bool HasExpiration {
			get { return hasExpiration; }
			set {
				WillChangeValue ("hasExpiration");
				hasExpiration = value;
				DidChangeValue ("hasExpiration");
			}
		}

		[Export ("isDocument")]
		bool IsDocument {
			get { return isDocument; }
			set {
				WillChangeValue ("isDocument");
				isDocument = value;
				DidChangeValue ("isDocument");
			}
		}

		public new ConnectionMoreInformationView View
		{
			get { return (ConnectionMoreInformationView) base.View; }
		}

		#endregion

		#region Actions
		
		[Action("btnShowComputerList_Click:")]
		void BtnShowComputerList_Click(NSObject sender)
		{
			var result = Kernel.UIService.SelectHost(null);

			// Only an empty result is ignored; picking hostB when the list is hostA gives
			// hostA;hostB.
			if (result != string.Empty)
			{
				if (string.IsNullOrEmpty(ConnectionModel.AlternateHosts))
					ConnectionModel.AlternateHosts = result;
				else
					ConnectionModel.AlternateHosts += ";" + result;
			}
		}

		[Action ("butAddKeyword_Click:")]
		void Click_butAddKeyword(NSObject sender)
		{
			// The dialog is seeded with the current string, so its words appear selected.
			var form = new AddKeywordViewController(ConnectionModel.MetaInformation.Keywords);
			var result = DialogHelper.RunSheetForController(form);

			if (result == System.Windows.Forms.DialogResult.Cancel)
				return;

			// Results other than OK and Cancel leave the keywords unchanged. On OK the string is
			// rebuilt from selected items in dialog order, quoting words with spaces so the
			// dialog's splitter reads them back whole: web and prod server give web "prod server"
			// once the trailing space is trimmed.
			if(result == System.Windows.Forms.DialogResult.OK)
			{
				var stKeyword = string.Empty;

				ConnectionModel.MetaInformation.Keywords = string.Empty;
				
				foreach (var item in form.Keywords)
				{
					if (item.Selected)
					{
						if (item.Text.Contains(" "))
							stKeyword += string.Format("\"{0}\"", item.Text) + " ";
						else
							stKeyword += item.Text + " ";
					}
				}

				ConnectionModel.MetaInformation.Keywords = stKeyword.TrimEnd();
			}
		}

		#endregion

		#region Superclass Overrides

		protected override void ConnectionDidChange()
		{
			base.ConnectionDidChange();

			UpdateObjectController();
		}

		#endregion


        #region Methods

		void UpdateObjectController()
		{
			// Returns early when there is no model yet or the outlet is not connected, as before
			// the nib loads.
			if (ConnectionModel == null || ocConnectionModel == null)
				return;

			ocConnectionModel.Content = ConnectionModel;
		}

		/// <summary>
		/// Disposes each connected outlet and clears it, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (alternateHostBox != null) {
				alternateHostBox.Dispose ();
				alternateHostBox = null;
			}

			if (documentView != null) {
				documentView.Dispose ();
				documentView = null;
			}

			if (ocConnectionModel != null) {
				ocConnectionModel.Dispose ();
				ocConnectionModel = null;
			}

			if (otherBox != null) {
				otherBox.Dispose ();
				otherBox = null;
			}

			if (pvMorePassword != null) {
				pvMorePassword.Dispose ();
				pvMorePassword = null;
			}

			if (scrollView != null) {
				scrollView.Dispose ();
				scrollView = null;
			}
		}

		#endregion

		#region BaseViewController
		public override bool OnBeforeOKClick()
		{
			// A stored expiration is dropped when the option is off, and alternate hosts are
			// emptied when the mode is Disabled, before the base check decides the result.
			if(!hasExpiration)
			{
				ConnectionModel.MetaInformation.Expiration = null;
			}

			if(ConnectionModel.Connection.AlternateHostMode == AlternateHostMode.Disabled)
			{
				ConnectionModel.Connection.AlternateHosts = string.Empty;
			}

            return base.OnBeforeOKClick();
		}

		#endregion
    }
}
