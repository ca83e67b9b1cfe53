/*
 * Dialog for editing a workspace: the controller wraps the business workspace in a WorkspaceModel
 * exported under the key workspace, and AwakeFromNib wires the controls to it through bindings. It
 * binds the dialog's OK button and the image picker to that model, sets the header, and fills the
 * sessions array controller with one nested view model per session in the workspace root. Each
 * nested view model exposes key-value coded properties for the session list and looks up its
 * connection and image lazily on first read.
 */
using AppKit;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Linq;
using Drawing = Daldevel.Drawing;
using BusWorkspace = Daldevel.RemoteDesktopManager.Business.Workspace;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("WorkspaceEditorView")]
	public class WorkspaceEditorView : BaseView
	{
        public WorkspaceEditorView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
		public WorkspaceEditorView (NSCoder coder) : base (coder){}
	}

    [Register ("WorkspaceEditorViewController")]
	public class WorkspaceEditorViewController : BaseViewController
	{
        private readonly Scaffolds.WorkspaceModel _workspace;

        [Outlet]
        private NSArrayController acSessions { get; set; }
        [Outlet]
        private HeaderView hvHeaderView { get; set; }
        [Outlet]
        private RDMImagePicker ipImage { get; set; }

        public WorkspaceEditorViewController(IntPtr handle) : base (handle) {}

        [Export("initWithCoder:")]
		public WorkspaceEditorViewController(NSCoder coder) : base(coder) {}

		public WorkspaceEditorViewController(BusWorkspace workspace) : base("WorkspaceEditorViewController", NSBundle.MainBundle)
		{
			// With a null workspace the model stays null, so the image bindings below are skipped.
			if (workspace != null)
				_workspace = new Scaffolds.WorkspaceModel(workspace);
		}

		new public WorkspaceEditorView View
		{
			get { return (WorkspaceEditorView)base.View; }
		}

		[Export("workspace")]
		public Scaffolds.WorkspaceModel Workspace
		{
            get { return _workspace; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			if (DialogHost != null)
			{
				// The OK button's value is bound through an IsNotNullNorEmptyTransformer to the
				// key path workspace.workspace on this controller; with no dialog host this
				// binding is skipped.
				DialogHost.OKButton.Bind(new NSString("value"), this, "@self.workspace.workspace",
									     NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption)
				);
			}

			hvHeaderView.Image = ImageResources.RibbonLayoutLarge;
			hvHeaderView.Title = UIResources.FrmWorkspaceEditor_WizardTitle;

			ipImage.Mode = RDMImagePickerMode.Workspace;
			if (Workspace != null)
			{
				ipImage.Bind("value", Workspace, "image", ObjectHelper.NSDictionaryEmpty);
				ipImage.Bind("imageKey", Workspace, "imageKey", ObjectHelper.NSDictionaryEmpty);
			}
			// The default list holds the large ribbon layout image, or nothing when that resource
			// is null.
			ipImage.AddDefaultImageList(() => 
			{
				var img = ImageResources.RibbonLayoutLarge;
                return img != null ? new[] {new RDMImage(img)} : new RDMImage[0];
			});

			// Sessions are listed only when the model, its workspace and its root all exist;
			// otherwise the array controller stays as loaded.
			if (Workspace?.Workspace?.Root != null)
			{
                foreach (var c in Workspace.Workspace.Root.GetAllSessions().Select(x => new WorkspaceSessionViewModel(x)))
                    acSessions.AddObject(c);
			}
		}

		private void ReleaseDesignerOutlets()
		{
			if (acSessions != null)
			{
				acSessions.Dispose();
				acSessions = null;
			}

			if (ipImage != null)
			{
				ipImage.Dispose();
				ipImage = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		private class WorkspaceSessionViewModel : NSObject
		{
			private readonly WorkspaceSessionItem _session;
			private Connection _currentConnection;
			private NSImage _image;

			public WorkspaceSessionViewModel(WorkspaceSessionItem session)
			{
				_session = session;
			}

			[Export("canBroadcast")]
			public bool CanBroadcast => Connection != null && TerminalBroadcastManager.CanBroadcast(Connection);

			public Connection Connection 
			{
				get
				{
					// The lookup is cached only once it finds a connection, so a session whose ID
					// matches nothing is looked up again on every read.
					if (_currentConnection == null && _session != null)
						_currentConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(_session.ID);

					return _currentConnection;
				}
			}

			[Export("image")]
			public NSImage Image
			{
				get 
				{
					if (_image == null)
					{
						var index = ImageManager.GetImageIndex(Connection);

						// A negative index leaves the image null, and it is looked up again on the
						// next read.
						if (index >= 0)
							_image = (NSImage)Kernel.ImageService.SmallImageList[index];
					}

					return _image; 
				}
			}

			[Export("isBroadcasting")]
			public bool IsBroadcasting
			{ 
				get 
				{
					return _session == null ? false : _session.IsBroadcasting;
				} 
				set 
				{
					if (_session != null)
					{
						// The change notifications let bound controls observe the flag; with no
						// session the setter does nothing and the getter reports false.
						WillChangeValue("isBroadcasting");
						_session.IsBroadcasting = value;
						DidChangeValue("isBroadcasting");
					}
				}
			}

			[Export("name")]
			public string Name
			{
				get
				{
					return Connection != null ? Connection.Name : string.Empty;
				}
			}
		}
    }
}
