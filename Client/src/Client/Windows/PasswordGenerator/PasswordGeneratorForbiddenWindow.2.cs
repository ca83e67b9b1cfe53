/*
 * A modal dialog for viewing and editing the list of forbidden passwords as one entry per line in
 * a text buffer. On construction it fills the buffer from PasswordQualityHelper. Import replaces
 * the text with the sorted lines of a chosen file. Export writes the current lines to a file. Ok
 * sorts the lines and stores them back through PasswordQualityHelper, while Cancel closes without
 * storing anything.
 */
namespace Client.Windows.PasswordGenerator
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.IO;
    using Gdk;
    using Gtk;

    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.DataSources.BlobStorages;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager;

    using Client.Helpers;
    using Client.Windows;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

    public class PasswordGeneratorForbiddenWindow : BaseModalDialog
    {
        #region Builder widgets

        [Builder.Object] readonly Gtk.Image imgTemplate;
        [Builder.Object] readonly Gtk.TextBuffer txtForbidden;

        #endregion

        public PasswordGeneratorForbiddenWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Builder.Autoconnect binds the [Builder.Object] fields before the constructor body uses
        /// them, so the following lines rely on it running first.
        /// </summary>
        PasswordGeneratorForbiddenWindow (Builder builder) : base(builder.GetRawOwnedObject ("PasswordGeneratorForbiddenWindow"))
		{
			builder.Autoconnect (this);
		    BuilderHelper.Translate(this);

            this.imgTemplate.Pixbuf = ImageResources.RibbonPasswordGeneratorLarge;
            // SetForbiddenPasswordList only appends, so the buffer is emptied first to leave just
            // the stored list.
            this.txtForbidden.Text = string.Empty;
            this.SetForbiddenPasswordList();
        }

        private void OnImport(object sender, EventArgs args)
        {
            // Only the first selected file is read, and its contents replace the buffer rather
            // than being merged with it.
            UIManager.ShowOpenPanel(FilterConsts.PASSWORD_FILTER, false, (filenames) =>
            {
                try
                {
                    // Lines are split on Environment.NewLine only, and blank lines are dropped.
                    // For example, "b\n\na\n" with a "\n" newline gives ["b","a"], which becomes
                    // ["a","b"] after sorting.
                    List<string> list = new List<string>(File.ReadAllText(filenames[0]).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                    list.Sort();
                    this.txtForbidden.Text = string.Empty;
                    foreach (string item in list)
                    {
                        // Each entry is written with a trailing newline, so the text keeps one
                        // password per line.
                        this.txtForbidden.Text += item + Environment.NewLine;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex, true);
                    UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheData + "\r\n" + ex.Message, null, null);
                }
            }, null);
        }

        private void OnExport(object sender, EventArgs args)
        {
            UIManager.ShowSavePanel(FilterConsts.PASSWORD_FILTER, null, (selectedFile) =>
            {
                try
                {
                    // A null or empty selection writes nothing.
                    if (!string.IsNullOrEmpty(selectedFile))
                        File.WriteAllLines(selectedFile, this.txtForbidden.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex, true);
                    UIManager.ShowErrorMessage(ex.Message, null, null);
                }
            }, null);
        }

        void OnCancel (object sender, EventArgs args)
		{
            Respond(ResponseType.Cancel);
            Hide();
		}

		void OnOk (object sender, EventArgs args)
		{
            // Saving comes before Respond, so the list is stored by the time the Ok response is
            // raised. OnCancel skips this step, which discards any edits.
            this.SaveForbiddenPasswordList();

            Respond(ResponseType.Ok);
            Hide();
		}

        private void SetForbiddenPasswordList()
        {
            string[] forbidden = PasswordQualityHelper.GetForbiddenPasswords();
            foreach (string item in forbidden)
            {
                this.txtForbidden.Text += item + Environment.NewLine;
            }
        }

        private void SaveForbiddenPasswordList()
        {
            // Duplicates are kept, and blank lines are dropped before the default string sort.
            List<string> list = new List<string>(this.txtForbidden.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            list.Sort();

            PasswordQualityHelper.SaveForbiddenPasswords(list.ToArray());
        }
    }
}
