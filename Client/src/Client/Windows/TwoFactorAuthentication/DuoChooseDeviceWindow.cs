/*
 * Lets the user pick one Duo device from a list in a modal dialog. The constructor adds one row
 * per device to boxDevices. Each row is a DuoDeviceEntry whose button raises OnUseDevice with its
 * device. GetSelectedDuoDevice then stores that device in SelectedDevice and closes with Ok; if
 * the dialog closes any other way, SelectedDevice stays null.
 */
using System;
using System.Collections.Generic;
using Builder = Gtk.Builder;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.TwoFactorAuthentication
{
    public class DuoChooseDeviceWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Builder.ObjectAttribute] private readonly Box boxDevices;
#pragma warning restore CS0169
        
        public DuoChooseDeviceWindow(List<DuoDevice> duoDevices) : 
            this(duoDevices, BuilderHelper.CreateBuilder()) {}

        private DuoChooseDeviceWindow(List<DuoDevice> duoDevices, Builder builder) :
            base(builder.GetRawOwnedObject("DuoChooseDeviceWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            Devices = duoDevices;

            // With an empty list no row is added, so nothing can set SelectedDevice.
            foreach (var duoDevice in Devices)
            {
                var duoDeviceEntry = new DuoDeviceEntry(duoDevice);
                duoDeviceEntry.OnUseDevice += GetSelectedDuoDevice;
                boxDevices.Add(duoDeviceEntry);
            }
        }

        public DuoDevice SelectedDevice { get; set; }

        private List<DuoDevice> Devices { get; set; }

        private void GetSelectedDuoDevice(DuoDevice device)
        {
            SelectedDevice = device;
            Respond(ResponseType.Ok);
            Hide();
        }

        /// <summary>
        /// One row holds a label with the device name on the left and a button pushed to the right
        /// edge by Hexpand and Align.End. Visible is set on each widget because widgets built in
        /// code start hidden in GTK.
        /// </summary>
        private class DuoDeviceEntry : Box
        {
            private readonly Button button;

            internal DuoDeviceEntry(DuoDevice duoDevice) : base(Orientation.Horizontal, 5)
            {
                Visible = true;
                BorderWidth = 10;

                Add(new Label($"Device {duoDevice.DisplayName}"){Visible=true, Halign=Align.Start});
                
                button = new Button(){Visible=true, Hexpand=true, Halign=Align.End};
                var buty = new Box(Orientation.Horizontal, 5){Visible=true};
                buty.Add(new Image((Gdk.Pixbuf)ImageResources.RibbonDuoSelectDeviceSmall){Visible=true});
                buty.Add(new Label(UIResources.butUseThisDevice){Visible=true});
                button.Add(buty);
                Add(button);
                
                DuoDevice = duoDevice;

                // The handler is read at click time, so OnUseDevice can be assigned after
                // construction. If none is assigned, a click does nothing.
                button.Clicked += (sender, args) => OnUseDevice?.Invoke(DuoDevice);
            }

            private DuoDevice DuoDevice { get; set; }
            public Action<DuoDevice> OnUseDevice { get; set; }
        }
    }
}
