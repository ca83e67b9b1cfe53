/*
 * Shows log text in a modal dialog with buttons to clear, copy, open and close. The text and the
 * log file name are kept from construction. Clearing deletes the file and empties the view,
 * copying uses the stored text, and opening hands the file to xdg-open as a separate process.
 */
using System;
using System.Diagnostics;
using System.IO;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
    public class ViewLogWindow : BaseModalDialog
    {
        #pragma warning disable CS0649, IDE0044

        [Builder.Object]
        private readonly Button btnClearLog = default;
        [Builder.Object]
        private readonly Button btnClose = default;
        [Builder.Object]
        private readonly Button btnCopy = default;
        [Builder.Object]
        private readonly Button btnOpen = default;
        [Builder.Object]
        private readonly TextView txtvLog = default;

        #pragma warning restore CS0649, IDE0044

        private readonly string fileName;
        private readonly string text;

        public ViewLogWindow(string text, string fileName, bool scrollToEnd, bool canClear) : this(text, fileName, scrollToEnd, canClear, BuilderHelper.CreateBuilder())
        {
        }

        private ViewLogWindow(string text, string fileName, bool scrollToEnd, bool canClear, Builder builder) : base(builder.GetRawOwnedObject("ViewLogWindow"))
        {
            builder.Autoconnect(this);

            this.Translate();
            
            this.fileName = fileName;
            this.text = text;
            
            // Clearing is offered only when the caller allows it.
            this.btnClearLog.Sensitive = canClear;
            
            this.txtvLog.Buffer.Text = text;
            if (scrollToEnd)
            {
                this.txtvLog.Buffer.PlaceCursor(this.txtvLog.Buffer.EndIter);
            }
        }
        public void SetMonospace()
        {
            this.txtvLog.Monospace = true;
        }
        /// <summary>
        /// Does nothing when the file is missing, leaving the view as it is; otherwise the file is
        /// deleted before the view is emptied.
        /// </summary>
        private void OnClearLog(object sender, EventArgs e)
        {
            if (!File.Exists(this.fileName))
            {
                return;
            }

            File.Delete(this.fileName);
            this.txtvLog.Buffer.Text = string.Empty;
        }

        private void OnClose(object sender, EventArgs e)
        {
            this.Respond(ResponseType.Close);
            this.Hide();
        }

        /// <summary>
        /// Copies the text passed to the constructor, not the current contents of the view.
        /// </summary>
        private void OnCopy(object sender, EventArgs e)
        {
            ClipboardManager.SetText(this.text);
        }

        /// <summary>
        /// Runs xdg-open without a shell, passing the file name as one argument, or an empty
        /// argument when it is null. Standard output is redirected and read asynchronously, and the
        /// Exited handler waits for the process and disposes it.
        /// </summary>
        private void OnOpen(object sender, EventArgs e)
        {
            var process = new System.Diagnostics.Process
            {
                StartInfo = new ProcessStartInfo
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    FileName = "xdg-open",
                    ArgumentList = { this.fileName ?? string.Empty }
                }
            };
            process.EnableRaisingEvents = true;
            process.Exited += (s, a) =>
            {
                process.WaitForExit();
                process.Dispose();
            };
            process.Start();
            process.BeginOutputReadLine();
        }
    }
}
