/*
 * Lets the user choose which of a set of connections go into a playlist. LoadConnections wraps
 * each connection in a SelectedConnectionModel, all initially selected, and stores them in the
 * array exported as listModel. When OK is clicked, OnBeforeOKClick walks that array in order and
 * builds SelectedConnectionPlayList from the entries still selected. LastOpenedPlayListView is the
 * registered view class that the View property casts to, and TitleHeader supplies the exported
 * title.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LastOpenedPlayListView")]

    public class LastOpenedPlayListView : BaseView
    {
        public LastOpenedPlayListView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LastOpenedPlayListView(NSCoder coder) : base(coder)
        {
        
        }

        #region Boilerplate

        void ReleaseDesignerOutlets()
        {
        }

        #endregion
    }

    [Register("LastOpenedPlayListViewController")]
    public class LastOpenedPlayListViewController : BaseViewController
    {
        #region Properties
        [Outlet] HeaderView headerView { get; set; }

        /// <summary>
        /// Shows the default playlist name in the formatted message when that option is set, and
        /// the generic wizard title when it is null or empty.
        /// </summary>
        [Export("title")]
        public string TitleHeader
        {
            get
            {
                if (String.IsNullOrEmpty(OptionManager.Options.DefaultPlayList))
                    return UIResources.FrmLastOpenedPlayList_WizardTitle;
                else
                    return String.Format(MsgResources.DefaultPlayListX, OptionManager.Options.DefaultPlayList);
            }
        }

        [Export("listModel")]
        NSMutableArray ConnectionsList { get; set; }

        public ConnectionPlayList SelectedConnectionPlayList { get; set; }

        public new LastOpenedPlayListView View
        {
            get { return (LastOpenedPlayListView)base.View; }
        }
        #endregion

        /// <summary>
        /// Connection model with an exported selected flag, set to true in the constructor so every
        /// loaded connection starts included.
        /// </summary>
        public class SelectedConnectionModel : ConnectionModel
        {

            public SelectedConnectionModel(Connection connection) : base(connection)
            {
                Selected = true;
            }

            private bool _selected;
            [Export("selected")]
            public bool Selected
            {
                get { return _selected; }
                set { _selected = value; }
            }
        }

        public LastOpenedPlayListViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LastOpenedPlayListViewController(NSCoder coder) : base(coder)
        {
        }

        public LastOpenedPlayListViewController() : base("LastOpenedPlayListView", NSBundle.MainBundle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmLastOpenedPlayList_WizardTitle;
            headerView.Image = ImageResources.RibbonPlayListLarge;
            // DialogHost is used without a null check here, so this controller expects to be shown
            // inside a dialog.
            DialogHost.OKButton.Title = UIResources.butOpen;
        }


        /// <summary>
        /// Replaces the whole list on each call; it must run before OK is clicked, because
        /// OnBeforeOKClick reads ConnectionsList.
        /// </summary>
        public void LoadConnections(Connection[] connections)
        {
            ConnectionsList = new NSMutableArray();
            foreach (var conn in connections)
            {
                ConnectionsList.Add(new SelectedConnectionModel( conn ));
            }

        }

        public override bool OnBeforeOKClick()
        {
            // A fresh playlist on each click, so clicking OK again after changing selections keeps
            // no earlier items.
            SelectedConnectionPlayList = new ConnectionPlayList();

            for (uint i = 0; i < ConnectionsList.Count; i++)
            {
                var conn = ConnectionsList.GetItem<SelectedConnectionModel>(i);
                if (conn.Selected)
                {
                    // Each item records the connection's DataSourceID, ID and GroupMain; array
                    // order is kept, so selecting entries 0 and 2 of three adds them in that
                    // order.
                    SelectedConnectionPlayList.AddItem(new ConnectionPlayListItem(conn.Connection.DataSourceID, conn.Connection.ID, conn.Connection.GroupMain) {  });
                }
            }

            // The base result decides whether OK proceeds; the playlist has already been built
            // either way.
            return base.OnBeforeOKClick();
        }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
        
    }
}
