using System;
using System.Linq;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Foundation;
using CoreGraphics;

namespace Client.Scaffolds
{
	public partial class DocumentConnectionModel: NSObject
	{
		public DocumentConnectionModel(IntPtr handle) : base (handle) { this.documentConnection = new Daldevel.RemoteDesktopManager.Business.DocumentConnection(); }
		public DocumentConnectionModel(Daldevel.RemoteDesktopManager.Business.DocumentConnection documentConnection) { this.documentConnection = documentConnection; }

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name) { var handler = PropertyChanged; if (handler != null) handler(this, new PropertyChangedEventArgs(name)); }

		#region properties
		[Export ("allowExport")]
		public bool AllowExport
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.AllowExport;
			}
			set
			{
				if (this.documentConnection.AllowExport != value)
				{
					WillChangeValue ("allowExport");
					this.documentConnection.AllowExport = value;
					DidChangeValue ("allowExport");
					OnPropertyChanged ("AllowExport");
				}
			}
		}

		[Export ("allowExportForEveryone")]
		public bool AllowExportForEveryone
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.AllowExportForEveryone;
			}
			set
			{
				if (this.documentConnection.AllowExportForEveryone != value)
				{
					WillChangeValue ("allowExportForEveryone");
					this.documentConnection.AllowExportForEveryone = value;
					DidChangeValue ("allowExportForEveryone");
					OnPropertyChanged ("AllowExportForEveryone");
				}
			}
		}

		[Export ("allowPreview")]
		public bool AllowPreview
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.AllowPreview;
			}
			set
			{
				if (this.documentConnection.AllowPreview != value)
				{
					WillChangeValue ("allowPreview");
					this.documentConnection.AllowPreview = value;
					DidChangeValue ("allowPreview");
					OnPropertyChanged ("AllowPreview");
				}
			}
		}

		[Export ("connectionSubType")]
		public string ConnectionSubType
		{
			get
			{
				if (documentConnection == null)
					return null;

				return this.documentConnection.ConnectionSubType ?? "";
			}
			set
			{
				if (this.documentConnection.ConnectionSubType != value)
				{
					WillChangeValue ("connectionSubType");
					this.documentConnection.ConnectionSubType = value;
					DidChangeValue ("connectionSubType");
					OnPropertyChanged ("ConnectionSubType");
				}
			}
		}

		[Export ("editOnOpen")]
		public bool EditOnOpen
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.EditOnOpen;
			}
			set
			{
				if (this.documentConnection.EditOnOpen != value)
				{
					WillChangeValue ("editOnOpen");
					this.documentConnection.EditOnOpen = value;
					DidChangeValue ("editOnOpen");
					OnPropertyChanged ("EditOnOpen");
				}
			}
		}

		[Export ("embeddedDataID")]
		public string EmbeddedDataID
		{
			get
			{
				if (documentConnection == null)
					return null;

				return this.documentConnection.EmbeddedDataID ?? "";
			}
			set
			{
				if (this.documentConnection.EmbeddedDataID != value)
				{
					WillChangeValue ("embeddedDataID");
					this.documentConnection.EmbeddedDataID = value;
					DidChangeValue ("embeddedDataID");
					OnPropertyChanged ("EmbeddedDataID");
				}
			}
		}

		[Export ("filename")]
		public string Filename
		{
			get
			{
				if (documentConnection == null)
					return null;

				return this.documentConnection.Filename ?? "";
			}
			set
			{
				if (this.documentConnection.Filename != value)
				{
					WillChangeValue ("filename");
					this.documentConnection.Filename = value;
					DidChangeValue ("filename");
					OnPropertyChanged ("Filename");
				}
			}
		}

		[Export ("password")]
		public string Password
		{
			get
			{
				if (documentConnection == null)
					return null;

				return this.documentConnection.Password ?? "";
			}
			set
			{
				if (this.documentConnection.Password != value)
				{
					WillChangeValue ("password");
					this.documentConnection.Password = value;
					DidChangeValue ("password");
					OnPropertyChanged ("Password");
				}
			}
		}

		[Export ("program")]
		public string Program
		{
			get
			{
				if (documentConnection == null)
					return null;

				return this.documentConnection.Program ?? "";
			}
			set
			{
				if (this.documentConnection.Program != value)
				{
					WillChangeValue ("program");
					this.documentConnection.Program = value;
					DidChangeValue ("program");
					OnPropertyChanged ("Program");
				}
			}
		}

		[Export ("readOnly")]
		public bool ReadOnly
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.ReadOnly;
			}
			set
			{
				if (this.documentConnection.ReadOnly != value)
				{
					WillChangeValue ("readOnly");
					this.documentConnection.ReadOnly = value;
					DidChangeValue ("readOnly");
					OnPropertyChanged ("ReadOnly");
				}
			}
		}

		[Export ("run64BitsMode")]
		public bool Run64BitsMode
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.Run64BitsMode;
			}
			set
			{
				if (this.documentConnection.Run64BitsMode != value)
				{
					WillChangeValue ("run64BitsMode");
					this.documentConnection.Run64BitsMode = value;
					DidChangeValue ("run64BitsMode");
					OnPropertyChanged ("Run64BitsMode");
				}
			}
		}

		[Export ("runAsAdministrator")]
		public bool RunAsAdministrator
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.RunAsAdministrator;
			}
			set
			{
				if (this.documentConnection.RunAsAdministrator != value)
				{
					WillChangeValue ("runAsAdministrator");
					this.documentConnection.RunAsAdministrator = value;
					DidChangeValue ("runAsAdministrator");
					OnPropertyChanged ("RunAsAdministrator");
				}
			}
		}

		[Export ("safePassword")]
		public string SafePassword
		{
			get
			{
				if (documentConnection == null)
					return null;

				return this.documentConnection.SafePassword ?? "";
			}
			set
			{
				if (this.documentConnection.SafePassword != value)
				{
					WillChangeValue ("safePassword");
					this.documentConnection.SafePassword = value;
					DidChangeValue ("safePassword");
					OnPropertyChanged ("SafePassword");
				}
			}
		}

		[Export ("size")]
		public long Size
		{
			get
			{
				if (documentConnection == null)
					return 0;

				return this.documentConnection.Size;
			}
			set
			{
				if (this.documentConnection.Size != value)
				{
					WillChangeValue ("size");
					this.documentConnection.Size = value;
					DidChangeValue ("size");
					OnPropertyChanged ("Size");
				}
			}
		}

		[Export ("textDocumentFormat")]
		public string TextDocumentFormat
		{
			get
			{
				if (documentConnection == null)
					return null;

				return this.documentConnection.TextDocumentFormat ?? "";
			}
			set
			{
				if (this.documentConnection.TextDocumentFormat != value)
				{
					WillChangeValue ("textDocumentFormat");
					this.documentConnection.TextDocumentFormat = value;
					DidChangeValue ("textDocumentFormat");
					OnPropertyChanged ("TextDocumentFormat");
				}
			}
		}

		[Export ("title")]
		public string Title
		{
			get
			{
				if (documentConnection == null)
					return null;
				
				return this.documentConnection.Title ?? "";
			}
			set
			{
				if (this.documentConnection.Title != value)
				{
					WillChangeValue ("title");
					this.documentConnection.Title = value;
					DidChangeValue ("title");
					OnPropertyChanged ("Title");
				}
			}
		}

		[Export ("useDefaultWorkingDirectory")]
		public bool UseDefaultWorkingDirectory
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.UseDefaultWorkingDirectory;
			}
			set
			{
				if (this.documentConnection.UseDefaultWorkingDirectory != value)
				{
					WillChangeValue ("useDefaultWorkingDirectory");
					this.documentConnection.UseDefaultWorkingDirectory = value;
					DidChangeValue ("useDefaultWorkingDirectory");
					OnPropertyChanged ("UseDefaultWorkingDirectory");
				}
			}
		}

		[Export ("useShellExecute")]
		public bool UseShellExecute
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.UseShellExecute;
			}
			set
			{
				if (this.documentConnection.UseShellExecute != value)
				{
					WillChangeValue ("useShellExecute");
					this.documentConnection.UseShellExecute = value;
					DidChangeValue ("useShellExecute");
					OnPropertyChanged ("UseShellExecute");
				}
			}
		}

		[Export ("useWebDefaultCredentials")]
		public bool UseWebDefaultCredentials
		{
			get
			{
				if (documentConnection == null)
					return false;

				return this.documentConnection.UseWebDefaultCredentials;
			}
			set
			{
				if (this.documentConnection.UseWebDefaultCredentials != value)
				{
					WillChangeValue ("useWebDefaultCredentials");
					this.documentConnection.UseWebDefaultCredentials = value;
					DidChangeValue ("useWebDefaultCredentials");
					OnPropertyChanged ("UseWebDefaultCredentials");
				}
			}
		}

		[Export ("workingDirectory")]
		public string WorkingDirectory
		{
			get
			{
				if (documentConnection == null)
					return null;

				return this.documentConnection.WorkingDirectory ?? "";
			}
			set
			{
				if (this.documentConnection.WorkingDirectory != value)
				{
					WillChangeValue ("workingDirectory");
					this.documentConnection.WorkingDirectory = value;
					DidChangeValue ("workingDirectory");
					OnPropertyChanged ("WorkingDirectory");
				}
			}
		}


		static readonly string[] ignoredKeys;

		[Export ("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey (string key)
		{
			if (ignoredKeys != null && ignoredKeys.Contains (key))
				return false;

			switch (key)
			{
				case "allowExport":
				case "allowExportForEveryone":
				case "allowPreview":
				case "connectionSubType":
				case "editOnOpen":
				case "embeddedDataID":
				case "filename":
				case "password":
				case "program":
				case "readOnly":
				case "run64BitsMode":
				case "runAsAdministrator":
				case "safePassword":
				case "size":
				case "textDocumentFormat":
				case "title":
				case "useDefaultWorkingDirectory":
				case "useShellExecute":
				case "useWebDefaultCredentials":
				case "workingDirectory":
					return false;
			}

			return true;
		}

		NSArray availableDocumentDataModes;
		[Export ("availableDocumentDataModes")]
		public NSArray AvailableDocumentDataModes
		{
			get
			{
				if (availableDocumentDataModes == null)
				{
					DocumentDataMode[] documentDataModes;
					
					if (IsNew || documentConnection.DocumentDataMode == DocumentDataMode.Text)
					{
						if (ConnectionService.DataSource != null && ConnectionService.DataSource.Attachment.IsPrivateAttachmentSupported)
						{
							documentDataModes = new [] { DocumentDataMode.Text};	
						}
						else
						{
							documentDataModes = new [] { DocumentDataMode.Text, DocumentDataMode.EmbeddedText };
						}
					}
					else
					{
						documentDataModes = new [] { DocumentDataMode.Text, DocumentDataMode.EmbeddedText };
					}

					availableDocumentDataModes = UIHelper.GetEnumValues(documentDataModes);
				}
				return availableDocumentDataModes;
			}
			private set
			{
				WillChangeValue ("availableDocumentDataModes");
				availableDocumentDataModes = value;
				DidChangeValue ("availableDocumentDataModes");
			}
		}

		NSArray availablePDFViewers;
		[Export ("availablePDFViewers")]
		public NSArray AvailablePDFViewers
		{
			get
			{
				if (availablePDFViewers == null)
					availablePDFViewers = UIHelper.GetEnumValues<PDFViewerType>();

				return availablePDFViewers;
			}
		}
		#endregion


		public byte[] Data
		{
			get
			{
				return documentConnection.Data;
			}
			set
			{
				if (this.documentConnection.Data != value)
				{
					this.documentConnection.Data = value;

					OnPropertyChanged ("DataBase64");
				}
			}
		}

		public Daldevel.RemoteDesktopManager.Business.DocumentConnection DocumentConnection
		{ 
			get { return this.documentConnection; }
		}

		[Export ("documentDataMode")]
		public EnumValueModel DocumentDataModeValue
		{
			set { if (value == null || !Enum.IsDefined(typeof(DocumentDataMode), value.Value)) SetDocumentDataMode(DocumentDataMode.None); else SetDocumentDataMode((DocumentDataMode)value.Value); }
            get { return AvailableDocumentDataModes.Cast<EnumValueModel>().FirstOrDefault(mode => mode.Value == (int)DocumentConnection.DocumentDataMode); }
        }

		public DocumentConnectionType DocumentType
		{
			get { return this.documentConnection.DocumentType; }
			set { this.documentConnection.DocumentType = value; }
		}

		private bool isNew;
		public bool IsNew
		{
			get { return this.isNew; }
			set
			{
				this.isNew = value;

				this.AvailableDocumentDataModes = null;
				this.DocumentDataModeValue = DocumentDataModeValue;
			}
		}

		[Export("pdfViewer")]
		public EnumValueModel PDFViewer
		{
			set { WillChangeValue("pdfViewer"); if (value == null || !Enum.IsDefined(typeof(PDFViewerType), value.Value)) DocumentConnection.PDFViewer = PDFViewerType.BuiltIn; else DocumentConnection.PDFViewer = (PDFViewerType)value.Value; DidChangeValue("pdfViewer"); }
			get { return AvailablePDFViewers.Cast<EnumValueModel>().FirstOrDefault(viewer => viewer.Value == (int)DocumentConnection.PDFViewer); }
		}

		public void SetDocumentDataMode(DocumentDataMode mode)
		{
			WillChangeValue("documentDataMode");
			DocumentConnection.DocumentDataMode = mode;
			DidChangeValue("documentDataMode");
		}
	}
}
