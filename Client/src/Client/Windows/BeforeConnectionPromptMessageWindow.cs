/*
 * Shows a connection's before-connection message with one input box and closes on OK only under
 * the rule in OnOk. In passcode mode the box starts empty and must be filled with the stored
 * passcode; in variable value mode it starts with the stored value and whatever is typed is
 * accepted. Callers read the result through PromptInput.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Windows;

public class BeforeConnectionPromptMessageWindow : BaseModalDialog
{
    [Builder.Object] private readonly Entry txtPasscode = null;
    [Builder.Object] private readonly Label lblMessage = null;
    [Builder.Object] private readonly Label lblPasscode = null;
    [Builder.Object] private readonly Image imgMain = null;
    
    private readonly ConnectionEvents connectionEvents;
    private readonly EventMessagePromptMode promptMode;
    
    /// <summary>
    /// Defaults to passcode mode.
    /// </summary>
    public BeforeConnectionPromptMessageWindow(ConnectionEvents connectionEvents) : this(
        connectionEvents, EventMessagePromptMode.ConnectionPasscode,
        BuilderHelper.CreateBuilder()) { }

    public BeforeConnectionPromptMessageWindow(ConnectionEvents connectionEvents, EventMessagePromptMode promptMode) : this(
        connectionEvents, promptMode,
        BuilderHelper.CreateBuilder()) { }

    private BeforeConnectionPromptMessageWindow(ConnectionEvents connectionEvents, EventMessagePromptMode promptMode, Builder builder) 
        : base(builder.GetRawOwnedObject("BeforeConnectionPromptMessageWindow"))
    {
        // Autoconnect fills the widget fields and wires OnOk and OnCancel, so it must come before
        // the widgets are set.
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        this.connectionEvents = connectionEvents;
        this.promptMode = promptMode;
        Title = string.Empty;
        lblMessage.Text = this.connectionEvents.BeforeConnectionPromptMessage;
        // Only variable value mode gets the variable label; every other mode is labelled as a
        // passcode.
        lblPasscode.Text = this.promptMode == EventMessagePromptMode.ConnectionVariableValue
            ? Daldevel.RemoteDesktopManager.Properties.UIResources.lblPromptVariableValue
            : Daldevel.RemoteDesktopManager.Properties.UIResources.lblPasscode;
        // Only passcode mode starts empty; other modes prefill the stored value.
        txtPasscode.Text = this.promptMode == EventMessagePromptMode.ConnectionPasscode
            ? string.Empty
            : this.connectionEvents.BeforeConnectionPassCode;
        imgMain.Pixbuf = ImageManager.ApplicationLarge.ToPixbuf();
    }
    
    /// <summary>
    /// The box's current text; after an OK response it holds the accepted input.
    /// </summary>
    public string PromptInput => txtPasscode.Text;

    /// <summary>
    /// OK does nothing unless the input equals the stored passcode, except in variable value mode,
    /// where any input is accepted; otherwise the dialog stays open until it matches or is cancelled.
    /// </summary>
    private void OnOk(object sender, EventArgs args)
    {
        if (this.promptMode == EventMessagePromptMode.ConnectionVariableValue
            || txtPasscode.Text == this.connectionEvents.BeforeConnectionPassCode)
        {
            Respond(ResponseType.Ok);
        }
    }

    private void OnCancel(object sender, EventArgs args)
    {
        Respond(ResponseType.Cancel);
    }
}
