/*
 * A modal dialog that shows a header image, a title and one labelled text entry, filled in from
 * the constructor arguments; `Value` reads and writes the entry text.
 */
using System.Diagnostics.CodeAnalysis;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using GLib;
using Gtk;

namespace Client.Windows;

public class BaseInputWindow : BaseModalDialog
{
    public BaseInputWindow(Daldevel.Drawing.Image img, string title, string inputLabel) : base()
    {
        this.lblTitleHeader.Text = title;
        this.lblInput.Text = inputLabel;
        this.imgHeader.Pixbuf = (Pixbuf)img;
    }

    protected string Value
    {
        get
        {
            return this.txtInput.Text;
        }

        set
        {
            this.txtInput.Text = value;
        }
    }
    
    /// <summary>
    /// Set by the builder's `Autoconnect` inside the base constructor, which runs before this
    /// constructor body uses them.
    /// </summary>
    [UI] private readonly Image imgHeader;
    [UI] private readonly Label lblTitleHeader;
    [UI] protected readonly Entry txtInput = null;
    [UI] private readonly Label lblInput;
}
