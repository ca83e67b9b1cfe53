using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.AddOn;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using AppKit;
using Daldevel.RemoutDesktopManager.Client.Mac;
using Daldevel.RemoutDesktopManager.Business.Mac;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoutDesktopManager.Native.Mac;
using Daldevel.RemoutDesktopManager;
using Daldevel.RemoutDesktopManager.Client.Mac;
using CoreGraphics;
using System.Linq;
using Daldevel.Cloud.ApiWrapper.Model;
using Daldevel.Cloud.Model;
using Daldevel.FreeRDP;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.TypeServices;
using Daldevel.RemoutDesktopManager;
using Daldevel.RemoutDesktopManager.Managers.Mac;
using Daldevel.Utils;
using Daldevel.Utils.Extensions;
using System.IO;
using Daldevel.Server.ApiWrapper.Model;
using Daldevel.Images;
using RemoteDesktopManager.AddOn;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;


namespace Daldevel.RemoteDesktopManager
{
	[ViewForConnectionType(ConnectionType.Document)]
	[Register ("ConnectionDocumentViewController")]
	public class ConnectionDocumentViewController : BaseConnectionViewController
	{		
		
		public ConnectionDocumentViewController (IntPtr handle) : base (handle)
		{
			InitializeWebBrowser ();
		}

		[Export ("initWithCoder:")]
		public ConnectionDocumentViewController (NSCoder coder) : base (coder)
		{
			InitializeWebBrowser ();
		}

		public ConnectionDocumentViewController (Connection connection)
			: base (connection, "ConnectionDocumentView", NSBundle.MainBundle)
		{
			InitializeWebBrowser ();
		}

		[Outlet]
		NSBox bHeaderBox { get; set; }
		
		[Outlet]
		RDMImagePicker ipEntryImage { get; set; }
		
		[Outlet]
		NSTextField txtName { get; set; }
		
		[Action ("butBrowserClick:")]
		void butBrowserClick (NSObject sender)
		{
			var browser = new SelectGroupController() { ShowSessionGroup = true, AllowsMultipleSelection = true };
			if (Kernel.PrivateConnectionService.IsCurrent)
			{
				browser.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
			}
			else
			{
				browser.LoadConnectionList(Kernel.ConnectionService.Connections);
			}

			if (DialogHelper.RunSheetForController(browser) == DialogResult.Cancel || browser.SelectedNodes.IsNullOrEmpty())
			{
				return;
			}

			var group = string.Empty;
			foreach (var node in browser.SelectedNodes)
			{
				if (node.ParentNode != null)
				{
					if (!string.IsNullOrEmpty(group))
					{
						group += Separator.Value;
					}

					group += node.Tag.ToString();
				}
			}

			ConnectionModel.Group = group;
		}

		void ReleaseDesignerOutlets ()
		{
			if (ipEntryImage != null) {
				ipEntryImage.Dispose ();
				ipEntryImage = null;
			}

			if (txtName != null) {
				txtName.Dispose ();
				txtName = null;
			}

			if (bHeaderBox != null) {
				bHeaderBox.Dispose ();
				bHeaderBox = null;
			}
		}

		#region IObserver

		[Export("availableDisplayModes")]
		public NSArray AvailableDisplayModes
		{
			get { return availableDisplayModes; }
			set
			{
				WillChangeValue("availableDisplayModes");
				availableDisplayModes = value;
				DidChangeValue("availableDisplayModes");
			}
		}

		[Export("displayMonitorEnabled")]
		public bool DisplayMonitorEnabled
		{
			get { return displayMonitorEnabled; }
			set
			{
				WillChangeValue("displayMonitorEnabled");
				displayMonitorEnabled = value;
				DidChangeValue("displayMonitorEnabled");
			}
		}
		[Export("isAdvancedDataSource")]
		public bool IsAdvancedDataSource
		{
			get { return Kernel.ConnectionService.DataSource.IsAdvancedDataSource; }
		}
		
		[Export("supportEmbedded")]
		public bool SupportEmbedded
		{
			get { return supportEmbedded; }
			set
			{
				WillChangeValue("supportEmbedded");
				supportEmbedded = value;
				DidChangeValue("supportEmbedded");
			}
		}

		[Export("supportExternal")]
		public bool SupportExternal
		{
			get { return supportExternal; }
			set
			{
				WillChangeValue("supportExternal");
				supportExternal = value;
				DidChangeValue("supportExternal");
			}
		}

		[Export("unsupportedDisplayMode")]
		public bool UnsupportedDisplayMode
		{
			get { return unsupportedDisplayMode; }
			set
			{
				WillChangeValue("unsupportedDisplayMode");
				unsupportedDisplayMode = value;
				DidChangeValue("unsupportedDisplayMode");
			}
		}

		private NSArray availableDisplayModes = new NSArray();
		private bool displayMonitorEnabled;
		private bool supportEmbedded;
		private bool supportExternal;
		private bool unsupportedDisplayMode;
		
		#endregion

		public new ConnectionDocumentView View
		{
			get { return (ConnectionDocumentView)base.View; }
		}

		private bool EmbedDataInXml { get; set; }

		public override void CalculatePreferredSize()
		{
			nfloat height = bHeaderBox.Frame.Height;
			nfloat width = bHeaderBox.Frame.Width;

			View.PreferredSize = new CGSize(width, height);
        }
		
		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
		{
			if (keyPath == "self.Connection.Document.DocumentType")
			{
				if (control == ConnectionModel)
				{
					DisplayMonitorEnabled = ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.Monitor;
					UnsupportedDisplayMode = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.External;
					return;
				}
			}
			
			if (keyPath == "self.Connection.Document.DisplayMode")
			{
				if (control == ConnectionModel)
				{
					var displayModeValue = change[AppkitConstants.NSKeyValueChangeNewKey] as NSNumber;
					if (displayModeValue != null)
					{
						this.DisplayModeChanged(displayModeValue.Int32Value);
					}

					return;
				}
			}
			base.ObserveValue(keyPath, control, change, context);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
			if (!this.IsValidOrInvalidMessage())
			{
				return false;
			}
			if (ConnectionModel.Document.DocumentType != DocumentConnectionType.EmbeddedFile && ConnectionModel.Document.DocumentType != DocumentConnectionType.AttachmentFile)
			{
				this.SetupDocumentSize();
			}
			return true;
		}

		public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
		{
			IConnectionTypeDescriptor typeDescriptor = selectedTypeDescriptors.FirstOrDefault();
			
			ConnectionModel.Document.DocumentType = DocumentTypeDescriptor.ToConnectionDocumentType(typeDescriptor.TypeValue);
			ConnectionModel.Document.ConnectionSubType = typeDescriptor.SubType;
		}

		public override void SetImage(NSImage image)
		{
			ipEntryImage.Image = image;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			ConnectionModel.RemoveObserver(this, "self.Connection.Document.DocumentType", IntPtr.Zero);

			return true;
		}

		private bool IsValidOrInvalidMessage()
		{
			if (!IsTemplateMode &&
					this.ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.File)
			{
				if (((this.ConnectionModel.Document.DocumentType != DocumentConnectionType.EmbeddedFile && this.ConnectionModel.Document.DocumentType != DocumentConnectionType.AttachmentFile) &&
					 (string.IsNullOrEmpty(this.ConnectionModel.Document.Filename) || (this.IsNew && !File.Exists(this.ConnectionModel.Document.Filename)))))
				{
					MessageBoxHelper.Warning(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheFilenameIsRequired);
					return false;
				}
			}
			if (!IsTemplateMode && this.ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Url &&
				string.IsNullOrEmpty(this.ConnectionModel.Document.Filename))
			{
				if (this.ConnectionModel.Document.DocumentType != DocumentConnectionType.EmbeddedFile)
				{
					MessageBoxHelper.Warning(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheUrlIsNotValid);
					return false;
				}
			}

			if (!IsTemplateMode && (this.ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.EmbeddedInAttachment ||
				this.ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.EmbeddedInConnection))
			{
				if (this.ConnectionModel.Document.DocumentType != DocumentConnectionType.EmbeddedFile &&
					this.ConnectionModel.Document.DocumentType != DocumentConnectionType.AttachmentFile &&
					(string.IsNullOrEmpty(this.ConnectionModel.Document.Filename) ||
					(this.IsNew && !File.Exists(this.ConnectionModel.Document.Filename))))
				{
					MessageBoxHelper.Warning(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheFilenameIsRequired);
					return false;
				}
			}

			if (string.IsNullOrEmpty(ConnectionModel.Name))
			{
				if (string.IsNullOrWhiteSpace(DefaultName))
				{
					MessageBoxHelper.Warning(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheNameIsRequired);
					return false;
				}
			}

			if (!this.CanSaveInGroup(ConnectionModel.Group, this.IsNew))
			{
				return false;
			}

			if (string.IsNullOrWhiteSpace(ConnectionModel.Name))
			{
				ConnectionModel.Name = this.DefaultName;
			}

			return true;
		}
		
		private RDMImage[] GetDefaultImages()
		{
			var mainImage = Daldevel.RemoteDesktopManager.Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.Connection.Document.DocumentType, ConnectionModel.Connection.Document.ConnectionSubType);
			
			if (mainImage != null)
			{
				var imageList = new List<RDMImage>();	
				imageList.Add(new RDMImage(mainImage, null, null));
				
				var coloredImages = RDMImagePicker.GetDefaultColoredLargeImages(Connection).ToArray();
				
				if (coloredImages != null)
				{
					imageList.AddRange(coloredImages);
				}
				
				return imageList.ToArray();
			}

			return new RDMImage[] { };
		}

		private EmbeddedDataInfo AddEmbeddedData(string docPath)
		{
			if (this.IsNew && ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.EmbeddedInAttachment)
			{
				return new EmbeddedDataInfo(docPath, null);
			}

			return null;
		}

		private void InitializeWebBrowser()
		{
			displayMonitorEnabled = ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.Monitor;
			unsupportedDisplayMode = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.External;
			EmbedDataInXml = ConnectionModel.Document.DocumentType == DocumentConnectionType.WebPage;

			if (ConnectionModel.Document.DocumentType == DocumentConnectionType.EmbeddedFile)
			{
				if (Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported
					&& !ConnectionModel.IsTemplate)
				{
					if (!ConnectionModel.IsChild)
					{
						ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.EmbeddedInAttachment);
					}
					else
					{
						ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.EmbeddedInConnection);
					}
				}
				else
				{
					ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.EmbeddedInConnection);
				}

			}
		}

        /// <summary>
        /// Setup the document size before saving.
        /// </summary>
        private void SetupDocumentSize()
        {
            var filename = ConnectionModel.Document.Filename;

            if (ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.EmbeddedInAttachment)
            {
                if (this.IsNew)
                {
                    if (EmbedDataInXml)
                    {
                        ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.EmbeddedInConnection);
                        ConnectionModel.Document.Data = FileUtils.ReadAllBytes(ConnectionModel.Document.Filename);
                    }

                    ConnectionModel.Document.Filename = Path.GetFileName(filename);
                    ConnectionModel.Document.Size = FileUtils.GetFileSize(filename);
                }
            }
            else if (ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Url)
            {
                ConnectionModel.Document.Size = -1;
            }
            else
            {
                ConnectionModel.Document.Size = FileUtils.GetFileSize(filename);
            }

            ConnectionModel.EmbeddedDataInfo = this.AddEmbeddedData(filename);
        }

        private void DisplayModeChanged(int newDisplayMode)
        {
            this.SupportEmbedded = Kernel.ConnectionTypeService.SupportEmbedded(base.Connection);
            this.SupportExternal = Kernel.ConnectionTypeService.SupportExternal(base.Connection);

            var displayModeToSkip = new List<ConnectionDisplayMode>();

            if (!this.SupportExternal)
            {
                displayModeToSkip.Add(ConnectionDisplayMode.External);
                if (ConnectionModel.DisplayModeValue.Value == (int)ConnectionDisplayMode.External)
                {
                    var allValue = ConnectionModel.AvailableDisplayModes.ToManagedArray<EnumValueModel>();
                    ConnectionModel.DisplayModeValue = allValue.FirstOrDefault(a => a.Value == (int)ConnectionDisplayMode.Embedded);
                }
            }
            else if (!this.SupportEmbedded)
            {
                displayModeToSkip.Add(ConnectionDisplayMode.Embedded);
                displayModeToSkip.Add(ConnectionDisplayMode.Monitor);
                
                if (ConnectionModel.DisplayModeValue.Value != (int)ConnectionDisplayMode.External)
                {
                    var allValue = ConnectionModel.AvailableDisplayModes.ToManagedArray<EnumValueModel>();
                    ConnectionModel.DisplayModeValue = allValue.FirstOrDefault(a => a.Value == (int)ConnectionDisplayMode.External);
                }
            }

            var enumValues = ConnectionModel.AvailableDisplayModes.ToManagedArray<EnumValueModel>().Where(a => !displayModeToSkip.Contains((ConnectionDisplayMode)a.Value)).ToArray();

            this.AvailableDisplayModes = NSArray.FromNSObjects(enumValues);
        }

        /// <summary>
        /// Focuses the entry name.
        /// </summary>
        private void FocusEntryName()
        {
            var result = this.txtName.BecomeFirstResponder();
        }
	}
}
