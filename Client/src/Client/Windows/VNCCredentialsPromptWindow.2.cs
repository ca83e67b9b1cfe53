/*
 * Modal dialog that asks for the credentials of one connection. It prefills the username and
 * domain from the connection's RDP settings, and its title and image come from the connection.
 * Both the OK and cancel handlers copy the three entries into the Username, Password and Domain
 * properties before hiding. Callers therefore read those properties after the dialog returns and
 * check the response type to tell a confirmed entry from a cancelled one.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using GLib;
using Gtk;

namespace Client.Windows;

public class VNCCredentialsPromptWindow : BaseModalDialog
{
    [Builder.Object] private readonly Entry txtUsername;
    [Builder.Object] private readonly Entry txtDomain;
    [Builder.Object] private readonly Entry txtPassword;
    [Builder.Object] private readonly Label lblTitle;
    [Builder.Object] private readonly Image imgCredential;
    private readonly Connection connection;

    public VNCCredentialsPromptWindow(Connection connection)
        : this(connection, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// Loads the dialog root named after the class from the shared builder. Autoconnect then binds
    /// the Builder.Object fields, which must happen before any of them is touched.
    /// </summary>
    private VNCCredentialsPromptWindow(Connection connection, Builder builder)
        : base(builder.GetRawOwnedObject(nameof(VNCCredentialsPromptWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        this.connection = connection;
        lblTitle.Text = string.Format(MsgResources.PleaseEnterYourCredentialsForX, connection.Name);
        txtUsername.Text = this.connection.RDP.UserName;
        txtDomain.Text = this.connection.RDP.Domain;

        imgCredential.Pixbuf = (Pixbuf)connection.GetLargeImage();
    }

    public string Username { get; private set; }

    public string Password { get; private set; }

    public string Domain { get; private set; }

    public void OnCancel(object sender, EventArgs args)
    {
        // Here the response is sent before the entries are captured, the reverse of OnOk, but the
        // properties are still filled on cancel.
        Respond(ResponseType.Cancel);

        Username = txtUsername.Text;
        Password = txtPassword.Text;
        Domain = txtDomain.Text;

        Hide();
    }

    public void OnOk(object sender, EventArgs args)
    {
        Username = txtUsername.Text;
        Password = txtPassword.Text;
        Domain = txtDomain.Text;

        Respond(ResponseType.Ok);

        Hide();
    }
}
