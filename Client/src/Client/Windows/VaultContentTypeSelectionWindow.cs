/*
 * Lets the user pick the content type of a new vault from four flow box items and, optionally,
 * stop the dialog from appearing again. Each item carries its VaultContentType in Tag. Activating
 * an item responds with Ok, and the Ok response saves the checkbox state to the options. Callers
 * read SelectedItem and DontShowVaultContentTypeSelection after the dialog returns.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Window = Gtk.Window;

namespace Client.Windows
{
    public class VaultContentTypeSelectionWindow : BaseModalDialog
    {
        #pragma warning disable CS0169, CS0649, IDE0051, IDE0044

        [UI] private readonly FlowBox fbVaultContentTypes = default;
        [UI] private readonly CheckButton chkDontShowAgain = default;

        #pragma warning restore CS0169, CS0649, IDE0051, IDE0044

        public VaultContentTypeSelectionWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private VaultContentTypeSelectionWindow(Builder builder) : base(builder.GetRawOwnedObject("VaultContentTypeSelectionWindow"))
        {
            builder.Autoconnect(this);
            
            this.Translate();

            // Items are added in this order: default vault, secrets, business, credentials, each
            // with TextLengthLimit turned off.
            this.fbVaultContentTypes.Add(new FlowBoxListItem<VaultContentType>()
            {
                Name = UIResources.lblVault + " (" + UIResources.lblDefault + ")",
                Description = MsgResources.AStandardVaultWhereAllEntryTypesAreAvailable,
                Image = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Repository),
                Tag = VaultContentType.Default,
                TextLengthLimit = false
            });

            this.fbVaultContentTypes.Add(new FlowBoxListItem<VaultContentType>()
            {
                Name = UIResources.lblSecretsVault,
                Description = MsgResources.SecretsEntriesUsedInDevOpsAndCLIProcesses,
                Image = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.VaultSecret),
                Tag = VaultContentType.Secrets,
                TextLengthLimit = false
            });

            this.fbVaultContentTypes.Add(new FlowBoxListItem<VaultContentType>()
            {
                Name = UIResources.lblBusinessVault,
                Description = MsgResources.EntriesSuchAsInformationContactsAssetsOrDocumentsHelpfulInBusinessOrganization,
                Image = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.VaultBusiness),
                Tag = VaultContentType.Business,
                TextLengthLimit = false
            });

            this.fbVaultContentTypes.Add(new FlowBoxListItem<VaultContentType>()
            {
                Name = UIResources.lblCredentialsVault,
                Description = MsgResources.EntriesForAllCredentialTypesNotOnlySecretsSpecific,
                Image = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.VaultCredentials),
                Tag = VaultContentType.Credentials,
                TextLengthLimit = false
            });
        }

        /// <summary>
        /// Reads the checkbox directly, so it reports the box's state whether or not the dialog was
        /// confirmed.
        /// </summary>
        public bool DontShowVaultContentTypeSelection => this.chkDontShowAgain.Active;

        public VaultContentType SelectedItem
        {
            get
            {
                // With nothing selected, or with a selected child that is not a vault item, the
                // default content type is returned rather than failing.
                if (this.fbVaultContentTypes.SelectedChildren.Length < 1) 
                    return VaultContentType.Default;

                if (this.fbVaultContentTypes.SelectedChildren[0] is not FlowBoxListItem<VaultContentType> item)
                    return VaultContentType.Default;

                return item.Tag;
            }
        }

        /// <summary>
        /// Activating a vault item closes the dialog at once with Ok, so a single activation both
        /// chooses and confirms; any other child is ignored.
        /// </summary>
        private void OnVaultContentTypeSelected(object o, ChildActivatedArgs args)
        {
            if (args.Child is not FlowBoxListItem<VaultContentType>)
                return;

            this.Respond(ResponseType.Ok);
        }

        /// <summary>
        /// Only an Ok response stores the checkbox, so closing or cancelling the dialog leaves the
        /// saved preference unchanged.
        /// </summary>
        private void OnResponse(object o, ResponseArgs args)
        {
            if (args.ResponseId == ResponseType.Ok)
            {
                OptionManager.Options.DontShowVaultContentTypeSelection = this.chkDontShowAgain.Active;
            }
        }
    }
}
