/*
 * Drives the attachment details view by holding an attachment model exposed to key-value coding,
 * letting the user pick a file that fills the model's filename, title and size, and binding the
 * password field to that model once the nib loads. Bindings go through this controller's exported
 * keys, so the field's text follows whichever model is assigned later and its editability follows
 * the editable flag.
 */
using AppKit;
using Daldevel.Cloud;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Resources;
using Daldevel.Utils;
using Foundation;
using System;
using System.IO;
using Client.Controls;
using Client.ServerSettings.AccessControl;
using Client.Scaffolds;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AttachmentDetailsViewController")]
	public class AttachmentDetailsViewController : Client.BaseViewController
	{
		public AttachmentDetailsViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public AttachmentDetailsViewController (NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// Loads the nib of the same name from the main bundle; only this constructor sets the
		/// editable flag, so the other two leave it false.
		/// </summary>
		public AttachmentDetailsViewController(bool isEditable) : base ("AttachmentDetailsViewController", NSBundle.MainBundle) 
		{
			IsEditable = isEditable;
		}
		
		[Outlet]
		RDMPasswordView pvPassword { get; set; }
		
		Client.Scaffolds.AttachmentItemModel attachmentItemModel;

		[Export("attachmentItemModel")]		
		public Client.Scaffolds.AttachmentItemModel AttachmentItemModel { 
			get { return attachmentItemModel; }
			// Will/did change notifications let the binding on attachmentItemModel.Password switch
			// to a newly assigned model.
			set { WillChangeValue(nameof(AttachmentItemModel)); attachmentItemModel = value; DidChangeValue(nameof(AttachmentItemModel)); }
		}
		
		public new AttachmentDetailsView View
		{
			get { return (AttachmentDetailsView) base.View; }
		}

		bool isEditable;
		
		/// <summary>
		/// Exported so the password field's Editable binding can read it under the key isEditable.
		/// </summary>
		[Export("isEditable")]		
		private bool IsEditable
		{
			get { return isEditable; }
			set { isEditable = value; }
		}

		[Action("butBrowseClick:")]
		void OnButtonBrowseClicked(NSObject sender)
		{
			DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, (filenames) =>
			{
				if(filenames.Length > 0)
				{
					if (!string.IsNullOrEmpty(filenames[0]))
					{
						AttachmentItemModel.Filename = filenames[0];
						// An existing title is kept; only an empty one is filled, e.g. choosing
						// report.pdf gives the title report.
						if (string.IsNullOrEmpty(AttachmentItemModel.Title))
						{
							AttachmentItemModel.Title = Path.GetFileNameWithoutExtension(filenames[0]);
						}
						var fileSize = FileUtils.GetFileSize(filenames[0]);
						// Clamps before Convert.ToInt32, which would throw on larger values: a
						// 3,000,000,000-byte file is stored as 2147483647.
						AttachmentItemModel.Size = fileSize > int.MaxValue ? int.MaxValue : Convert.ToInt32(fileSize);
					}
				}
			}, true, true);
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			pvPassword.ShowToggleButton = true;
			// The toggle button always shows, but the option button appears only in editable mode.
			pvPassword.ShowOptionButton = IsEditable;
			pvPassword.TextField.Bind(Extensions.ToNSString(nameof(pvPassword.TextField.StringValue)), this, "attachmentItemModel.Password", ObjectHelper.NSDictionaryEmpty);
			pvPassword.TextField.Bind(Extensions.ToNSString(nameof(pvPassword.TextField.Editable)), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
		}

		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}
			
		}
	}
}
