/*
 * Edits the Windows Explorer add-on settings of a connection, which are kept as XML in the
 * add-on's Properties. The XML is parsed into a WindowsExplorerConfigurationModel on first access
 * and written back before OK completes. Two radio buttons choose local or remote mode. The click
 * handlers update the model's UseRemote flag, and SetControlsState then makes the radios and
 * enabled fields match that flag. The browse buttons write a chosen folder or host into the model.
 */
namespace Daldevel.RemoteDesktopManager
{
    using Core;
    using System;

    /// <summary>
    /// Marks this controller as the settings editor for the WindowsExplorerAddOn type.
    /// </summary>
    [Client.EditorForAddOn(typeof(global::RemoteDesktopManager.AddOn.WindowsExplorerAddOn))]
    [Foundation.Register("WindowsExplorerConnectionSettingsViewController")]
    public class WindowsExplorerConnectionSettingsViewController : BaseSettingsViewController
    {
        [Foundation.Outlet]
        private AppKit.NSButton btnBrowseLocal { get; set; }

        [Foundation.Outlet]
        private AppKit.NSButton btnBrowseRemote { get; set; }

        [Foundation.Outlet]
        private AppKit.NSButton chkHideNavPane { get; set; }

        [Foundation.Outlet]
        private Client.Controls.RDMPasswordView cvPasswordRemote { get; set; }

        [Foundation.Outlet]
        private AppKit.NSPopUpButton pubFileView { get; set; }

        [Foundation.Outlet]
        private AppKit.NSButton rbUseLocal { get; set; }

        [Foundation.Outlet]
        private AppKit.NSButton rbUseRemote { get; set; }

        [Foundation.Outlet]
        private AppKit.NSTextField txtFolder { get; set; }

        [Foundation.Outlet]
        private AppKit.NSTextField txtHostRemote { get; set; }

        [Foundation.Outlet]
        private AppKit.NSTextField txtPathLocal { get; set; }

        [Foundation.Outlet]
        private AppKit.NSTextField txtUsernameRemote { get; set; }

        public WindowsExplorerConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public WindowsExplorerConnectionSettingsViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the descriptor to the base with a resource name from the string table and the
        /// main bundle, where the view is looked up.
        /// </summary>
        public WindowsExplorerConnectionSettingsViewController(Business.AddOnConnectionTypeDescriptor descriptor) : base(descriptor, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3942), Foundation.NSBundle.MainBundle)
        {
        }

        [Foundation.Action("btnBrowseClick:")]
        private void btnBrowseClick(Foundation.NSObject sender)
        {
            // The callback's first entry is used as the chosen folder. It is written to both the
            // text field and the model, so the two agree straight away.
            DialogHelper.ShowOpenDirectoryPanel(false, true, arg =>
            {
                txtPathLocal.StringValue = arg[0];
                this.configurationModel.Folder = arg[0];
            });
        }

        [Foundation.Action("btnBrowseRemoteClick:")]
        private void btnBrowseRemoteClick(Foundation.NSObject sender)
        {
            // When SelectHost returns null, the model's host is left unchanged. Only the model is
            // updated here, not the text field.
            var hostName = Kernel.UIService.SelectHost();

            if (hostName != null)
            {
                this.configurationModel.Host = hostName;
            }
        }

        /// <summary>
        /// Disposes each outlet and nulls it. The null-conditional calls skip outlets that are
        /// already cleared, so a second call does nothing more.
        /// </summary>
        private void cleanUpNativeResources()
        {
            btnBrowseLocal?.Dispose();
            btnBrowseLocal = null;
            btnBrowseRemote?.Dispose();
            btnBrowseRemote = null;
            chkHideNavPane?.Dispose();
            chkHideNavPane = null;
            cvPasswordRemote?.Dispose();
            cvPasswordRemote = null;
            pubFileView?.Dispose();
            pubFileView = null;
            rbUseLocal?.Dispose();
            rbUseLocal = null;
            rbUseRemote?.Dispose();
            rbUseRemote = null;
            txtHostRemote?.Dispose();
            txtHostRemote = null;
            txtPathLocal?.Dispose();
            txtPathLocal = null;
            txtUsernameRemote?.Dispose();
            txtUsernameRemote = null;
            txtFolder?.Dispose();
            txtFolder = null;
        }

        [Foundation.Export("configurationModel")]
        public Client.Scaffolds.WindowsExplorerConfigurationModel ConfigurationModel
        {
            // Lazily builds the model and caches it. For example, empty Properties give a default
            // configuration, and non-empty Properties are parsed with FromXml. Members that read
            // the field directly see null until this getter has run once.
            get
            {
                if (this.configurationModel == null)
                {
                    if (!string.IsNullOrEmpty(this.ConnectionModel.Connection.AddOn.Properties))
                    {
                        this.configurationModel = new Client.Scaffolds.WindowsExplorerConfigurationModel(Business.WindowsExplorerConfiguration.FromXml(this.ConnectionModel.Connection.AddOn.Properties));
                    }
                    else
                    {
                        this.configurationModel = new Client.Scaffolds.WindowsExplorerConfigurationModel(new Business.WindowsExplorerConfiguration());
                    }
                }

                return this.configurationModel;
            }
        }

        public new WindowsExplorerConnectionSettingsView View
        {
            get
            {
                return (WindowsExplorerConnectionSettingsView)base.View;
            }
        }

        [Foundation.Action("rbUseLocalClick:")]
        private void rbUseLocalClick(Foundation.NSObject sender)
        {
            // The model only changes when the radio ends up On. For example, with UseRemote false,
            // clicking Local off leaves the model false, and SetControlsState then turns Local
            // back On.
            if (rbUseLocal.State == AppKit.NSCellStateValue.On)
            {
                this.rbUseRemote.State = AppKit.NSCellStateValue.Off;
                this.configurationModel.UseRemote = false;
            }

            this.SetControlsState();
        }

        [Foundation.Action("rbUseRemoteClick:")]
        private void rbUseRemoteClick(Foundation.NSObject sender)
        {
            // Mirror of the local handler. It sets UseRemote to true only when the remote radio
            // ends up On, then resyncs the controls from the model.
            if (rbUseRemote.State == AppKit.NSCellStateValue.On)
            {
                this.rbUseLocal.State = AppKit.NSCellStateValue.Off;
                this.configurationModel.UseRemote = true;
            }

            this.SetControlsState();
        }

        public override void AwakeFromNib()
        {
            // The text field inside the password view binds to a key on the configuration model,
            // and the password view itself binds to a key on ConnectionModel. The binding names
            // and keys come from the string table.
            this.cvPasswordRemote.TextField.Bind(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(2940).ToNSString(), this.configurationModel, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(2951), ObjectHelper.NSDictionaryEmpty);
            this.cvPasswordRemote.Bind(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(2983).ToNSString(), this.ConnectionModel, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(2983), ObjectHelper.NSDictionaryEmpty);

            // Sets the initial enabled state and radio selection from the loaded model.
            this.SetControlsState();
        }

        public override bool OnBeforeOKClick()
        {
            // Serializes through the ConfigurationModel getter, so a model exists even if it was
            // never created earlier. The XML replaces the add-on's Properties before the base
            // handler runs.
            this.ConnectionModel.Connection.AddOn.Properties = ConfigurationModel.ToXml();
            return base.OnBeforeOKClick();
        }

        public void SetControlsState()
        {
            // UseRemote alone decides the layout. Its group of controls is enabled, the other
            // group is disabled, and both radios are set here so they always match the model.
            if (this.configurationModel.UseRemote)
            {
                this.rbUseRemote.State = AppKit.NSCellStateValue.On;
                this.txtHostRemote.Enabled = true;
                this.txtUsernameRemote.Enabled = true;
                this.btnBrowseRemote.Enabled = true;
                this.cvPasswordRemote.TextField.Enabled = true;
                this.cvPasswordRemote.ShowToggleButton = true;
                this.cvPasswordRemote.ShowOptionButton = true;
                this.txtFolder.Enabled = true;

                this.rbUseLocal.State = AppKit.NSCellStateValue.Off;
                this.txtPathLocal.Enabled = false;
                this.btnBrowseLocal.Enabled = false;
                this.pubFileView.Enabled = false;
                this.chkHideNavPane.Enabled = false;
            }
            else
            {
                this.rbUseLocal.State = AppKit.NSCellStateValue.On;
                this.txtPathLocal.Enabled = true;
                this.btnBrowseLocal.Enabled = true;
                this.pubFileView.Enabled = true;
                this.chkHideNavPane.Enabled = true;

                this.rbUseRemote.State = AppKit.NSCellStateValue.Off;
                this.txtHostRemote.Enabled = false;
                this.txtUsernameRemote.Enabled = false;
                this.btnBrowseRemote.Enabled = false;
                this.cvPasswordRemote.TextField.Enabled = false;
                this.cvPasswordRemote.ShowToggleButton = false;
                this.cvPasswordRemote.ShowOptionButton = false;
                this.txtFolder.Enabled = false;
            }
        }

        /// <summary>
        /// Cache filled by the ConfigurationModel getter. Handlers and bindings then use it
        /// directly.
        /// </summary>
        private Client.Scaffolds.WindowsExplorerConfigurationModel configurationModel;
    }
}
