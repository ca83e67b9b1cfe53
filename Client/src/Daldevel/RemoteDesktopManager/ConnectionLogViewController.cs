/*
 * Builds the log-settings page of a connection editor as a grid of checkboxes, each bound by key
 * path to a flag on ConnectionModel.Events, and tidies those flags before the dialog accepts OK.
 * LoadView picks the rows from the connection's type: some rows are for sessions only, some are
 * for session and data-entry types, one is for data-entry only, and the credential-view rows
 * appear for every type. Each checkbox's enabled state follows the exported isEditable property,
 * which is false only when the controller is built for the Duplicate mode. OnBeforeOKClick runs
 * after the base check and clears each dependent flag whose parent prompt flag is off.
 */
using AppKit;
using Foundation;
using System;
using CoreAnimation;
using CoreGraphics;
using CoreImage;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Client;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionLogViewController : ConnectionModelViewController
    {
        private readonly ConnectionEditMode mConnectionEditMode;
        /// <summary>
        /// Set only by the edit-mode constructor, so instances created from a handle, coder or nib
        /// name keep it false and stay editable.
        /// </summary>
        private readonly bool mReadOnlyMode;

        public ConnectionLogViewController(ConnectionEditMode connectionEditMode)
        {
            mConnectionEditMode = connectionEditMode;
            // This reads back through the ConnectionEditMode property, so the field assignment
            // above must come first. Only Duplicate makes the page read-only.
            mReadOnlyMode = ConnectionEditMode == ConnectionEditMode.Duplicate;
        }

        public ConnectionLogViewController(IntPtr handle) : base(handle)
        {
        }

        public ConnectionLogViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionLogViewController(string nibName) : base(nibName)
        {
        }

        /// <summary>
        /// Exported under the key "isEditable" so the Cocoa bindings in LoadView can observe it.
        /// Every checkbox binds its enabled state here.
        /// </summary>
        [Export("isEditable")]
        public bool IsEditable
        {
            get { return !mReadOnlyMode; }
        }

        private ConnectionEditMode ConnectionEditMode
        {
            get { return mConnectionEditMode; }
        }

        public override void LoadView()
        {
            var grid = new UIGrid.UIGrid(Class.Name);

            var box0 = grid.CreateBox(UIResources.gbLogs);

            // A connection that is neither a session type nor a data-entry type gets only the
            // three credential-view rows at the end.
            var isSessionConnection = Managers.ConnectionDefinitionManager.IsSessionType(ConnectionModel.Connection);
            var isDataEntryConnection = Managers.ConnectionDefinitionManager.IsDataEntryType(ConnectionModel.Connection);

            if (isSessionConnection)
            {
                var checkWarnIfAlreadyOpened = new UICheckBoxCell(UIResources.lblWarnIfAlreadyOpened);
                // Because the key path is built with nameof, it reads
                // "Events.WarnIfAlreadyOpened", resolved against this controller, and it follows
                // any rename of the property.
                checkWarnIfAlreadyOpened.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.WarnIfAlreadyOpened));
                checkWarnIfAlreadyOpened.NativeButton.Bind("enabled", this, "isEditable");
                checkWarnIfAlreadyOpened.NativeButton.Bind("value2", this, "isEditable", null);

                var labelWarnIfAlreadyOpenedNotSupported = new UILabelCell(UIResources.lblWarnIfAlreadyOpenedNotSupported, false) { TopPadding = 2 };
                labelWarnIfAlreadyOpenedNotSupported.NativeLabel.TextColor = NSColor.LinkColor;
                // The checkbox and its note both bind value2 to isEditable, so both respond to the
                // same read-only state.
                labelWarnIfAlreadyOpenedNotSupported.NativeLabel.Bind("value2", this, "isEditable", null);

                var row0 = box0.CreateCheckboxRow(checkWarnIfAlreadyOpened, labelWarnIfAlreadyOpenedNotSupported);
            }

            // The open-comment rows serve session and data-entry types alike. Each dependent row
            // is indented by a 30-wide spacer cell under the prompt, and it binds value2 to
            // CanPromptForCommentOnOpen, which ties it to the prompt checkbox.
            if (isSessionConnection || isDataEntryConnection)
            {
                var checkOpenCommentPrompt = new UICheckBoxCell(UIResources.lblOpenCommentPrompt);
                checkOpenCommentPrompt.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CanPromptForCommentOnOpen));
                checkOpenCommentPrompt.NativeButton.Bind("enabled", this, "isEditable");
                var row1 = box0.CreateCheckboxRow(checkOpenCommentPrompt);

                var checkOpenCommentRequired = new UICheckBoxCell(UIResources.lblOpenCommentIsRequired);
                checkOpenCommentRequired.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.OpenCommentIsRequired));
                checkOpenCommentRequired.NativeButton.Bind("enabled", this, "isEditable");
                checkOpenCommentRequired.NativeButton.Bind("value2", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CanPromptForCommentOnOpen), null);

                var row2 = box0.CreateCheckboxRow(new UISpaceCell(30), checkOpenCommentRequired);

                var checkTicketNumberIsRequiredOnOpen = new UICheckBoxCell(UIResources.chkTicketNumberIsRequired);
                checkTicketNumberIsRequiredOnOpen.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.TicketNumberIsRequiredOnOpen));
                checkTicketNumberIsRequiredOnOpen.NativeButton.Bind("enabled", this, "isEditable");
                checkTicketNumberIsRequiredOnOpen.NativeButton.Bind("value2", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CanPromptForCommentOnOpen), null);
                var row3 = box0.CreateCheckboxRow(new UISpaceCell(30), checkTicketNumberIsRequiredOnOpen);
            }

            // Reusing the name row3 here is legal because each if block has its own scope.
            if (isDataEntryConnection)
            {
                var checkOpenCommentPromptOnBrowserExtensionLink = new UICheckBoxCell(UIResources.lblOpenCommentPromptOnBrowserExtensionLink);
                checkOpenCommentPromptOnBrowserExtensionLink.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.OpenCommentPromptOnBrowserExtensionLink));
                checkOpenCommentPromptOnBrowserExtensionLink.NativeButton.Bind("enabled", this, "isEditable");
                var row3 = box0.CreateCheckboxRow(checkOpenCommentPromptOnBrowserExtensionLink);
            }

            // The close-comment rows are for sessions only and follow the open-comment pattern.
            // Both dependent rows are keyed to CloseCommentPrompt.
            if (isSessionConnection)
            {
                var checkCloseCommentPrompt = new UICheckBoxCell(UIResources.lblCloseCommentPrompt);
                checkCloseCommentPrompt.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CloseCommentPrompt));
                checkCloseCommentPrompt.NativeButton.Bind("enabled", this, "isEditable");
                var row6 = box0.CreateCheckboxRow(checkCloseCommentPrompt);

                var checkCloseCommentRequired = new UICheckBoxCell(UIResources.lblCloseCommentIsRequired);
                checkCloseCommentRequired.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CloseCommentIsRequired));
                checkCloseCommentRequired.NativeButton.Bind("enabled", this, "isEditable");
                checkCloseCommentRequired.NativeButton.Bind("value2", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CloseCommentPrompt), null);
                var row7 = box0.CreateCheckboxRow(new UISpaceCell(30), checkCloseCommentRequired);

                var checkTicketNumberIsRequiredOnClose = new UICheckBoxCell(UIResources.chkTicketNumberIsRequired);
                checkTicketNumberIsRequiredOnClose.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.TicketNumberIsRequiredOnClose));
                checkTicketNumberIsRequiredOnClose.NativeButton.Bind("enabled", this, "isEditable");
                checkTicketNumberIsRequiredOnClose.NativeButton.Bind("value2", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CloseCommentPrompt), null);
                var row8 = box0.CreateCheckboxRow(new UISpaceCell(30), checkTicketNumberIsRequiredOnClose);
            }

            // The credential-view rows are added unconditionally after every type-specific row, so
            // they always close the box.
            var checkPromptForCommentOnCredentialsViewed = new UICheckBoxCell(UIResources.lblPromptForCommentOnCredentialsViewed);
            checkPromptForCommentOnCredentialsViewed.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CredentialViewedPrompt));
            checkPromptForCommentOnCredentialsViewed.NativeButton.Bind("enabled", this, "isEditable");
            var row9 = box0.CreateCheckboxRow(checkPromptForCommentOnCredentialsViewed);

            var checkCredentialsViewedCommentRequired = new UICheckBoxCell(UIResources.lblCredentialsViewedCommentIsRequired);
            checkCredentialsViewedCommentRequired.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CredentialViewedCommentIsRequired));
            checkCredentialsViewedCommentRequired.NativeButton.Bind("enabled", this, "isEditable");
            checkCredentialsViewedCommentRequired.NativeButton.Bind("value2", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CredentialViewedPrompt), null);
            var row10 = box0.CreateCheckboxRow(new UISpaceCell(30), checkCredentialsViewedCommentRequired);

            var checkTicketNumberIsRequiredOnCredentialViewed = new UICheckBoxCell(UIResources.chkTicketNumberIsRequired);
            checkTicketNumberIsRequiredOnCredentialViewed.NativeButton.Bind("checkboxValue", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.TicketNumberIsRequiredOnCredentialViewed));
            checkTicketNumberIsRequiredOnCredentialViewed.NativeButton.Bind("value2", this, nameof(ConnectionModel.Events) + "." + nameof(ConnectionModel.Events.CredentialViewedPrompt), null);
            checkTicketNumberIsRequiredOnCredentialViewed.NativeButton.Bind("enabled", this, "isEditable");
            var row11 = box0.CreateCheckboxRow(new UISpaceCell(30), checkTicketNumberIsRequiredOnCredentialViewed);

            // The view gets an initial 600 by 300 frame and must be assigned before EmbedUnder,
            // which places the grid inside it.
            View = new BaseView(new CGRect(0, 0, 600, 300));
            grid.EmbedUnder(View);
        }

        /// <summary>
        /// Runs when the user confirms the dialog and returns false to block it. The base check
        /// runs first, then each dependent setting is forced off when its parent prompt is
        /// disabled, so the saved model never asks for a comment or a ticket number without a
        /// prompt.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                // When the base check fails, the method returns before changing any flag, so the
                // model stays exactly as the user left it.
                return false;
            }

            // For example, if a user ticks "required" and then unticks the prompt, the model holds
            // CanPromptForCommentOnOpen = false with OpenCommentIsRequired = true. This block
            // resets the flag to false, along with the open ticket-number flag.
            if (!ConnectionModel.Events.CanPromptForCommentOnOpen)
            {
                ConnectionModel.Events.OpenCommentIsRequired = false;
                ConnectionModel.Events.TicketNumberIsRequiredOnOpen = false;
            }

            // The close-comment flags get the same clean-up, keyed to CloseCommentPrompt.
            if (!ConnectionModel.Events.CloseCommentPrompt)
            {
                ConnectionModel.Events.CloseCommentIsRequired = false;
                ConnectionModel.Events.TicketNumberIsRequiredOnClose = false;
            }

            // The credential-view flags get the same clean-up. It applies to every connection
            // type, because those rows are always shown.
            if (!ConnectionModel.Events.CredentialViewedPrompt)
            {
                ConnectionModel.Events.CredentialViewedCommentIsRequired = false;
                ConnectionModel.Events.TicketNumberIsRequiredOnCredentialViewed = false;
            }

            return true;
        }
    }
}
