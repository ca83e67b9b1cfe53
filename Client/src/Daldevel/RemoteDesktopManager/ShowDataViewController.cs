/*
 * Shows a given block of text read-only in a dialog with a caller-supplied title and image, along
 * with a button that copies that text to the clipboard. The dialog's Cancel button is hidden and
 * OK is relabelled Close, so Close is the one way out.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class ShowDataViewController(ConnectionEngine engine, string data, string title, Daldevel.Drawing.Image image) : BaseViewController(engine)
    {
        private const int TEXTVIEW_HEIGHT = 300;
        private const int TEXTVIEW_WIDTH = 600;

        private readonly string data = data;
        private readonly string title = title;
        private readonly Daldevel.Drawing.Image image = image;

        public override void LoadView()
        {
            base.LoadView();

            UIGrid.UIGrid standardGrid = new(Class.Name);
            UIGrid.UIBox box = standardGrid.CreateBox();

            HeaderView viewHeader = new()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = title,
                Image = image,
            };

            viewHeader.EmbedUnder(View);

            // A 300 by 600 text view. The same 300 is used as the row height below so the row fits
            // it.
            UITextViewCell textViewCell = new(TEXTVIEW_HEIGHT, TEXTVIEW_WIDTH, true)
            {
                RightPadding = 1
            };
            textViewCell.NativeTextView.Value = data;
            // Because the view is not editable, the copy button always copies the original data
            // string rather than on-screen edits.
            textViewCell.NativeTextView.Editable = false;
            textViewCell.NativeTextView.HorizontallyResizable = false;

            UIButtonCell copyDataButton = new(Properties.Resources.CopyTemplate, true);
            // Both the attach and detach actions are handed to EventSubscriptionHandler, giving it
            // what it needs to remove the Activated handler again.
            EventSubscriptionHandler.RegisterEventHandler(
                new EventHandler(CopyData),
                (eventHandler) => copyDataButton.NativeButton.Activated += eventHandler,
                (eventHandler) => copyDataButton.NativeButton.Activated -= eventHandler
            );

            box.CreateRow(TEXTVIEW_HEIGHT, textViewCell, copyDataButton);

            var size = standardGrid.GetMinimumSize();
            // The 75 added to the height leaves room for the header.
            View.PreferredSize = new(size.Width, size.Height + 75);
            standardGrid.EmbedUnder(View, viewHeader);

            DialogHost.CancelButton.Hidden = true;
            DialogHost.OKButton.Title = UIResources.lblClose;
        }
        private void CopyData(object sender, EventArgs e)
        {
            // The confirmation appears only when ClipboardManager.Copy reports success. A failed
            // copy shows nothing here.
            if (ClipboardManager.Copy(Engine, data))
            {
                UIManager.ShowMessage(MsgResources.DataCopiedToClipboard);
            }
        }
    }
}
