/*
 * Hosts the web browser connection editor as a tab view of three child settings controllers
 * (general, login, browser extensions), all built from the same type descriptor. LoadView builds
 * the view in code and binds each child's ConnectionModel and Connection to this controller, so
 * every tab edits one shared model. OK checks and edit-mode changes are passed to every child,
 * while saving copies the web-specific fields here.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(WebBrowserConnectionTypeDescriptor))]
    public class WebBrowserConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Fields, Properties and Constructors

        /// <summary>
        /// Filled only by the descriptor constructor; LoadView, the OK check, edit-mode changes and
        /// resizing all walk this array.
        /// </summary>
        readonly TabPage<BaseSettingsViewController>[] tabPages;
        private NSTabView tabView;

        public WebBrowserConnectionSettingsViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WebBrowserConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The empty storyboard name fits LoadView building the whole view in code.
        /// </summary>
        public WebBrowserConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, string.Empty, NSBundle.MainBundle)
        {
            tabPages = new []
            {
                new TabPage<BaseSettingsViewController>(UIResources.gbGeneral, new WebBrowserConnectionGeneralTabViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbLogin, new WebBrowserConnectionLoginTabViewController(ConnectionTypeDescriptor)),
                new TabPage<BaseSettingsViewController>(UIResources.gbBrowserExtensions, new WebBrowserConnectionBrowserExtensionsTabViewController(ConnectionTypeDescriptor))
            };
        }

        #endregion

        #region Base Class Overrides

        public override void LoadView()
        {
            // The tab view takes the root view's frame and resizes with it in both directions.
            View = new BaseView();
            tabView = new NSTabView
            {
                Frame = View.Frame,
                AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable
            };

            // Each tab switch resizes this view to the newly selected child's preferred size.
            tabView.DidSelect += (o, e) => UpdateViewSize();

            nfloat maxHeight = 0;
            nfloat maxWidth = 0;

            tabPages.ForEach(t =>
                {
                    var tabItem = new NSTabViewItem { Label = t.Label };

                    if (t.ViewController != null)
                    {
                        // Binding both keys to this controller makes each child observe the same
                        // connectionModel and Connection, so edits on one tab are seen by the
                        // others and by the save step.
                        t.ViewController.Bind(new NSString(nameof(ConnectionModel)), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
                        t.ViewController.Bind(new NSString("Connection"), this, nameof(Connection), ObjectHelper.NSDictionaryEmpty);

                        // Reading View loads the child's view here, so its frame size is known
                        // when the tab is added.
                        tabItem.View = t.ViewController.View;

                        if (tabItem.View.Frame.Height > maxHeight)
                        {
                            maxHeight = tabItem.View.Frame.Height;
                        }

                        if (tabItem.View.Frame.Width > maxWidth)
                        {
                            maxWidth = tabItem.View.Frame.Width;
                        }
                    }

                    tabView.Add(tabItem);
                });

            View.AddSubview(tabView);
        }

        public override bool OnBeforeOKClick()
        {
            var result = base.OnBeforeOKClick();
            // The &= operator does not short-circuit, so every child's OnBeforeOKClick runs even
            // after an earlier one fails; the login tab copies its autofill items there.
            tabPages.ForEach(t => { result &= t.ViewController.OnBeforeOKClick(); });

            if (!result)
            {
                return false;
            }

            return result;
        }

        public override bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            if (!base.SaveConnectionFromControls(connection, connectionType, connectionSubType))
            {
                return false;
            }

            // For any other connection type the URL is cleared and nothing else here is saved.
            if (connectionType != ConnectionType.WebBrowser)
            {
                connection.WebBrowserUrl = String.Empty;
                return true;
            }

            // Copies the web-specific settings from the shared model onto the connection being
            // saved.
            connection.WebBrowserApplication = (WebBrowserApplication)ConnectionModel.WebBrowserApplicationValue.Value;
            connection.Web.EnableWebBrowserExtension = ConnectionModel.Web.EnableWebBrowserExtension;
            connection.Web.IgnoreCertificateErrors = ConnectionModel.Web.IgnoreCertificateErrors;
            connection.Web.PrivateSession = ConnectionModel.Web.PrivateSession;
            connection.ConnectionSubType = ConnectionModel.ConnectionSubType;

            return true;
        }

        protected override void ConnectionEditModeChanged()
        {
            base.ConnectionEditModeChanged();

            foreach (var tab in tabPages)
            {
                // Pushes the edit mode down; the login tab uses it to disable controls in batch
                // edit.
                tab.ViewController.ConnectionEditMode = ConnectionEditMode;
            }
        }

        #endregion

        #region Methods

        private void UpdateViewSize()
        {
            // Single requires exactly one tab page whose label matches the selected item, so
            // labels must be unique.
            var selectedTab = tabPages.Single(t => t.Label == tabView.Selected.Label);

            // Adds fixed padding to the child's preferred size; for example, a 500×300 child gives
            // a 520×346 view.
            View.PreferredSize = new CoreGraphics.CGSize(selectedTab.ViewController.View.PreferredSize.Width + 20, selectedTab.ViewController.View.PreferredSize.Height + 46);
        }

        #endregion
    }
}
