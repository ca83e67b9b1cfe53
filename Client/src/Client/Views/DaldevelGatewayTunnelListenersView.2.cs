/*
 * Lists JetsocatListener objects in a tree view with columns for the translated mode, bind
 * address, target and description, plus the listener itself in column TV_LISTENERS_VALUE. Adding
 * and editing go through a modal EditJetsocatListenerWindow and deleting asks for confirmation;
 * each of these, as well as LoadListeners, then raises ContentChanged so the owner can react.
 * Setting HideEditor hides the buttons and image and makes the button handlers and
 * SetControlStates return at once.
 */
using System;
using System.Linq;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Client.Utils.WidgetUtils;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;


namespace Client.Views
{
    public class DaldevelGatewayTunnelListenersView : Box
    {
        const int TV_LISTENERS_VALUE = 4;

        [UI] private readonly Button butEditListener;
        [UI] private readonly Button butDeleteListener;
        [UI] private readonly Button butAddListener;
        [UI] private readonly TreeView tvListeners;
        [UI] private readonly Box editorButtonsBox;
        [UI] private readonly Image imgGateway;

        public DaldevelGatewayTunnelListenersView() : this(Helpers.BuilderHelper.CreateBuilder())
        {
        }

        DaldevelGatewayTunnelListenersView(Builder builder) : base(builder.GetRawOwnedObject("DaldevelGatewayTunnelListenersView"))
        {
            builder.Autoconnect(this);
            this.Translate();
            // NoShowAll keeps a later ShowAll on a parent from showing these again after
            // HideEditor hid them.
            editorButtonsBox.NoShowAll = true;
            imgGateway.NoShowAll = true;

            tvListeners.Selection.Changed += (_, _) => SetControlStates();
        }

        bool hideEditor;

        public bool HideEditor
        {
            set
            {
                hideEditor = value;
                imgGateway.Visible = editorButtonsBox.Visible = !value;
            }
        }

        /// <summary>
        /// Raised with this view as sender and null arguments after every load, add, edit and
        /// delete that goes through; cancelled dialogs and declined deletions do not raise it.
        /// </summary>
        public event ChangedHandler ContentChanged;

        public JetsocatListener[] Listeners => tvListeners.GetValues<JetsocatListener>(TV_LISTENERS_VALUE).ToArray();

        /// <summary>
        /// Yields the listener only when exactly one row is selected, else null. The setter
        /// rewrites every column of the selected row from the given listener, translating its mode
        /// again, so it needs a non-null listener.
        /// </summary>
        private JetsocatListener CurrentListener 
        { 
            get
            {
                var selectedListeners = tvListeners.GetSelectedValues<JetsocatListener>(TV_LISTENERS_VALUE).ToArray();
                return selectedListeners.Length == 1 ? selectedListeners[0] : null;
            }
            set
            {
                tvListeners.UpdateSelectedRow(
                    LocalizationManager.TranslateEnum(value.Mode),
                    value.BindAddr,
                    value.Target,
                    value.Description,
                    value
                );
            } 
        }

        /// <summary>
        /// Clears and refills the list, then raises ContentChanged even when the array is empty.
        /// </summary>
        public void LoadListeners(JetsocatListener[] listeners)
        {
            tvListeners.Clear();

            foreach (var listener in listeners)
            {
                tvListeners.AppendValues(
                    LocalizationManager.TranslateEnum(listener.Mode),
                    listener.BindAddr,
                    listener.Target,
                    listener.Description,
                    listener
                );
            }

            SetControlStates();

            ContentChanged?.Invoke(this, null);
        }

        private void SetControlStates()
        {
            // While the editor is hidden the buttons are not shown, so their sensitivity is left
            // as it was.
            if (hideEditor)
            {
                return;
            }

            butEditListener.Sensitive = butDeleteListener.Sensitive = CurrentListener != null;
        }

        private void OnAddListener(object sender, EventArgs args)
        {
            if (hideEditor)
            {
                return;
            }

            using var editWindow = new EditJetsocatListenerWindow(null);
            if (editWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var listener = editWindow.Listener;
            tvListeners.AppendValues(
                LocalizationManager.TranslateEnum(listener.Mode),
                listener.BindAddr,
                listener.Target,
                listener.Description,
                listener
            );

            SetControlStates();
            ContentChanged?.Invoke(this, null);
        }

        private void OnEditListener(object sender, EventArgs args)
        {
            if (hideEditor)
            {
                return;
            }

            // The dialog is seeded with the single selected listener, or with null when none or
            // several are selected; only an OK response updates the row and raises ContentChanged.
            using var editWindow = new EditJetsocatListenerWindow(CurrentListener);
            if (editWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            var listener = editWindow.Listener;
            CurrentListener = listener;

            SetControlStates();
            ContentChanged?.Invoke(this, null);
        }

        private void OnDeleteListener(object sender, EventArgs args)
        {
            // Checked before the prompt, so no prompt appears unless exactly one listener is
            // selected.
            if (hideEditor || CurrentListener == null)
            {
                return;
            }

            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            // The row is found by the listener object in the value column, not by the displayed
            // texts.
            tvListeners.Model.RemoveValue(CurrentListener, TV_LISTENERS_VALUE);

            SetControlStates();
            ContentChanged?.Invoke(this, null);
        }
    }
}
