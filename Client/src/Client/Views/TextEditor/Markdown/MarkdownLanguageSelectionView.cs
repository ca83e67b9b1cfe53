/*
 * Modal dialog listing the Markdown languages supported for code blocks, with the stored default
 * language preselected. OK, Cancel and a double-click on a row set the dialog response and hide
 * it. Reading SelectedLanguage also saves the chosen language as the new default in the options.
 */
namespace Client.Views.TextEditor.Markdown;

using System;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Managers;

public class MarkdownLanguageSelectionView : BaseModalDialog
{
    /// <summary>
    /// Index of the language string column in the tree view's ListStore model.
    /// </summary>
    private const int COLUMN_LANGUAGE = 0;

#pragma warning disable CS0649, CS8618, SA1306, SA1401
    [Gtk.Builder.Object] private readonly Gtk.TreeView tvLanguages;
#pragma warning restore CS0649, CS8618, SA1306, SA1401

    public MarkdownLanguageSelectionView() : this(Client.Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private MarkdownLanguageSelectionView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("MarkdownLanguageSelectionView"))
    {
        builder.Autoconnect(this);
        Client.Helpers.BuilderHelper.Translate(this);

        foreach (string language in MarkdownHelper.MarkdownSupportedLanguages)
        {
            var iter = ((Gtk.ListStore)this.tvLanguages.Model).AppendValues(language);

            // Preselects the row matching the last language used, so confirming without a choice
            // keeps it.
            if (language == OptionManager.OptionExtension.MarkdownDefaultEmbeddedLanguage)
            {
                this.tvLanguages.Selection.SelectIter(iter);
            }
        }
    }

    /// <summary>
    /// The getter has a side effect: it writes the selected row into OptionManager before returning
    /// it, so the next dialog opens on this choice.
    /// </summary>
    public string SelectedLanguage
    {
        get
        {
            this.tvLanguages.Selection.GetSelected(out var model, out var iter);
            OptionManager.OptionExtension.MarkdownDefaultEmbeddedLanguage = (string)model.GetValue(iter, COLUMN_LANGUAGE);
            return OptionManager.OptionExtension.MarkdownDefaultEmbeddedLanguage;
        }
    }

    private void OnCancel(object? sender, EventArgs args)
    {
        this.Respond(Gtk.ResponseType.Cancel);
        this.Hide();
    }

    /// <summary>
    /// Only a double-click counts; it confirms the dialog like the OK button.
    /// </summary>
    private void OnClick(object sender, Gtk.ButtonPressEventArgs args)
    {
        if (args.Event.Type != Gdk.EventType.TwoButtonPress)
        {
            return;
        }

        this.OnOk(null, EventArgs.Empty);
    }

    private void OnOk(object? sender, EventArgs args)
    {
        this.Respond(Gtk.ResponseType.Ok);
        this.Hide();
    }
}
