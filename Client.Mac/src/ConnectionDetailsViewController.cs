/*
 * Hosts three connection detail tabs (description, meta information and sub-connections) in one
 * tab view, each tab driven by its own ConnectionModelViewController. Each constructor builds the
 * same tab list, and only the source constructor stores the connection source. LoadView binds a
 * property of this controller to the source, then binds the same-named property of every tab
 * controller to this controller, so a value from the source reaches every tab. When a tab is
 * selected, that tab's layout is refreshed. Release undoes the bindings that LoadView set up.
 */
namespace Daldevel.RemoteDesktopManager
{
    using Client;
    using Client.Scaffolds;
    using Core;
    using System;
    using System.Collections.Generic;

    public class ConnectionDetailsViewController : BaseViewController
    {
        /// <summary>
        /// Key under which ConnectionModel is exported, so key-value bindings can reach the
        /// property by this name.
        /// </summary>
        const string ModelName = "connectionModel";

        /// <summary>
        /// Each of the three constructors builds the same tab view and tab list, so every
        /// construction path has tabs ready before LoadView runs.
        /// </summary>
        public ConnectionDetailsViewController(IntPtr handle) : base(handle)
        {
            detailTabs = new AppKit.NSTabView();
            this.tabPages = new List<TabPage<ConnectionModelViewController>>
            {
                new TabPage<ConnectionModelViewController>(Properties.UIResources.gbDescription, new ConnectionDescriptionViewController()),
                new TabPage<ConnectionModelViewController>(Properties.UIResources.gbInformation, new ConnectionMetaInformationViewController(false)),
                new TabPage<ConnectionModelViewController>(Properties.UIResources.gbSubConnections, new ConnectionSubConnectionsViewController(ConnectionSubConnectionsViewController.SubConnectionView.Mac))
            };
        }

        [Foundation.Export("initWithCoder:")]
        public ConnectionDetailsViewController(Foundation.NSCoder coder) : base(coder)
        {
            detailTabs = new AppKit.NSTabView();
            this.tabPages = new List<TabPage<ConnectionModelViewController>>
            {
                new TabPage<ConnectionModelViewController>(Properties.UIResources.gbDescription, new ConnectionDescriptionViewController()),
                new TabPage<ConnectionModelViewController>(Properties.UIResources.gbInformation, new ConnectionMetaInformationViewController(false)),
                new TabPage<ConnectionModelViewController>(Properties.UIResources.gbSubConnections, new ConnectionSubConnectionsViewController(ConnectionSubConnectionsViewController.SubConnectionView.Mac))
            };
        }

        /// <summary>
        /// This is the only constructor that sets modelSource. The other two leave it null.
        /// </summary>
        public ConnectionDetailsViewController(Forms.IConnectionSourceMac source)
        {
            detailTabs = new AppKit.NSTabView();
            this.tabPages = new List<TabPage<ConnectionModelViewController>>
            {
                new TabPage<ConnectionModelViewController>(Properties.UIResources.gbDescription, new ConnectionDescriptionViewController()),
                new TabPage<ConnectionModelViewController>(Properties.UIResources.gbInformation, new ConnectionMetaInformationViewController(false)),
                new TabPage<ConnectionModelViewController>(Properties.UIResources.gbSubConnections, new ConnectionSubConnectionsViewController(ConnectionSubConnectionsViewController.SubConnectionView.Mac))
            };
            this.modelSource = source;
        }

        /// <summary>
        /// Exported for key-value coding under ModelName. It only stores and returns the field and
        /// does no notification of its own.
        /// </summary>
        [Foundation.Export(ModelName)]
        public Client.Scaffolds.ConnectionModel ConnectionModel
        {
            get { return connectionModel; }
            set { connectionModel = value; }
        }

        public AppKit.NSTabView DetailTabs
        {
            get { return detailTabs; }
        }

        public override void LoadView()
        {
            // Starts with an empty frame. The autoresizing mask below makes the tab view follow
            // the container's size once the container is sized.
            var view = new BaseView(CoreGraphics.CGRect.Empty);

            this.detailTabs.AutoresizingMask = AppKit.NSViewResizingMask.WidthSizable | AppKit.NSViewResizingMask.HeightSizable;
            // No tab strip or border is drawn, so only the selected item's view shows.
            this.detailTabs.TabViewType = AppKit.NSTabViewType.NSNoTabsNoBorder;
            view.AddSubview(this.detailTabs);

            // The binding name and the key path on the source come from the string table.
            // modelSource is cast to NSObject, because binding needs an Objective-C object.
            this.Bind(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3806).ToNSString(), (Foundation.NSObject)this.modelSource, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12641), ObjectHelper.NSDictionaryEmpty);

            this.tabPages.ForEach(item =>
            {
                var tabItem = new AppKit.NSTabViewItem
                    {
                        Label = item.Label
                    };

                item.ViewController.View.AutoresizingMask = AppKit.NSViewResizingMask.WidthSizable | AppKit.NSViewResizingMask.HeightSizable;
                // The binding name and the key path are the same entry, so each tab's property of
                // that name follows this controller's property of that name.
                item.ViewController.Bind(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3806).ToNSString(), this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3806), ObjectHelper.NSDictionaryEmpty);
                tabItem.View = item.ViewController.View;
                this.detailTabs.Add(tabItem);
            });

            // Tabs are added in the same order as tabPages, so the item's index in the tab view
            // also indexes tabPages. For example, selecting the third item refreshes the
            // sub-connections controller.
            this.detailTabs.DidSelect += (sender, e) =>
            {
                this.tabPages[(int)this.detailTabs.IndexOf(e.Item)].ViewController.UpdateLayout();
            };

            this.View = view;
        }

        /// <summary>
        /// When the base release fails, this returns false and leaves every binding in place.
        /// Otherwise it unbinds the tabs first and then this controller's own binding from
        /// LoadView.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            this.tabPages.ForEach(item =>
            {
                item.ViewController.Unbind(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3806).ToNSString());
            });
            this.Unbind(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3806).ToNSString());
            return true;
        }

        /// <summary>
        /// Connection source that LoadView binds to. It is null unless the source constructor was
        /// used.
        /// </summary>
        private readonly Forms.IConnectionSourceMac modelSource;
        private readonly AppKit.NSTabView detailTabs;
        /// <summary>
        /// Label and controller pairs in display order. Their order is the index mapping that the
        /// DidSelect handler uses.
        /// </summary>
        private readonly List<TabPage<ConnectionModelViewController>> tabPages;
        private ConnectionModel connectionModel;
    }
}
