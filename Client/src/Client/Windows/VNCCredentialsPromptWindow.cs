/*
 * Asks for credentials before a VNC connection opens, using a dialog built from the UI definition
 * named after the class. The constructor puts the connection name in the title, pre-fills user
 * name and domain from the connection's RDP settings and shows the connection's large image, while
 * the password entry starts empty. The OK and Cancel handlers both copy the three entries into
 * Username, Password and Domain, send the matching response and hide the dialog, so the caller
 * reads the properties after the response.
 */
using System;
using Client;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Image = Gtk.Image;

namespace Client.Windows;

public class VNCCredentialsPromptWindow : BaseModalDialog
{
    [Builder.Object] private readonly Entry txtUsername;
    [Builder.Object] private readonly Entry txtDomain;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Label lblTitle;
    [Builder.Object] private readonly Image imgCredential;

    private readonly Connection connection;

    public VNCCredentialsPromptWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
    {
    } //ctor

    /// <summary>
    /// Autoconnect must run first, because it fills the Builder.Object fields, which stay null
    /// until then.
    /// </summary>
    private VNCCredentialsPromptWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject(nameof(VNCCredentialsPromptWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        this.connection = connection;

        this.lblTitle.Text = String.Format(MsgResources.PleaseEnterYourCredentialsForX, connection.Name);

        this.txtUsername.Text = this.connection.RDP.UserName;
        this.txtDomain.Text = this.connection.RDP.Domain;

        this.imgCredential.Pixbuf = (Gdk.Pixbuf)this.connection.GetLargeImage(this.Engine);
    } //ctor

    public string Username { get; private set; }

    public string Password { get; private set; }

    public string Domain { get; private set; }

    public void OnCancel(object sender, EventArgs args)
    {
        Respond(ResponseType.Cancel);
        Username = this.txtUsername.Text;
        Password = this.txtPassword.Text;
        Domain = this.txtDomain.Text;
        Hide();
    }

    public void OnOk(object sender, EventArgs args)
    {
        Username = this.txtUsername.Text;
        Password = this.txtPassword.Text;
        Domain = this.txtDomain.Text;
        Respond(ResponseType.Ok);
        Hide();
    }

} //class
