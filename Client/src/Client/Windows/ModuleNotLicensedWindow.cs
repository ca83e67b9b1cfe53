/*
 * Tells the user that a product module is not licensed. The dialog shows an error icon, the
 * product's warning text and a help action, plus a button to manage licenses when the user may do
 * so. The product type and engine are stored once in the constructor and used by the handlers.
 */
using System;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Business.ProductLicense;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public class ModuleNotLicensedWindow : BaseModalDialog
    {
        #region Variables

        [UI] private readonly Label lblModuleIntegrationNotLicensed = null;
        [UI] private readonly Image imgInvalidLicense = null;
        [UI] private readonly Button butManageLicenses = null;

        private readonly ConnectionEngine engine;

        #endregion

        #region Constructor

        public ModuleNotLicensedWindow(ProductTypes productType, ConnectionEngine engine) : this(engine, productType, BuilderHelper.CreateBuilder())
        {
            
        }

        private ModuleNotLicensedWindow(ConnectionEngine engine, ProductTypes productType, Builder builder) : base(builder.GetRawOwnedObject(nameof(ModuleNotLicensedWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            ProductType = productType;
            this.engine = engine;

            imgInvalidLicense.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Error).ToPixbuf();

            // ProductType is assigned above, so the warning text is built for the right product.
            lblModuleIntegrationNotLicensed.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductType) + " " + MsgResources.PleaseEnterValidLicense;

            // The manage button appears only when the engine is online and its role has the
            // manage-licences right.
            butManageLicenses.Visible = !this.engine.IsOffline && this.engine.Role.HasAccess(SecurityRoleDataSourceRight.ManageLicencesRights);
        }
        #endregion

        #region Properties

        private ProductTypes ProductType { get; set; }
        #endregion

        #region Event

        private void OnManageLicenses(object sender, EventArgs args)
        {
            // The license manager is queued through ThreadManager rather than called inline, and
            // this dialog then responds Ok and hides.
            ThreadManager.Push( () => ActionManager.ManageLicenses(true), 100);
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnHelp(object sender, EventArgs args)
        {
            RegistrationManager.LaunchHelpForProduct(ProductType);
        }

        #endregion
    }
}
