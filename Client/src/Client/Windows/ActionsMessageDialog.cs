using System;
using Gdk;
using Gtk;
using Client.Helpers;
using Daldevel.Drawing;
using Pango;

namespace Client.Windows;

public class ActionsMessageDialog : BaseModalDialog
{
    #region Private Fields

    [Builder.Object] private readonly Gtk.Image imgDialog;
    [Builder.Object] private readonly Label lblMessage;
    [Builder.Object] private readonly Label lblInformative;
    [Builder.Object] private readonly ButtonBox buttonBox;

    #endregion

    #region Constructors

    public ActionsMessageDialog(Daldevel.Drawing.Image image, string message, params string[] buttons) : this(image, message, buttons, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// Each button's response id is its index in the buttons array, so callers match Run results
    /// against that order.
    /// </summary>
    private ActionsMessageDialog(Daldevel.Drawing.Image image, string message, string[] buttons, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        
        if (image != null)
            imgDialog.Pixbuf = (Pixbuf) image;
        
        lblMessage.Text = message ?? string.Empty;
        // Messages over 449 characters give a quotient above 5 and are ellipsized at the end; 450
        // characters gives 6.
        if ((message?.Length ?? 0) / 75 > 5)
            lblMessage.Ellipsize = EllipsizeMode.End;
        
        lblInformative.Text = string.Empty;

        for (var i = 0; i < buttons.Length; ++i)
        {
            var btn = new Button("but" + i)
            {
                Label = buttons[i],
                Visible = true
            };
            
            // Copies the loop index so each handler keeps its own value instead of the shared loop
            // variable.
            var response = i;
            
            btn.Clicked += (sender, args) =>
            {
                Respond(response);
                Hide();
            };
            
            buttonBox.Add(btn);
        }
    }

    #endregion

    #region Public Properties
    
    public string InformativeText { set => lblInformative.Text = value; }

    #endregion
}
