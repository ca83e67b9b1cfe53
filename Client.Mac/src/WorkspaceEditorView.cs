/*
 * Edits a workspace: the controller wraps a Workspace in a WorkspaceModel and exposes it to Cocoa
 * bindings under the key "workspace". When the nib wakes, it binds the dialog's OK button to the
 * workspace name, configures the header and image picker, and fills an array controller with the
 * workspace's sessions. Each session item becomes an RdmSession, an NSObject wrapper that offers
 * its name, its broadcast ability, its broadcast flag and its icon to bindings. Each wrapper looks
 * up its connection lazily by the item's ID and caches it. The file also declares the nib-backed
 * WorkspacesManagerView.
 */
using Client;
using System;
using System.Linq;

using AppKit;
using Foundation;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WorkspaceEditorView")]
	public class WorkspaceEditorView : BaseView
	{
		#region Constructors
		public WorkspaceEditorView (nint handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public WorkspaceEditorView (NSCoder coder) : base (coder)
		{
		}
		#endregion
	}

	[Register ("WorkspaceEditorViewController")]
	public class WorkspaceEditorViewController : BaseViewController
	{
		/// <summary>
		/// Stays null when the controller is built from the nib constructors or from a null
		/// workspace, which is why AwakeFromNib checks Workspace before using it.
		/// </summary>
		private readonly WorkspaceModel m_workspaceModel;

		#region Constructors
		public WorkspaceEditorViewController (nint handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public WorkspaceEditorViewController (NSCoder coder) : base (coder)
		{
		}


		public WorkspaceEditorViewController (Workspace workspace) : base ("WorkspaceEditorView", NSBundle.MainBundle)
		{
			if (workspace != null)
			{
				m_workspaceModel = new WorkspaceModel(workspace);
			}
		}
		#endregion

		#region IEditor implementation
		public new WorkspaceEditorView View { get { return (WorkspaceEditorView)base.View; } }

		/// <summary>
		/// The exported key lets bindings use key paths such as "workspace.name".
		/// </summary>
		[Export("workspace")]
		public WorkspaceModel Workspace { get { return m_workspaceModel; } }
		#endregion

		#region Outlets

		[Outlet]
		NSArrayController acSessions { get; set; }

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		[Outlet]
		RDMImagePicker ipImage { get; set; }

		#endregion

		#region BaseViewController overrides

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// When the controller is not hosted in a dialog, the OK-button binding is skipped.
			if (DialogHost != null)
			{
				// OK is enabled only when the transformer reports "workspace.name" as not null
				// and not empty.
				DialogHost.OKButton.Bind(new NSString("enabled"), this, "workspace.name", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), Client.AppkitConstants.NSValueTransformerBindingOption
					));
			}

			hvHeaderView.Image = ImageResources.RibbonLayoutLarge;
			hvHeaderView.Title = Properties.UIResources.FrmWorkspaceEditor_WizardTitle;


			ipImage.Mode = RDMImagePickerMode.Workspace;
			if (Workspace != null)
			{
				// Both picker bindings use the model as their source: the default icon is read
				// through the key path "Workspace.DefaultIconImage", and the chosen image through
				// "image".
				ipImage.Bind(new NSString("defaultIconImage"), Workspace, "Workspace.DefaultIconImage", ObjectHelper.NSDictionaryEmpty);
				ipImage.Bind(new NSString("image"), Workspace, "image", ObjectHelper.NSDictionaryEmpty);
			}

			// Passes the method itself rather than its result, so the picker calls it.
			ipImage.AddDefaultImageList(DefaultImageList);

			// Each link in the chain is checked, so a missing workspace or root leaves the session
			// list empty.
			if (Workspace != null && Workspace.Workspace != null && Workspace.Workspace.Root != null)
			{
			    // Wraps each session item from the root in an RdmSession, so the array controller
			    // gets objects with exported keys to bind.
			    foreach (var session in Workspace.Workspace.Root.GetAllSessions().Select(workspaceSessionItem => new RdmSession(workspaceSessionItem)))
			    {
			        acSessions.AddObject(session);
			    }
			}
		}


		/// <summary>
		/// Returns a one-element array holding the ribbon icon, or an empty array when that
		/// resource is null.
		/// </summary>
		private RDMImage[] DefaultImageList()
		{
			var icon = ImageResources.RibbonLayoutLarge;

			if (icon != null)
			{
				return new[] { new RDMImage(icon) };
			}

			return new RDMImage[0];
		}

		#endregion

		#region Dispose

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
		#endregion

		#region Helpers
		private class RdmSession : NSObject
		{
            private readonly WorkspaceSessionItem m_sessionItem;
			private NSImage m_image;
			private Connection m_connection;

            public RdmSession(WorkspaceSessionItem si)
            {
                m_sessionItem = si;
            }

            [Export("name")]
            public string Name
            {
                get
                {
                    // An empty name is shown when the connection cannot be found.
                    return CurrentConnection != null ? CurrentConnection.Name : string.Empty;
                }
            }

            [Export("canBroadcast")]
            public bool CanBroadcast
            {
                get
                {
                    // False when there is no connection; otherwise the broadcast manager decides.
                    return CurrentConnection != null && TerminalBroadcastManager.CanBroadcast(CurrentConnection);
                }
            }

			[Export("isBroadcasting")]
			public bool IsBroadcasting
			{
				get
				{
				    return m_sessionItem != null && m_sessionItem.IsBroadcasting;
				}

				set
                {
                    // The Will/Did change calls notify key-value observers, such as bound table
                    // cells. With no session item, the assignment is silently ignored.
                    if (m_sessionItem != null)
                    {
                        WillChangeValue("isBroadcasting");
                        m_sessionItem.IsBroadcasting = value;
                        DidChangeValue("isBroadcasting");
                    }
                        
				}
			}

			public Connection CurrentConnection
			{
				get
				{
					// Only a successful lookup is cached; a null result is looked up again on the
					// next access.
					if (m_connection == null && m_sessionItem != null)
					{
						m_connection = EngineCurrencyManager.DataSourceEngine.FindConnection(m_sessionItem.ID);
					}

					return m_connection;
				}

			}

			[Export("image")]
			public NSImage Image
			{
				get
				{
					// A negative image index leaves m_image null, so the lookup is repeated on the
					// next get.
					if (m_image == null)
					{
                        int imageIndex = ImageManager.GetImageIndex(CurrentConnection);

						if (imageIndex >= 0)
						{
							m_image = Kernel.ImageService.SmallImageList[imageIndex].ToNSImage();
						}
					}
					return m_image;
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// A nib-backed view registered under this name, with only the two runtime constructors.
	/// </summary>
	[Register("WorkspacesManagerView")]
	public class WorkspacesManagerView : BaseView
	{
		#region Constructors
		public WorkspacesManagerView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WorkspacesManagerView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
