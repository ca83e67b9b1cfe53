/*
 * Runs a modal dialog that collects a certificate store location, a store name and a thumbprint.
 * Both combos are filled from their enum types, and the store list leaves out the stores that
 * CertificateManager excludes for the chosen location. Each selection is read back as the enum
 * value in column COMBO_ENUM of the matching ListStore. Changing either combo updates the warning
 * text and refills the store combo for the current location. The thumbprint can be typed in, or
 * filled by the certificate picker, which searches the selected store and location.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using System.Security.Cryptography.X509Certificates;

namespace Client.Windows
{
    public class SecurityProviderCertificateWindow : BaseModalDialog
    {
        /// <summary>
        /// Column index that holds the enum value in both locationStore and storeStore, so
        /// StoreName and StoreLocation cast what they read from this column.
        /// </summary>
        private const int COMBO_ENUM = 1;

        #region UI Declarations

        [Builder.Object] private readonly ComboBox cbLocation;
        [Builder.Object] private readonly ComboBox cbStore;
        [Builder.Object] private readonly Box boxWarning;
        [Builder.Object] private readonly Button butSelectCertificate;
        [Builder.Object] private readonly Entry txtThumbprint;
        [Builder.Object] private readonly ListStore locationStore;
        [Builder.Object] private readonly ListStore storeStore;

        #endregion

        private InfoTextView warning;

        public SecurityProviderCertificateWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SecurityProviderCertificateWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(SecurityProviderCertificateWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            WidgetUtils.PopulateLocalized<StoreLocation>(cbLocation, value => value == StoreLocation.CurrentUser);
            // StoreLocation reads cbLocation, so the location combo is filled first and the
            // excluded stores match its active row; if no row were active it would fall back to
            // CurrentUser.
            WidgetUtils.PopulateLocalized<StoreName>(cbStore, value => value == StoreName.My, CertificateManager.GetExludedStores(StoreLocation));
            
            warning = new InfoTextView
            {
                Text = (StoreLocation == StoreLocation.CurrentUser
                    ? Daldevel.RemoteDesktopManager.Properties.MsgResources.LinuxCurrentUserUnavailableCertificateStores
                    : Daldevel.RemoteDesktopManager.Properties.MsgResources.LinuxLocalMachineUnavailableCertificateStores),
                SvgName = SvgNames.Warning,
                ImagePalette = Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Type1 | Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Type2,
            };
            boxWarning.Add(warning);

            // Handlers are attached only after both combos are filled, so the initial population
            // does not run OnSetControlStates.
            cbLocation.Changed += OnSetControlStates;
            cbStore.Changed += OnSetControlStates;
        }

        /// <summary>
        /// With no active row these fall back to My and CurrentUser, the same defaults the
        /// constructor preselects.
        /// </summary>
        public StoreName StoreName => cbStore.GetActiveIter(out var iter) ? (StoreName)storeStore.GetValue(iter, COMBO_ENUM) : StoreName.My;
        public StoreLocation StoreLocation => cbLocation.GetActiveIter(out var iter) ? (StoreLocation)locationStore.GetValue(iter, COMBO_ENUM) : StoreLocation.CurrentUser;
        public string Thumbprint => txtThumbprint.Text;



        private void OnClickedSelectCertificate(object sender, EventArgs args)
        {
            // The picker's result replaces the entry text only when a certificate was chosen.
            var thumbprint = UIManager.ShowSelectCertificate(StoreName, StoreLocation);
            if (!string.IsNullOrEmpty(thumbprint))
                txtThumbprint.Text = thumbprint;
        }

        private void OnSetControlStates(object sender, EventArgs args)
        {
            warning.Text = (StoreLocation == StoreLocation.CurrentUser
                ? Daldevel.RemoteDesktopManager.Properties.MsgResources.LinuxCurrentUserUnavailableCertificateStores
                : Daldevel.RemoteDesktopManager.Properties.MsgResources.LinuxLocalMachineUnavailableCertificateStores);

            // Detached while refilling, because clearing and repopulating cbStore can raise its
            // own Changed event and re-enter this handler.
            cbStore.Changed -= OnSetControlStates;
            // The current store is captured before Clear, since afterwards no row is active and
            // StoreName would return My instead of the user's choice.
            var storeName = StoreName;
            storeStore.Clear();
            WidgetUtils.PopulateLocalized<StoreName>(cbStore, value => value == storeName, CertificateManager.GetExludedStores(StoreLocation));
            cbStore.Changed += OnSetControlStates;
        }

    }
}
