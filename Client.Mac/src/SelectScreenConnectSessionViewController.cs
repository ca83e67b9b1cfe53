/*
 * Shows ScreenConnect sessions in an outline view and turns either the selected session or a typed
 * session name into a ScreenConnectConnection for the hosting dialog. The constructor fills the
 * bindable group and type lists and stores the sessions. AwakeFromNib sets up the header, the
 * dialog buttons, the expand and collapse buttons and the outline delegate, starts observing the
 * tree controller's selection, and defers loading the tree. Selection changes and name edits both
 * call UpdateDialog, which enables the dialog buttons only while CurrentConnection is non-null.
 * The OK button picks Host and the Other button picks Guest, and Release removes the observer that
 * AwakeFromNib added.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Helpers.ScreenConnect;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Scaffolds;
using Core.ExtensionMethods;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
	[RegisterAttribute("SelectScreenConnectSessionViewController")]
	public class SelectScreenConnectSessionViewController : BaseViewController
	{
		private HeaderView _hvHeaderView;
		private NSButton butCollapseAll = new NSButton { };
		private NSButton butExpandAll = new NSButton { };
		private NSOutlineView _ovSessions;
		private readonly ScreenConnectionTreeViewModel tsSessions = new ScreenConnectionTreeViewModel { };
		private NSTreeController _tcSessions;
		private NSArray _sessionGroups;
		private NSArray _sessionTypes;
		private EnumValueModel _selectedSessionGroup;
		private EnumValueModel _selectedSessionType;
		private string _sessionName;
		private ScreenConnectConnectionType _connectionType = ScreenConnectConnectionType.Host;
		private readonly ScreenConnectServer _screenConnectServer ;
		private IEnumerable<ScreenConnectSession> _sessions;

		public SelectScreenConnectSessionViewController(IntPtr handle) : base(handle)
		{
		}

        #region Constructors

		/// <summary>
		/// Called when created directly from a XIB file
		/// </summary>
		[Export("initWithCoder:")]
		public SelectScreenConnectSessionViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Call to load from the XIB/NIB file
		/// </summary>
		public SelectScreenConnectSessionViewController(ScreenConnectServer screenConnectServer,IEnumerable<ScreenConnectSession> sessions)
			: base("SelectScreenConnectSessionViewController", NSBundle.MainBundle)
		{
			_screenConnectServer = screenConnectServer;

			// Servers reporting version 2 offer both Guest and Host groups, while any other
			// version offers Guest only; in both cases the entry whose Value is 0 becomes the
			// default, or null if there is none.
			if (_screenConnectServer.ServerVersion == 2)
			{
				sessionGroups = UIHelper.GetEnumValues<ScreenConnectSessionGroup>(
					new List<ScreenConnectSessionGroup>(2)
					{
						ScreenConnectSessionGroup.Guest,
						ScreenConnectSessionGroup.Host
					});

				this._selectedSessionGroup = sessionGroups.ToManagedArray().FirstOrDefault(x => x.Value == 0);
			}
			else
			{
				sessionGroups = UIHelper.GetEnumValues<ScreenConnectSessionGroup>(
					new List<ScreenConnectSessionGroup>(1)
					{
						ScreenConnectSessionGroup.Guest
					});  
				
				this._selectedSessionGroup = sessionGroups.ToManagedArray().FirstOrDefault(x => x.Value == 0);
			}

			this.sessionTypes = UIHelper.GetEnumValues<ScreenConnectSessionType>();
			// The default session type is the entry whose Value is 1, or null if no entry has that
			// value.
			this._selectedSessionType = sessionTypes.ToManagedArray().FirstOrDefault(x => x.Value == 1);

			this._sessions = sessions;
		}

		#endregion

		#region Xib Outlets

	    [Outlet]
	    HeaderView hvHeaderView{ get { return this._hvHeaderView; }  set { this._hvHeaderView = value; } }

        [Outlet]
	    NSOutlineView ovSessions{ get { return this._ovSessions; } set { this._ovSessions = value; } }

		[Outlet]
		NSTreeController tcSessions{ get { return this._tcSessions; } set { this._tcSessions = value; } }

		/// <summary>
		/// Disposes each outlet the XIB connected and clears its reference, skipping outlets that
		/// are already null.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

            if (tcSessions != null)
            {
                tcSessions.Dispose();
                tcSessions = null;
            }

            if (ovSessions != null)
            {
                ovSessions.Dispose();
                ovSessions = null;
            }
		}

		/// <summary>
		/// The dialog shows these extra buttons alongside its own; their titles, style and click
		/// handlers are set in AwakeFromNib.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new NSControl[] { butExpandAll, butCollapseAll };
			}
		}

		/// <summary>
		/// A typed session name takes priority over the tree selection and yields a connection with
		/// AutoCreateSession true. Without a name, the selected node's Tag must be a
		/// ScreenConnectSession, which yields AutoCreateSession false. The result is null when
		/// there is neither a name nor a selection, or when the selected node carries no session.
		/// </summary>
		public ScreenConnectConnection CurrentConnection
		{
			get
			{
				if (tcSessions.SelectedObjects.Length == 0)
				{
					if (String.IsNullOrEmpty(sessionName))
					{
						return null;
					}
				}

				if (!String.IsNullOrEmpty(sessionName))
				{
					return new ScreenConnectConnection()
					{
						SessionMachineName = sessionName,
						ConnectionType = this._connectionType,
						SessionGroup = (ScreenConnectSessionGroup)selectedSessionGroup.Value,
						SessionType = (ScreenConnectSessionType)selectedSessionType.Value,
						AutoCreateSession = true
					};
				}

				// The tree controller gives back tree nodes, so the session is read from the
				// node's Tag, and the as-cast gives null for nodes whose Tag is not a session.
				var session = ((ITagNode)(tcSessions.SelectedObjects[0] as ITreeListNode)).Tag as ScreenConnectSession;

				if (session == null)
				{
					return null;
				}

				return new ScreenConnectConnection()
				{
					SessionMachineName = session.SessionName,
					ConnectionType = this._connectionType,
					SessionGroup = (ScreenConnectSessionGroup)selectedSessionGroup.Value,
					SessionType = (ScreenConnectSessionType)selectedSessionType.Value,
					AutoCreateSession = false
				};
			}
		}

		#endregion

		#region Xib TreeList

		/// <summary>
		/// The tree controller reads its content through this exported key, so it gets the view
		/// model's tree directly.
		/// </summary>
		[Export("treeItems")]
		public TreeList TreeItems
		{
			get
			{
				return tsSessions.TreeView;
			}
		}

		#endregion

		public new SelectScreenConnectSessionView View
		{
			get
			{
				return (SelectScreenConnectSessionView)base.View;
			}
		}

		/// <summary>
		/// This and the next exported properties wrap their setters in WillChangeValue and
		/// DidChangeValue so that bindings made in the XIB pick up changes made in code.
		/// </summary>
		[Export("sessionGroups")]
		NSArray sessionGroups
		{
			get
			{
				return _sessionGroups;
			}

			set
			{
				this.WillChangeValue("sessionGroups");
				_sessionGroups = value;
				this.DidChangeValue("sessionGroups");
			}
		}

		[Export("sessionTypes")]
		NSArray sessionTypes
		{
			get
			{
				return _sessionTypes;
			}

			set
			{
				this.WillChangeValue("sessionTypes");
				_sessionTypes = value;
				this.DidChangeValue("sessionTypes");
			}
		}

		[Export("selectedSessionGroup")]
		EnumValueModel selectedSessionGroup
		{
			get
			{
				return _selectedSessionGroup;
			}
			set
			{
				this.WillChangeValue("selectedSessionGroup");
				_selectedSessionGroup = value;
				this.DidChangeValue("selectedSessionGroup");
			}
		}

		[Export("selectedSessionType")]
		EnumValueModel selectedSessionType
		{
			get
			{
				return _selectedSessionType;
			}
			set
			{
				this.WillChangeValue("selectedSessionType");
				_selectedSessionType = value;
				this.DidChangeValue("selectedSessionType");
			}
		}

		[Export("sessionName")]
		string sessionName
		{
			get
			{
				return _sessionName;
			}

			// A non-empty name clears the tree selection, so only one input decides the
			// connection. Clearing it also fires the selectedObjects observer, and UpdateDialog
			// runs again here because the name itself changed.
			set
			{
				this.WillChangeValue("sessionName");
				_sessionName = value;
				if (!String.IsNullOrEmpty(_sessionName))
				{
					tcSessions.SelectionIndexPaths = new NSIndexPath[] {  };
                }
                UpdateDialog();
				this.DidChangeValue("sessionName");
			}
		}

		#region Methods

		/// <summary>
		/// The outlets are connected only once the nib has loaded, so setup that touches them
		/// starts here rather than in the constructor.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.SessionScreenConnectLarge;
			hvHeaderView.Title = UIResources.FrmSelectScreenConnectSession_WizardTitle;

			// The dialog's OK button is relabelled as Host and its Other button as Guest, matching
			// the connection types set in OnBeforeOKClick and OnBeforeOtherClick.
			if (DialogHost != null)
			{
				DialogHost.OtherButtonVisible = true;
				DialogHost.OKButton.Title = UIResources.butHost;
				DialogHost.OtherButton.Title = UIResources.butGuest;
			}

			//BUTTONS setup
			this.butExpandAll.Title = UIResources.butExpandAll;
			this.butExpandAll.BezelStyle = NSBezelStyle.Rounded;
			this.butExpandAll.Bordered = true;
			this.butExpandAll.Font = NSFont.SystemFontOfSize(13);
			this.butExpandAll.SetButtonType(NSButtonType.MomentaryPushIn);
			this.butExpandAll.Activated += (sender, e) =>
			{
				ovSessions.ExpandAll();
			};

			this.butCollapseAll.Title = UIResources.butCollapseAll;
			this.butCollapseAll.BezelStyle = NSBezelStyle.Rounded;
			this.butCollapseAll.Bordered = true;
			this.butCollapseAll.Font = NSFont.SystemFontOfSize(13);
			this.butCollapseAll.SetButtonType(NSButtonType.MomentaryPushIn);
			this.butCollapseAll.Activated += (sender, e) =>
			{
				ovSessions.CollapseAll();
			};

			this.ovSessions.Delegate = new ConnectionsOutlineDelegate(tsSessions.ImageList);

            // Each selection change reaches ObserveValue; Release removes this observer using the
            // same key path.
            tcSessions.AddObserver(this, "selectedObjects", NSKeyValueObservingOptions.New, IntPtr.Zero);

			// A zero delay still queues InitializeTree on the run loop, so the tree is filled and
			// expanded after the current setup has returned.
			this.PerformSelector(new Selector("initializeTree"), null, 0.0);

			// This first call sets the initial button state, which starts disabled unless
			// something is already selected or named.
			UpdateDialog();
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			// Only selection changes on this controller's own tree controller are handled here;
			// other notifications go to the base class.
			if ((keyPath == "selectedObjects") && (ofObject == tcSessions))
			{
				UpdateDialog();
            }
            else
            {
                base.ObserveValue(keyPath, ofObject, change, context);
            }
        }

		[Export("initializeTree")]
		public void InitializeTree()
		{
			// With no sessions the tree stays empty, but expanding it still runs.
			if (_sessions != null)
			{
				this.tsSessions.LoadListViewSessions(_sessions);
			}

			ovSessions.ExpandAll();

		}

		/// <summary>
		/// The base class can veto the click; only when it allows the click is the connection type
		/// set to Host, so CurrentConnection read afterwards reflects the button used.
		/// </summary>
		public override Boolean OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

            this._connectionType = ScreenConnectConnectionType.Host;

            return true;
		}

		/// <summary>
		/// Mirrors OnBeforeOKClick, choosing Guest for the Other button.
		/// </summary>
		public override Boolean OnBeforeOtherClick()
		{
			if (!base.OnBeforeOtherClick())
			{
				return false;
			}

			this._connectionType = ScreenConnectConnectionType.Guest;
			return true;
		}

		/// <summary>
		/// The observer is removed only after the base release succeeds.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release()) 
                return false;

            tcSessions.RemoveObserver(this, "selectedObjects", IntPtr.Zero);

            return true;
		}

		/// <summary>
		/// Both dialog buttons share one state, since each needs a valid CurrentConnection; nothing
		/// happens when there is no dialog host.
		/// </summary>
		private void UpdateDialog()
		{
			if (this.DialogHost != null)
			{
				this.DialogHost.OtherButton.Enabled = (CurrentConnection != null);
				this.DialogHost.OKButton.Enabled = (CurrentConnection != null);
			}
		}

		#endregion

		#region Nested Class

		/// <summary>
		/// Builds each outline row from the "SessionView" cell template and binds it to the tree
		/// node, turning image list indexes into images.
		/// </summary>
		class ConnectionsOutlineDelegate : NSOutlineViewDelegate
		{
			private readonly ImageListIndexToImageTransformer _imageListIndexToImageTransform;

			public ConnectionsOutlineDelegate(ImageList imageList)
			{
				this._imageListIndexToImageTransform = new ImageListIndexToImageTransformer(imageList);
			}

			/// <summary>
			/// Get the TableCellView and bind its properties. This is where the data in the column is populated.
			/// </summary>
			/// <returns>The view.</returns>
			/// <param name="outlineView">Outline view.</param>
			/// <param name="tableColumn">Table column.</param>
			/// <param name="item">Item.</param>
			[Export("outlineView:viewForTableColumn:item:")]
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
                // The cell comes from the outline view's "SessionView" template, and its object
                // value, text and image are all bound to the node's nodeValue.
                var vi = (NSTableCellView)outlineView.MakeView("SessionView", this);
                vi.Bind("objectValue", item, "nodeValue", ObjectHelper.NSDictionaryEmpty);
                vi.TextField.Bind("displayPatternValue", item,"nodeValue", ObjectHelper.NSDictionaryEmpty);
                // The binding option passes nodeValue through the transformer, which maps an image
                // list index to the image shown in the cell.
                vi.ImageView.Bind("value", item, "nodeValue", NSDictionary.FromObjectAndKey(this._imageListIndexToImageTransform, AppkitConstants.NSValueTransformerBindingOption));
				return vi;
			}
		}

		#endregion
	}
}
