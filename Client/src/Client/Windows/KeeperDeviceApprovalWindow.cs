/*
 * Builds a modal dialog from a GTK builder layout that lets the user pick one Keeper device
 * approval channel. The public constructor creates the builder; the private one binds the marked
 * widgets, translates them, sets the title icon and fills the combo box store with one row per
 * channel. The ChannelInfo property then reads the chosen row back from the store.
 */
using System;
using Client.Helpers;
using KeeperSecurity.Authentication;
using Gtk;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows
{
    /// <summary>
    /// Presents and manages the Keeper device approval dialog window.
    /// </summary>
    public class KeeperDeviceApprovalWindow : BaseModalDialog
    {
        /// <summary>
        /// The store's second column holds the item object and the first holds its display text,
        /// matching the AppendValues order in LoadSettings.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Private 
        [Builder.Object]
        private readonly Image imgTitle;

        [Builder.Object]
        private readonly ComboBox cbChannel;

        [Builder.Object]
        private readonly ListStore storeChannel;

        /// <summary>
        /// Wraps a channel so one store row keeps both its localized label and the original channel
        /// info.
        /// </summary>
        private class KeeperDeviceApprovalChannelItem
        {
            public IDeviceApprovalChannelInfo ChannelInfo { get; set; }

            public override string ToString()
            {
                if (ChannelInfo != null)
                    return LocalizationManager.GetEnumText(KeeperManager.ConvertDeviceApprovalChannel(ChannelInfo.Channel));

                return string.Empty;
            }
        }

        #endregion

        #region Constructor
        public KeeperDeviceApprovalWindow(IDeviceApprovalChannelInfo[] channels) : this(channels, BuilderHelper.CreateBuilder()) { }
        private KeeperDeviceApprovalWindow(IDeviceApprovalChannelInfo[] channels, Builder builder) : base(builder.GetRawOwnedObject("KeeperDeviceApprovalWindow"))
        {
            // Must run before any widget field is used, because it fills the Builder.Object
            // fields.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Icons
            imgTitle.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.RDM).ToPixbuf();

            LoadSettings(channels);
        }
        #endregion

        #region Public properties
        public IDeviceApprovalChannelInfo ChannelInfo
        {
            get
            {
                // Returns null when no row is active.
                if (!cbChannel.GetActiveIter(out var iter))
                    return null;

                return (storeChannel.GetValue(iter, COMBOBOX_COLUMN_VALUE) as KeeperDeviceApprovalChannelItem)?.ChannelInfo;
            }
        }
        #endregion

        #region Private methods

        private void LoadSettings(IDeviceApprovalChannelInfo[] channels)
        {
            foreach (var channel in channels)
            {
                var item = new KeeperDeviceApprovalChannelItem
                {
                    ChannelInfo = channel
                };

                storeChannel.AppendValues(item.ToString(), item);
            }

            // Preselects the first channel, so ChannelInfo returns it unless the user picks
            // another.
            cbChannel.Active = 0;
        }

        #endregion
    }
}
