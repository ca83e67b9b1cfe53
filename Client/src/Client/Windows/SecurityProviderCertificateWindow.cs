/*
 * Lets the user choose a certificate store location and store name, then type a thumbprint or pick
 * one through a certificate selection panel. Both combo boxes are filled from enum values through
 * PopulateLocalized. The store list leaves out the stores that CertificateManager excludes for the
 * current location. Changing either combo box updates the warning text and rebuilds the store list
 * for the chosen location, keeping the previous store selected when it is still offered. The
 * caller reads StoreName, StoreLocation and Thumbprint once the dialog is done.
 */
using System;
using System.Security.Cryptography.X509Certificates;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class SecurityProviderCertificateWindow : BaseModalDialog
    {
        const int COMBO_ENUM = 1;

        [Builder.Object] readonly ComboBox cbLocation;
        [Builder.Object] readonly ComboBox cbStore;
        [Builder.Object] readonly Box boxWarning;
        [Builder.Object] readonly Button butSelectCertificate;
        [Builder.Object] readonly Entry txtThumbprint;

        [Builder.Object] readonly ListStore locationStore;
        [Builder.Object] readonly ListStore storeStore;

        InfoTextView warning;

        public SecurityProviderCertificateWindow() : this(BuilderHelper.CreateBuilder()) { }

        SecurityProviderCertificateWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(SecurityProviderCertificateWindow)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            cbLocation.PopulateLocalized((StoreLocation value) => value == StoreLocation.CurrentUser);
            // Reads StoreLocation, so cbLocation must be populated first; otherwise the getter
            // would fall back to CurrentUser.
            cbStore.PopulateLocalized((StoreName value) => value == StoreName.My, CertificateManager.GetExludedStores(StoreLocation));

            warning = new InfoTextView
            {
                Text = StoreLocation == StoreLocation.CurrentUser ? MsgResources.LinuxCurrentUserUnavailableCertificateStores : MsgResources.LinuxLocalMachineUnavailableCertificateStores,
                SvgName = SvgNames.Warning,
                ImagePalette = ImagePaletteType.Adaptive | ImagePaletteType.AdaptiveToLightBackground,
            };
            boxWarning.Add(warning);

            cbLocation.Changed += OnSetControlStates;
            cbStore.Changed += OnSetControlStates;
        }

        public StoreName StoreName
        {
            get
            {
                if (cbStore.GetActiveIter(out TreeIter iter))
                {
                    // Column 1 of the list store holds the enum value behind the active row.
                    return (StoreName)storeStore.GetValue(iter, 1);
                }

                // With no active row the getter falls back to My, the same value the constructor
                // selects by default.
                return StoreName.My;
            }
        }

        public StoreLocation StoreLocation
        {
            get
            {
                if (cbLocation.GetActiveIter(out TreeIter iter))
                {
                    return (StoreLocation)locationStore.GetValue(iter, 1);
                }

                return StoreLocation.CurrentUser;
            }
        }

        public string Thumbprint => txtThumbprint.Text;

        void OnClickedSelectCertificate(object sender, EventArgs args)
        {
            var thumbprint = UIManager.ShowSelectCertificate(StoreName, StoreLocation);
            // A null or empty result leaves the current thumbprint untouched.
            if (!string.IsNullOrEmpty(thumbprint))
            {
                txtThumbprint.Text = thumbprint;
            }
        }

        void OnSetControlStates(object sender, EventArgs args)
        {
            warning.Text = StoreLocation == StoreLocation.CurrentUser ? MsgResources.LinuxCurrentUserUnavailableCertificateStores : MsgResources.LinuxLocalMachineUnavailableCertificateStores;

            // Detached while rebuilding, because clearing and refilling the store list could raise
            // Changed on cbStore and re-enter this handler midway.
            cbStore.Changed -= OnSetControlStates;

            // Captured before Clear, since afterwards there is no active row and the getter would
            // return My.
            var prevStore = StoreName;
            storeStore.Clear();
            cbStore.PopulateLocalized((StoreName value) => value == prevStore, CertificateManager.GetExludedStores(StoreLocation));

            cbStore.Changed += OnSetControlStates;
        }
    }
}
