using Client.Views.Connections.AssetSettings;
using Client.Views.Controls;
using Client.Views.Controls.Editor;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A letter of two bytes in UTF-8 typed at the start of a hidden password is taken out again, as an ASCII one is:
    /// the masked text and the stored password stay as they were.
    /// </summary>
    [Fact]
    public void AnAccentedLetterTypedIntoAHiddenPasswordIsTakenOutAgain()
    {
        Start();
        PasswordEntry entry = null;
        Gtk.Window host = null;
        var errors = WhileCaught(() => gtk.Run(() =>
        {
            var builder = new Gtk.Builder();
            builder.AddFromString("<interface><object class=\"GtkEntry\" id=\"txtPassword\"/></interface>");
            entry = new PasswordEntry(builder.GetRawOwnedObject("txtPassword")) { Password = "secret" };
            host = new Gtk.Window("password");
            host.Add(entry);
            host.ShowAll();
            var position = 0;
            entry.InsertText("é", ref position);
        }));

        Assert.Empty(errors);
        Assert.Equal((PasswordEntry.DefaultValueConsts, "secret"), gtk.Run(() => (entry.Text, entry.Password)));
        gtk.Run(host.Destroy);
    }

    /// <summary>A currency sign (three bytes in UTF-8) typed into an asset's empty cost field is taken out again.</summary>
    [Fact]
    public void ACurrencySignTypedIntoAnEmptyCostFieldIsTakenOutAgain()
    {
        Start();
        Gtk.Entry cost = null;
        ConnectionAssetSettingsPurchaseView page = null;
        var errors = WhileCaught(() => gtk.Run(() =>
        {
            page = new ConnectionAssetSettingsPurchaseView(EngineCurrencyManager.CurrentUIEngine, new Connection { ConnectionType = ConnectionType.DataEntry });
            cost = Field<Gtk.Entry>(page, "txtCost");
            cost.Text = string.Empty;
            var position = 0;
            cost.InsertText("€", ref position);
        }));

        Assert.Empty(errors);
        Assert.Equal(string.Empty, gtk.Run(() => cost.Text));
        gtk.Run(page.Destroy);
    }

    /// <summary>Undoing the last edit of the text editor and redoing it brings the edited text back.</summary>
    [Fact]
    public void RedoAfterOneUndoBringsTheEditBack()
    {
        var (undone, redone) = gtk.Run(() =>
        {
            var builder = new Gtk.Builder();
            builder.AddFromString("<interface><object class=\"GtkScrolledWindow\"><child><object class=\"GtkTextView\" id=\"txtView\"/></child></object></interface>");
            var view = new UndoRedoTextView(builder.GetRawOwnedObject("txtView"));
            view.Buffer.InsertAtCursor("Hello");
            view.Buffer.InsertAtCursor(" world");
            view.Undo();
            var undone = view.Buffer.Text;
            view.Redo();
            return (undone, view.Buffer.Text);
        });

        Assert.Equal(("Hello", "Hello world"), (undone, redone));
    }

    /// <summary>
    /// A number entry for 1024 to 65535 takes 8080 typed one digit at a time, though 8, 80 and 808 are below its
    /// minimum; a digit that takes the number past the maximum is still refused.
    /// </summary>
    [Fact]
    public void ANumberEntryTakesAValueTypedDigitByDigitFromBelowItsMinimum()
    {
        Assert.Equal("8080", gtk.Run(() =>
        {
            var entry = new NumericEntry(1024, 65535) { Text = string.Empty };
            foreach (var digit in new[] { "8", "0", "8", "0", "0" })
            {
                var position = entry.Text.Length;
                entry.InsertText(digit, ref position);
            }
            var text = entry.Text;
            entry.Destroy();
            return text;
        }));
    }
}
