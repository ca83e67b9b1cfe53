/*
 * Edits the forbidden-password list as plain text in a modal dialog, one password per line. The
 * constructor fills the text buffer from PasswordQualityHelper. Import replaces the buffer with a
 * file's lines, and Export writes the buffer to a file; neither changes the stored list. Only OK
 * stores the buffer, split into non-empty lines and sorted, through SaveForbiddenPasswords. Cancel
 * drops any edits.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using System.IO;
using FileIO = System.IO.File;

namespace Client.Windows.PasswordGenerator
{
    public class PasswordGeneratorForbiddenWindow: BaseModalDialog
    {
        /// <summary>
        /// Filled by builder.Autoconnect in the constructor, as is txtForbidden, so neither field
        /// may be used before that call.
        /// </summary>
        [Builder.Object] private readonly Image imgTemplate;
        [Builder.Object] private readonly TextBuffer txtForbidden;

        public PasswordGeneratorForbiddenWindow() : this(BuilderHelper.CreateBuilder())
        {
            
        }

        private PasswordGeneratorForbiddenWindow(Builder builder) : base(builder.GetRawOwnedObject("PasswordGeneratorForbiddenWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            imgTemplate.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.PasswordGenerator, ImagePaletteType.Color);
            
            // The buffer is cleared first because SetForbiddenPasswordList appends to whatever
            // text is already there.
            this.txtForbidden.Text = string.Empty;
            this.SetForbiddenPasswordList();
        }

        private void OnImport(object sender, EventArgs args)
        {
            // Only the first chosen file is read. It is split on the platform's line separator
            // with blank lines dropped, then sorted, all before the buffer is cleared. A failed
            // read therefore leaves the current text in place and shows the error instead.
            UIManager.ShowOpenPanel(FilterConsts.PASSWORD_FILTER, false,
                filenames =>
                {
                    try
                    {
                        var lines = new List<string>(FileIO.ReadAllText(filenames[0]).Split(new []{Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries));
                        lines.Sort();

                        this.txtForbidden.Text =  string.Empty;
                        // Duplicates are kept, and every line, the last included, ends with a
                        // separator. For example, the lines "b" and "a" become "a", then "b", each
                        // followed by Environment.NewLine.
                        foreach (var s in lines)
                            this.txtForbidden.Text += s + Environment.NewLine;
                    }
                    catch (Exception e)
                    {
                        LogManager.LogSilentError(e);
                        UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheData + "\r\n" + e.Message);
                    }
                });
        }

        private void OnExport(object sender, EventArgs args)
        {
            UIManager.ShowSavePanel(FilterConsts.PASSWORD_FILTER, null,
                (selectedFile) =>
                {
                    try
                    {
                        // A null or empty path skips writing without any error. The buffer is
                        // written in its current order, not sorted, with blank lines removed.
                        if(!string.IsNullOrEmpty(selectedFile))
                            FileIO.WriteAllLines(selectedFile, this.txtForbidden.Text.Split(new []{Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries));
                    }
                    catch (Exception e)
                    {
                        LogManager.LogSilentError(e);
                        UIManager.ShowErrorMessage(e.Message);
                    }
                });
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Saving comes before Respond, so the stored list is already updated when the caller
            // sees Ok.
            this.SaveForbiddenPasswordList();
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void SetForbiddenPasswordList()
        {
            foreach (var s in PasswordQualityHelper.GetForbiddenPasswords())
                this.txtForbidden.Text += s + Environment.NewLine;
        }

        private void SaveForbiddenPasswordList()
        {
            // For example, buffer lines "b", "", "a" give the array ["a", "b"]; duplicates pass
            // through unchanged.
            var text = new List<string>(this.txtForbidden.Text.Split(new []{Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries));
            text.Sort();
            
            PasswordQualityHelper.SaveForbiddenPasswords(text.ToArray());
        }
        
    }
}
