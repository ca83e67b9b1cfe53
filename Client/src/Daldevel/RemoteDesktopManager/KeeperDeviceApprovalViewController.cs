/*
 * Lets the user pick one of the device approval channels passed to the constructor, shown in a
 * pop-up button wired through Cocoa bindings to exported KVO properties. The constructor wraps
 * each channel in an NSObject item and preselects the first one. LoadView builds a header and a
 * one-row grid, then resizes the controller after a short delay. Callers read the chosen channel
 * back through ChannelInfo, which is null when no channels were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;
using KeeperSecurity.Authentication;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class KeeperDeviceApprovalViewController : BaseViewController
    {
        public KeeperDeviceApprovalViewController(IntPtr handle) : base (handle)
        {
        }

        public KeeperDeviceApprovalViewController(NSCoder coder) : base (coder)
        {
        }

        public KeeperDeviceApprovalViewController(IEnumerable<IDeviceApprovalChannelInfo> channels)
            : base(String.Empty, NSBundle.MainBundle)
        {
            // Items are NSObject subclasses so bindings can read their exported "text" key. An
            // empty sequence gives an empty array and a null selection.
            AvailableChannelItems = channels.Select(c => new ChannelItem(c)).ToArray();
            SelectedChannelItem = AvailableChannelItems.FirstOrDefault();
        }

        /// <summary>
        /// Null when nothing is selected, for example when the constructor received no channels.
        /// </summary>
        public IDeviceApprovalChannelInfo ChannelInfo => SelectedChannelItem?.ChannelInfo;

        [Export("availableChannelItems")]
        ChannelItem[] AvailableChannelItems { get; }

        ChannelItem _selectedChannelItem;
        [Export("selectedChannelItem")]
        ChannelItem SelectedChannelItem
        {
            get => _selectedChannelItem;
            set
            {
                // The WillChangeValue/DidChangeValue pair posts KVO notifications so the pop-up's
                // "selectedObject" binding follows changes made in code. A plain field assignment
                // would leave the button showing the old choice.
                WillChangeValue("selectedChannelItem");
                _selectedChannelItem = value;
                DidChangeValue("selectedChannelItem");
            }
        }

        public override void LoadView()
        {
            // An initial size only; the delayed callback below replaces it with the grid's
            // measured height.
            PreferredContentSize = new CGSize(420, 300);

            View = new BaseView(new CGRect(new CGPoint(0, 0), new CGSize(420, 200)));
            View.TranslatesAutoresizingMaskIntoConstraints = false;

            var headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Image = ImageResources.CredentialKeeperLarge;
            headerView.Title = UIResources.gbKeeperDeviceApproval;
            View.AddSubview(headerView);
            headerView.AddConstraint(NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 75));
            View.AddConstraints(new[] {
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
            });

            var grid = new UIGrid.UIGrid("optionsGrid");
            var box = grid.CreateBox(null);

            var cbChannelType = new UIPopUpButtonCell(200);
            cbChannelType.NativeButton.Bind("content", this, "availableChannelItems");
            // Each entry's displayed title comes from the item's exported "text" property, bound
            // per element of the same array bound as "content".
            cbChannelType.NativeButton.Bind("contentValues", this, "availableChannelItems.text");
            // This binding is two-way, so a pick in the pop-up writes back through the
            // SelectedChannelItem setter, which is what ChannelInfo reads.
            cbChannelType.NativeButton.Bind("selectedObject", this, "selectedChannelItem");

            var rowChannel = box.CreateStandardRow(new UILabelCell(UIResources.lblChannel, 160), cbChannelType);

            var grd = grid.EmbedUnder(View, headerView);

            // The 100 ms delay gives layout time to set the grid's document view frame before it
            // is measured. The resize is handed to ThreadManager.Invoke rather than run on the
            // continuation's thread.
            Task.Delay(100).ContinueWith(_ => ThreadManager.Invoke(() =>
            {
                // Adds 75 for the header's fixed height; for example, a 120-point grid gives a
                // height of 195.
                PreferredContentSize = new CGSize(420, grd.ContentView.DocumentView.Frame.Height + 75);
            }));
        }

        class ChannelItem : NSObject
        {
            public ChannelItem(IDeviceApprovalChannelInfo info)
            {
                ChannelInfo = info;
            }
            public IDeviceApprovalChannelInfo ChannelInfo { get; }

            [Export("text")]
            public string Text => ChannelInfo == null ?
                string.Empty : LocalizationManager.GetEnumText(KeeperManager.ConvertDeviceApprovalChannel(ChannelInfo.Channel));
        }
    }
}
