/*
 * Shows a dialog page where the user ticks connections, using a SelectSessionViewController whose
 * view sits inside the cvSessions container. AwakeFromNib builds that inner controller from the
 * constructor's array, expands and checks everything, and creates select and unselect buttons that
 * the dialog host reads through AdditionalDialogControls. The buttons and CheckedConnections all
 * act on the current m_session, so they rely on AwakeFromNib having run. LoadConnectionList swaps
 * in a new inner controller for another array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectConnectionsWithCheckBoxViewController")]
    public class SelectConnectionsWithCheckBoxViewController : Client.BaseViewController
    {
        #region Fields
        
    	NSButton m_buttonSelectAll;
    	NSButton m_buttonUnselectAll;

		/// <summary>
		/// Replaced wholesale by LoadConnectionList; handlers and CheckedConnections read whichever
		/// instance is current.
		/// </summary>
		SelectSessionViewController m_session;
		string m_title;
		bool m_allowNoSelection;
        /// <summary>
        /// Set only by the array constructor; the native-bridging constructors leave it null.
        /// </summary>
        private readonly Connection[] m_connections;

        #endregion

        #region Constructors

        public SelectConnectionsWithCheckBoxViewController (System.IntPtr handle) : base (handle)
        {

        }

        [Export("initWithCoder:")]
        public SelectConnectionsWithCheckBoxViewController(NSCoder coder) : base (coder)
        {

        }

        /// <summary>
        /// Used from code: loads this controller's nib and keeps the array for AwakeFromNib to
        /// build the list from.
        /// </summary>
        public SelectConnectionsWithCheckBoxViewController(Connection[] connections) : base ("SelectConnectionsWithCheckBoxViewController", NSBundle.MainBundle)
		{
            m_connections = connections;
        }

        #endregion

        #region Events Handlers

        void OnButtonSelectAll(object sender, EventArgs args)
        {
			m_session.SelectAll();
        }

        void OnButtonDeselectAll(object sender, EventArgs args)
        {
			m_session.UnselectAll();
        }

        #endregion

        #region Outlets

        [Outlet]
        NSView cvSessions { get; set; }

		[Outlet]
		Client.HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null) 
            {
                headerView.Dispose ();
                headerView = null;
            }
            if (cvSessions != null) 
            {
                cvSessions.Dispose ();
                cvSessions = null;
            }
        }

        #endregion
		
		#region Properties

		/// <summary>
		/// Returns the two buttons AwakeFromNib created, so the dialog host can place them beside
		/// its own controls.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get  {
				return new [] { m_buttonSelectAll, m_buttonUnselectAll };
            }
        }
		
		public bool AllowNoSelection
		{
			get
			{
				return m_allowNoSelection;
			}
			set
			{
				m_allowNoSelection = value;
			}
		}
		
		/// <summary>
		/// Returns the inner controller's selection when it has entries; otherwise a fresh
		/// zero-length array, so after Unselect All the caller gets Connection[0].
		/// </summary>
		public Connection[] CheckedConnections
		{
     		get 
     		{ 	
                if (m_session.SelectedConnections.Any())
				{
					return m_session.SelectedConnections;
				}
				else
				{
                    return new Connection[0];
				}
     		}
		}
		
		[Export("title")]
		public string Title
		{
			get
			{
				return m_title;
			}
			set
			{
				// Notifies under "title", so observers of "title" get the change notification.
				this.WillChangeValue("title");
				m_title = value;
				this.DidChangeValue("title");
			}
		}

		public new SelectConnectionsWithCheckBoxView View
		{
			get
			{
				return (SelectConnectionsWithCheckBoxView)base.View;
			}
		}
		
		#endregion

		#region Methods

		public override void AwakeFromNib()
        {
	        base.AwakeFromNib();

            headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmSelectConnectionsWithCheckBox_WizardTitle;
            headerView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonRefactorTypeLarge;

            m_session = new SelectSessionViewController(m_connections, false);
            // Embeds the list view in the cvSessions outlet, which must be connected in the nib.
            cvSessions.AddSubview(m_session.View);

            // Starts fully expanded with every connection checked, so pressing OK without changes
            // returns all of them through CheckedConnections.
            m_session.ExpandAll();
            m_session.SelectAll();

            // Buttons are only built when a dialog host exists to show them.
            if (this.DialogHost != null)
            {
                m_buttonSelectAll = new NSButton();
                m_buttonSelectAll.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butSelectAll;
                m_buttonSelectAll.BezelStyle = NSBezelStyle.Rounded;
                m_buttonSelectAll.Bordered = true;
                m_buttonSelectAll.Font = NSFont.SystemFontOfSize(13);
                m_buttonSelectAll.SetButtonType(NSButtonType.MomentaryPushIn);
                // Handlers use m_session at click time, so they follow any list later swapped in
                // by LoadConnectionList.
                m_buttonSelectAll.Activated += OnButtonSelectAll;

                m_buttonUnselectAll = new NSButton();
                m_buttonUnselectAll.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butUnselectAll;
                m_buttonUnselectAll.BezelStyle = NSBezelStyle.Rounded;
                m_buttonUnselectAll.Bordered = true;
                m_buttonUnselectAll.Font = NSFont.SystemFontOfSize(13);
                m_buttonUnselectAll.Activated += OnButtonDeselectAll;
			}
        }

        /// <summary>
        /// Replaces the inner controller and removes every existing subview of cvSessions before
        /// adding the new list, so only one list is shown; it also starts expanded and fully
        /// checked.
        /// </summary>
        public void LoadConnectionList(Connection[] connections)
        {
            m_session = new SelectSessionViewController(connections, false);
            foreach (NSView view in cvSessions.Subviews)
            {
                view.RemoveFromSuperview();
            }

            cvSessions.AddSubview(m_session.View);

            m_session.ExpandAll();
            m_session.SelectAll();
        }

		#endregion
	}
}
