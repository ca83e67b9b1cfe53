/*
 * Lets the user pick one Keeper data-key delivery channel from a combo box. LoadSettings wraps
 * each channel in an item whose text is the localized channel name and selects the first row, and
 * ChannelInfo reads the selected item back.
 */
using System.Collections.Generic;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using KeeperSecurity.Authentication;
using Gtk;

namespace Client.Windows;

public class KeeperDataKeyWindow : BaseModalDialog
{
    /// <summary>
    /// Column of storeChannel that holds the item object; LoadSettings appends the text in column 0
    /// and the item in column 1.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;

    [Builder.Object]
    private readonly Image imgTitle;
    [Builder.Object]
    private readonly ComboBox cbChannel;
    [Builder.Object]
    private readonly ListStore storeChannel;

    public KeeperDataKeyWindow(IEnumerable<IDataKeyChannelInfo> channels) : this(channels, BuilderHelper.CreateBuilder())
    {
    }

    private KeeperDataKeyWindow(IEnumerable<IDataKeyChannelInfo> channels, Builder builder) : base(builder.GetRawOwnedObject(nameof(KeeperDataKeyWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        imgTitle.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.RDM).ToPixbuf();
        
        LoadSettings(channels);
    }

    /// <summary>
    /// Returns null when no row is active, as with an empty channel list, or when the active row
    /// holds no item.
    /// </summary>
    public IDataKeyChannelInfo ChannelInfo
    {
        get
        {
            if (!cbChannel.GetActiveIter(out var iter)) return null;

            if (storeChannel.GetValue(iter, COMBOBOX_COLUMN_VALUE) is KeeperDataKeyChannelItem item)
            {
                return item.ChannelInfo;
            }

            return null;
        }
    }

    private void LoadSettings(IEnumerable<IDataKeyChannelInfo> channels)
    {
        foreach (var iter in channels)
        {
            var item = new KeeperDataKeyChannelItem { ChannelInfo = iter };
            storeChannel.AppendValues(item.ToString(), item);
        }

        // Selects the first channel by default; with no channels no row becomes active.
        cbChannel.Active = 0;
    }

    private class KeeperDataKeyChannelItem
    {
        public IDataKeyChannelInfo ChannelInfo { get; set; }

        /// <summary>
        /// Maps the channel to a KeeperManager share channel value and shows its localized enum
        /// text, which is the row label in column 0.
        /// </summary>
        public override string ToString()
        {
            return LocalizationManager.GetEnumText(KeeperManager.ConvertDataKeyShareChannel(ChannelInfo.Channel));
        }
    }
}
