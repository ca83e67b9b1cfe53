/*
 * Presents a modal quick-connect form in which the user types or picks a host, enters credentials
 * and picks a connection type from a popover, then opens the connection. The constructor fills the
 * host combo from the saved quick-connect history and builds the type menu, restoring the last
 * chosen type from the options. Choosing a type writes its Tag straight to
 * OptionManager.Options.QuickConnectType and saves, and OnConnect later reads that same option
 * rather than currentItem, so the options object is the state shared between selection and
 * connection. OK answers Accept only when the connection call succeeds, otherwise Reject.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;
using Gdk;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Window that allows the user to connect quikcly to remote (base on last few hosts, last few connection type and templates)
    /// </summary>
    public class QuickConnectWindow : BaseModalDialog
    {
        #region Design Field
      [Builder.Object] readonly ComboBox cbHosts;
      [Builder.Object] readonly Box boxMenuItems;
      [Builder.Object] readonly Button butOk;
      [Builder.Object] readonly Button butType;
      [Builder.Object] readonly Entry txtHost;
      [Builder.Object] readonly Entry txtUsername;
      [Builder.Object] readonly Image imgType;
      [Builder.Object] readonly Popover popoverType;

        /// <summary>
        /// Not a builder field; the constructor builds it by wrapping the raw entry object together
        /// with the password button.
        /// </summary>
        readonly PasswordEntry txtPassword;
        #endregion

        /// <summary>
        /// Menu item whose image is shown on the type button; null when no menu item's Tag matches
        /// the saved quick-connect type.
        /// </summary>
        QuickConnectMenuItem currentItem;

        public QuickConnectWindow() : this(BuilderHelper.CreateBuilder())
        {
           
        }

        private QuickConnectWindow(Builder builder) : base(builder.GetRawOwnedObject("QuickConnectWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPassword"));

            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPassword") as Button);

            // The type menu is built before the history rows are added, and it also sets imgType
            // and currentItem from the saved options.
            this.InitializeConnectTypes();

            // Each saved history entry becomes one text row, in the order the options list holds
            // them.
            OptionManager.Options.QuickConnect.ForEach(i => ((ListStore)this.cbHosts.Model).AppendValues(i.ToString()));
        }

        private void OnButClearHistory(object sender, EventArgs args)
        {
            // The history is emptied and saved first, then the combo is reset to a single empty
            // row rather than left with no rows.
            OptionManager.Options.QuickConnect.Clear();
            OptionManager.SaveOptions(false);
            txtHost.Text = string.Empty;
            ((ListStore)this.cbHosts.Model).Clear();
            ((ListStore)this.cbHosts.Model).AppendValues(string.Empty);
        }

        private void OnButType(object sender, EventArgs args)
        {
            popoverType.Popup();
        }

        private void OnItemSelected(object sender, EventArgs args)
        {
            popoverType.Hide();

            // Only a QuickConnectMenuItem sender updates the shown image and currentItem; the Tag
            // saved below is taken from currentItem either way.
            if (sender is QuickConnectMenuItem item)
            {
                imgType.Pixbuf = (Pixbuf)item.Image;
                currentItem = item;
            }

            // The choice is persisted at once, so it survives even if the dialog is then
            // cancelled.
            OptionManager.Options.QuickConnectType = currentItem.Tag;
            OptionManager.SaveOptions(false);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // OnConnect returns false for an empty host or a failed connection attempt, which
            // gives Reject instead of Accept.
            Respond(this.OnConnect() ? ResponseType.Accept : ResponseType.Reject);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
        }

        private void OnBrowseHosts(object sender, EventArgs args)
        {
            var host = UIManager.SelectHost();

            // A null or empty result, for example from a cancelled host picker, leaves the typed
            // host unchanged.
            if (!string.IsNullOrEmpty(host))
            {
                this.txtHost.Text = host;
            }
        }

        private bool OnConnect()
        {
            var host = this.txtHost.Text;
            var username = this.txtUsername.Text;
            var pass = this.txtPassword.Password;

            // An empty host fails without calling the quick-connect manager; username and password
            // may still be empty.
            if (string.IsNullOrEmpty(host))
                return false;

            // The connection type comes from the saved option, and DefaultOpenEmbedded picks an
            // embedded tab when true and a new window when false.
            if (!QuickConnectManager.QuickConnect(new QuickConnectParameter
            {
                HostName = host,
                UserName = username,
                Password = pass.ToSecureString(),
                QuickConnectType = OptionManager.Options.QuickConnectType,
                ConnectionMode = OptionManager.Options.DefaultOpenEmbedded ? Daldevel.RemoteDesktopManager.OpenConnectionMode.EmbeddedTab : Daldevel.RemoteDesktopManager.OpenConnectionMode.NewWindow
            }))
                return false;

            return true;
        }
        
        private void InitializeConnectTypes()
        {
            // Five fixed types come first; each Tag is the string stored in QuickConnectType, so a
            // saved "SSH" reselects the SSH item the next time the window opens.
            var rdpItem = new QuickConnectMenuItem()
            {
                Image = ImageResources.SessionRDPSmall,
                Name = "RDP",
                Text = BusinessResources.ConnectionType_RDPConfigured,
                Tag = "RDP"
            };
            rdpItem.Command += this.OnItemSelected;
            this.boxMenuItems.PackStart(rdpItem, true, false, 0);

            QuickConnectMenuItem item = new QuickConnectMenuItem()
            {
                Image = ImageResources.SessionSshShellSmall,
                Name = "SSH",
                Text = BusinessResources.ConnectionType_SSHShell,
                Tag = "SSH"
            };
            item.Command += this.OnItemSelected;
            this.boxMenuItems.PackStart(item, true, false, 0);

            item = new QuickConnectMenuItem()
            {
                Image = ImageResources.SessionWebBrowserSmall,
                Name = "WEB",
                Text = BusinessResources.ConnectionType_WebBrowser,
                Tag = "WEB"
            };
            item.Command += this.OnItemSelected;
            this.boxMenuItems.PackStart(item, true, false, 0);

            item = new QuickConnectMenuItem()
            {
                Image = ImageResources.SessionAppleRemoteDesktopSmall,
                Name = "ARD",
                Text = BusinessResources.ConnectionType_AppleRemoteDesktop,
                Tag = "ARD"
            };
            item.Command += this.OnItemSelected;
            this.boxMenuItems.PackStart(item, true, false, 0);

            item = new QuickConnectMenuItem()
            {
                Image = ImageResources.SessionVNCSmall,
                Name = "VNC",
                Text = BusinessResources.ConnectionType_VNC,
                Tag = "VNC"
            };
            item.Command += this.OnItemSelected;
            this.boxMenuItems.PackStart(item, true, false, 0);

            //Populate template session dropdown
            var sessionTemplates = TemplateService.Templates.Where(template => ConnectionDefinitionService.IsSessionType(template)).ToArray();

            // The separator is added only when at least one session template exists, so it never
            // shows without templates below it.
            if (sessionTemplates.Length > 0)
            {
                this.boxMenuItems.PackStart(new Gtk.HSeparator(), true, false, 0);
            }

            foreach (var template in sessionTemplates)
            {
                // Template items use the template ID string as Tag, so a saved template choice is
                // matched by ID the next time the window opens.
                item = new QuickConnectMenuItem()
                {
                    Name = template.ID.ToString(),
                    Tag = template.ID.ToString(),
                    Image = ImageService.GetSmallImage(template).ToPixbuf(),
                    Text = TemplateManager.GetTemplateName(template)
                };
                item.Command += this.OnItemSelected;
                this.boxMenuItems.PackStart(item, true, false, 0);
            }

            // Newly packed GTK widgets are hidden until shown, so ShowAll makes the added items
            // and separator visible.
            this.boxMenuItems.ShowAll();
            // Only QuickConnectMenuItem children are compared, so the separator is skipped; the
            // first item whose Tag equals the saved type wins.
            this.currentItem = this.boxMenuItems.Children.FirstOrDefault(widget => widget is QuickConnectMenuItem f && OptionManager.Options.QuickConnectType == f.Tag) as QuickConnectMenuItem;

            // Without a match, imgType keeps its designer image and currentItem stays null.
            if (this.currentItem != null)
            {
                imgType.Pixbuf = (Gdk.Pixbuf)this.currentItem.Image;
            }
        }
    }
}
