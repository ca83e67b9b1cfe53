/*
 * Supplies a small borderless pop-up button, exposed as ListToolbarItem, that lists the
 * GlobalVaultConnectionType values. Initialize binds the button's items, labels and selection to
 * this controller through KVC keys. Choosing an item stores it in
 * OptionManager.OptionExtension.GlobalVaultFilter and refreshes the main form's global connection
 * view.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    public class GlobalVaultTypeListViewController : Client.BaseViewController
    {
        NSArray availableFilters;

        public GlobalVaultTypeListViewController(ConnectionEngine engine) : base(engine)
        {
        }

        readonly NSPopUpButton listToolbarItem = new NSPopUpButton();

        public NSPopUpButton ListToolbarItem => listToolbarItem;

        [Export("availableFilters")]
        NSArray AvailableFilters
        {
            get
            {
                // Built on first read and cached, since the enum's values are fixed.
                if (availableFilters == null)
                {
                    availableFilters = Client.UIHelper.GetEnumValues<GlobalVaultConnectionType>();
                }

                return availableFilters;
            }
        }

        [Export("filter")]
        Client.Scaffolds.EnumValueModel FilterValue
        {
            set
            {
                WillChangeValue("filter");

                // A null value, or a number not defined in the enum, falls back to All.
                if (value == null || !Enum.IsDefined(typeof(GlobalVaultConnectionType), value.Value))
                {
                    OptionManager.OptionExtension.GlobalVaultFilter = GlobalVaultConnectionType.All;
                }
                else
                {
                    OptionManager.OptionExtension.GlobalVaultFilter = (GlobalVaultConnectionType)value.Value;
                }

                DidChangeValue("filter");

                // The ?. chain skips the refresh when there is no main form or no global
                // connection source.
                UIManager.FrmMain?.GlobalConnectionSource?.RefreshView(true);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            listToolbarItem.Cell.ControlSize = NSControlSize.Small;
            listToolbarItem.Bordered = false;
            listToolbarItem.Alignment = NSTextAlignment.Justified;
            listToolbarItem.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin;
            // content supplies the item objects and contentValues their text labels.
            // selectedObject writes the user's choice back through the filter key.
            listToolbarItem.Bind("content", this, "self.availableFilters", null);
            listToolbarItem.Bind("contentValues", this, "self.availableFilters.text", null);
            listToolbarItem.Bind("selectedObject", this, "self.filter", null);
        }
    }
}
