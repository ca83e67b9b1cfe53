/*
 * Builds a dialog page that lets the user choose which Keeper data-key channel to use from a
 * supplied list. The constructor wraps each channel in an NSObject item and selects the first one.
 * LoadView binds a pop-up button's content, display text and selection to the exported properties,
 * and ChannelInfo exposes the chosen channel. An empty list leaves both the selection and
 * ChannelInfo null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation;
using KeeperSecurity.Authentication;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public class KeeperDataKeyViewController : BaseViewController
    {
        /// <summary>
        /// Exported so the pop-up's content binding can read the items by key path.
        /// </summary>
        [Export("availableChannelItems")]
        private ChannelItem[] AvailableChannelItems => _availableChannelItems;

        private ChannelItem _selectedChannelItem;

        [Export("selectedChannelItem")]
        private ChannelItem SelectedChannelItem
        {
            get { return _selectedChannelItem; }
            // The change notifications let the binding show the constructor's default, and user
            // picks write back through this setter.
            set
            {
                WillChangeValue("selectedChannelItem");
                _selectedChannelItem = value;
                DidChangeValue("selectedChannelItem");
            }
        }

        /// <summary>
        /// Null when the list was empty or nothing is selected.
        /// </summary>
        public IDataKeyChannelInfo ChannelInfo => SelectedChannelItem?.ChannelInfo;

        private readonly ChannelItem[] _availableChannelItems;

        public KeeperDataKeyViewController(IntPtr handle) : base(handle)
        {
        }

        public KeeperDataKeyViewController(NSCoder coder) : base(coder)
        {
        }

        public KeeperDataKeyViewController(IEnumerable<IDataKeyChannelInfo> channels)
            : base(string.Empty, NSBundle.MainBundle)
        {
            // The channels are enumerated once into a fixed array; a null sequence makes Select
            // throw.
            _availableChannelItems = channels.Select(c => new ChannelItem(c)).ToArray();
            // FirstOrDefault gives null for an empty list, so the pop-up starts with no selection.
            SelectedChannelItem = _availableChannelItems.FirstOrDefault();
        }

        /// <summary>
        /// Wraps a channel in an NSObject so Cocoa bindings can read its exported "text" key.
        /// </summary>
        private class ChannelItem : NSObject
        {
            private readonly IDataKeyChannelInfo _ccr;

            public ChannelItem(IDataKeyChannelInfo ccr)
            {
                _ccr = ccr;
            }

            public IDataKeyChannelInfo ChannelInfo => _ccr;

            /// <summary>
            /// Converts the channel's enum through KeeperManager and localizes it for display; a
            /// null channel shows an empty string.
            /// </summary>
            [Export("text")]
            public string Text => _ccr != null
                ? LocalizationManager.GetEnumText(KeeperManager.ConvertDataKeyShareChannel(_ccr.Channel))
                : string.Empty;
        }

        public override void LoadView()
        {
            PreferredContentSize = new CoreGraphics.CGSize(420, 300);

            View = new Client.BaseView(new CGRect(new CGPoint(0, 0), new CGSize(420, 200)))
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            var header = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Image = ImageResources.CredentialKeeperLarge,
                Title = UIResources.gbKeeperDataKey
            };

            View.AddSubview(header);
            header.AddConstraint(NSLayoutConstraint.Create(header, NSLayoutAttribute.Height,
                NSLayoutRelation.Equal, 1, 75));
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Right, 1, 0)
            });

            var grid = new UIGrid.UIGrid("grid");

            var uiBox = grid.CreateBox(null);

            var btn = new UIPopUpButtonCell(200);
            // "content" supplies the item objects, "contentValues" shows each item's text, and
            // "selectedObject" ties the choice two-way to SelectedChannelItem.
            btn.NativeButton.Bind("content", this, "availableChannelItems");
            btn.NativeButton.Bind("contentValues", this, "availableChannelItems.text");
            btn.NativeButton.Bind("selectedObject", this, "selectedChannelItem");

            uiBox.CreateStandardRow(
                new UILabelCell(UIResources.lblChannel, 160, true), btn);

            var uiv = grid.EmbedUnder(View, header, null);

            // After 100 ms the height becomes the grid document height plus the 75-point header;
            // the update is marshalled through ThreadManager.Invoke because the continuation runs
            // on a pool thread.
            Task.Delay(100)
                .ContinueWith(t => { ThreadManager.Invoke(() => 
                    { PreferredContentSize = new CoreGraphics.CGSize(420, uiv.ContentView.DocumentView.Frame.Height + 75); }); });
        }
    }
}
