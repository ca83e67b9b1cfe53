/*
 * Shows one user notification in a dialog. Severity, title and date appear in read-only text
 * fields, and a details box lists the notification's string-typed fields. GetAction maps the
 * notification's Type and Subtype to an optional follow-up action made of a label, a callback and
 * a visibility condition. ActionUrl rebuilds that action on every read. The host's OK button
 * toggles read and unread, Delete clears the notification after a confirmation, and the action
 * button runs the callback. The status and delete paths refresh NotificationsManager and close the
 * dialog in a finally block, so both happen even when the data-source call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Enums;
using Client.ViewModels.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Source.Managers;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;

namespace Client.Views
{
    public class NotificationsDetailsViewController : BaseViewController
    {
        private readonly NSButton butActions;
        private readonly NSButton butDelete;
        /// <summary>
        /// Built once in the constructor, so later changes to the notification's fields are not
        /// shown in the details box.
        /// </summary>
        private readonly string detailsContent;

        private readonly UserNotificationViewModel notification;

        public NotificationsDetailsViewController(ConnectionEngine engine, UserNotificationViewModel notification) : base(engine)
        {
            butActions = new NSButton();
            butDelete = new NSButton();
            this.notification = notification;
            // Keeps only fields whose Type contains "String" and renders each as "Name: Value".
            // The name is first looked up in UIResources and falls back to the raw field name. For
            // example, a field named lblEntryID with value 42 becomes the resource text for
            // lblEntryID, or "lblEntryID" itself, followed by ": 42". With a null notification the
            // chain short-circuits and the empty array joins to an empty string.
            detailsContent = string.Join("\n", notification?.Fields.Where(field => field.Type.Contains("String", StringComparison.InvariantCulture)).Select(field => $"{Daldevel.RemoteDesktopManager.Properties.UIResources.ResourceManager.GetString(field.Name) ?? field.Name}: {field.Value}").ToArray() ?? Array.Empty<string>());
        }

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get 
            {
                // Delete is always offered, while the action button is added only when a usable
                // action exists.
                List<NSButton> buttons = [butDelete];

                // Each read of ActionUrl calls GetAction again, which resolves the engine and
                // builds a new action object.
                if (!ActionUrl.IsEmpty)
                {
                    buttons.Add(butActions);
                }

                return buttons.ToArray();
            }
        }

        [Export("date")]
        public string BindDate => notification?.Date.ToShortDateString();

        [Export("title")]
        public string BindTitle => BusinessResources.ResourceManager.GetString(notification?.Title ?? string.Empty);

        private UserNotificationAction ActionUrl => GetAction(notification);

        public override void LoadView()
        {
            base.LoadView();

            UIGrid uibox = new(Class.Name);
            UIBox mainBox = uibox.CreateBox(false);

            HeaderView headerView = new();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Image = ImageResources.GetRibbonLarge("Notification");
            headerView.Title = UIResources.lblNotification;

            headerView.EmbedUnder(View);

            UITextFieldCell txtSeverityLevelCell = new UITextFieldCell(350);
            txtSeverityLevelCell.NativeTextField.Bind("value", this, "self.severityLevel");
            txtSeverityLevelCell.NativeTextField.Editable = false;

            mainBox.CreateStandardRow(new UILabelCell(UIResources.lblSeverityLevel, 140, true), txtSeverityLevelCell);

            UITextFieldCell txtTitleCell = new UITextFieldCell(350);
            // The key path resolves to the BindTitle property exported as "title".
            txtTitleCell.NativeTextField.Bind("value", this, "self.title");
            txtTitleCell.NativeTextField.Editable = false;

            mainBox.CreateStandardRow(new UILabelCell(UIResources.lblTitle, 140, true), txtTitleCell);

            UITextFieldCell txtDateCell = new UITextFieldCell(350);
            // The key path resolves to BindDate exported as "date".
            txtDateCell.NativeTextField.Bind("value", this, "self.date");
            txtDateCell.NativeTextField.Editable = false;

            mainBox.CreateStandardRow(new UILabelCell(UIResources.lblDate, 140, true), txtDateCell);

            UILabelCell lblDetails = new UILabelCell(UIResources.lblDetails, 140, false)
            {
                NativeLabel =
                {
                    Alignment = NSTextAlignment.Left
                },
                TopPadding = 15
            };

            mainBox.CreateStandardRow(lblDetails);

            UITextViewCell txtDetails = new UITextViewCell(300, true)
            {
                TopPadding = 5,
                RightPadding = 0,
                NativeTextView =
                {
                    Value = detailsContent ?? string.Empty,
                    Editable = false,
                }
            };

            mainBox.CreateStandardRow(txtDetails);

            butDelete.Title = UIResources.lblDelete;
            butDelete.BezelStyle = NSBezelStyle.Rounded;
            butDelete.Bordered = true;
            butDelete.SetButtonType(NSButtonType.MomentaryPushIn);
            butDelete.Activated += ButDelete_Click;

            // The action button is configured only when GetAction returned both a label and a
            // callback.
            if (!ActionUrl.IsEmpty)
            {
                butActions.Title = ActionUrl.Label;
                butActions.BezelStyle = NSBezelStyle.Rounded;
                // The button is hidden when the action has no Condition or the Condition returns
                // false, so a defined action can still be invisible to a user without the needed
                // rights.
                butActions.Hidden = ActionUrl.IsEmpty || !(ActionUrl.Condition?.Invoke() ?? false);
                butActions.Bordered = true;
                butActions.SetButtonType(NSButtonType.MomentaryPushIn);

                // After the callback runs, the dialog closes with OK even if the action did
                // nothing.
                butActions.Activated += (sender, e) =>
                {
                    ButAction_Click(sender, e);
                    DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                };
            }

            // Dialog buttons are wired only when a host exists; without one, mark-as-read is
            // unavailable.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Title = UIResources.lblClose;
                DialogHost.OKButton.Title = UIResources.lblMarkAsRead;
                DialogHost.OKButton.Activated += ButMarkAsReadClick;

                // The OK label matches the toggle in ButMarkAsReadClick: a read notification
                // offers "mark as unread".
                if (notification.Status == NotificationStatus.Read)
                {
                    DialogHost.OKButton.Title = UIResources.lblMarkAsUnread;
                }
            }

            // The width is the grid's minimum width plus 100, and the height is fixed at 550.
            View.PreferredSize = new CoreGraphics.CGSize(uibox.GetMinimumSize(false, false).Width + 100, 550);

            uibox.EmbedUnder(View, headerView);
        }

        private void ButAction_Click(object sender, System.EventArgs e)
        {
            TakeAction();
        }
        private void ButDelete_Click(object sender, System.EventArgs e)
        {
            DeleteNotification();
        }

        private void ButMarkAsReadClick(object sender, System.EventArgs e)
        {
            // Unread becomes Read, and any other status, including Read, becomes Unread.
            UpdateUserNotificationStatus(notification.Status == NotificationStatus.Unread
                ? NotificationStatus.Read
                : NotificationStatus.Unread);
        }

        private void DeleteNotification()
        {
            // If the user declines, nothing is deleted or refreshed and the dialog stays open.
            if (!UIManager.ShowConfirmationMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem))
            {
                return;
            }

            try
            {
                if (notification == null)
                {
                    return;
                }

                // The notification is removed by its RelationId, not by its own identity.
                Engine.DataSource.Notifications.ClearNotification(notification.RelationId);
            }
            finally
            {
                // This runs even when ClearNotification throws or the notification is null, so the
                // list is refreshed and the dialog is closed either way. An exception still
                // propagates afterwards.
                NotificationsManager.Refresh(Engine);
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        private UserNotificationAction GetAction(UserNotificationViewModel userNotif)
        {
            // The repository and entry ids are read from fields with these fixed names. A missing
            // field leaves the id null.
            string repositoryId = userNotif.Fields?.FirstOrDefault(notificationFieldKeyword => notificationFieldKeyword.Name == "lblRepositoryID")?.Value;
            string connectionId = userNotif.Fields?.FirstOrDefault(notificationFieldKeyword => notificationFieldKeyword.Name == "lblEntryID")?.Value;

            // Resolves the engine for the notification's repository. The lambdas below capture
            // this engine, its dataSource and connectionId, so actions run against that repository
            // and not the dialog's own engine.
            var engine = EngineCurrencyManager.Engine(Engine.DataSource, repositoryId.ToGuid(), false);

            var dataSource = engine.DataSource;

            // Matches on Type first, then on Subtype. Any unmatched combination yields an empty
            // UserNotificationAction, which IsEmpty reports as empty, so no action button appears.
            // Conditions are evaluated lazily when the button is configured, not here.
            return userNotif.Type switch
            {
                "LogType_Entries" => new UserNotificationAction
                {
                    Label = UIResources.butViewEntry,
                    Action = () => ActionManager.SelectConnection(engine, connectionId),
                    Condition = () => !string.IsNullOrEmpty(connectionId) && dataSource.Context.HasAccessToRepository(repositoryId, true)
                },
                "LogType_Services" => userNotif.Subtype switch
                {
                    "LogSubType_Scheduler" => new UserNotificationAction
                    {
                        Label = $"{UIResources.lblGoTo} {UIResources.lblSystemDashboard.ToLower()}",
                        Action = () => dataSource.Security.OpenWebUI(SecurityManagementOpenMode.Scheduler, string.Empty),
                        Condition = () => dataSource.Context.IsAdministrator
                    },
                    "LogSubType_Pam" => new UserNotificationAction
                    {
                        Label = $"{UIResources.lblGoTo} {UIResources.lblProviders.ToLower()}",
                        Condition = () => dataSource?.Pam.IsGlobalProvidersSupported == true && engine.Role.HasAccess(SecurityRoleDataSourceRight.GlobalPAMProvider) && LicenseManager.HasValidPAMLicense(engine, out _)
                    },
                    "LogSubType_Gateway" => new UserNotificationAction
                    {
                        Label = $"{UIResources.lblGoTo} {UIResources.lblGateways.ToLower()}",
                        Action = () => dataSource.Security.OpenWebUI(SecurityManagementOpenMode.Administration, "administration/"),
                        Condition = () => engine.Security.CanManageGateways()
                    },
                    "LogSubType_Security" => new UserNotificationAction
                    {
                        Label = $"{UIResources.lblGoTo} {UIResources.lblSecurityDashboard.ToLower()}",
                        Action = () => ActionManager.ShowRemoteSecurityDashboardReport(engine),
                        Condition = () => engine.Security.CanViewSecurityDashboard()
                    },
                    "LogSubType_Smtp" => new UserNotificationAction
                    {
                        Label = $"{UIResources.lblGoTo} {UIResources.lblServerSettings.ToLower()}",
                        Action = () => dataSource.Security.OpenWebUI(SecurityManagementOpenMode.WebServiceSettings, "administration/"),
                        Condition = () => dataSource.Context.IsAdministrator
                    },
                    "LogSubType_Licenses" => new UserNotificationAction
                    {
                        Label = $"{UIResources.lblGoTo} {UIResources.lblLicenses.ToLower()}",
                        Action = () => ActionManager.ManageLicenses(engine, true),
                        Condition = () => LicenseManager.CanShowLicenses(engine) && !engine.IsReadOnly && !RepositoryManager.IsLocked
                    },
                    _ => new UserNotificationAction(),
                },
                "LogType_Administration" => userNotif.Subtype switch
                {
                    "LogSubType_Security" => new UserNotificationAction
                    {
                        Label = $"{UIResources.lblGoTo} {UIResources.lblSecurityDashboard.ToLower()}",
                        Condition = () => engine.Security.CanViewSecurityDashboard()
                    },
                    "LogSubType_Servercore" => new UserNotificationAction
                    {
                        Label = $"{UIResources.lblGoTo} {UIResources.lblServerSettings.ToLower()}",
                        Action = () => dataSource.Security.OpenWebUI(SecurityManagementOpenMode.UserAccessManagement, "administration/"),
                        Condition = () => dataSource.Context.IsAdministrator
                    },
                    _ => new UserNotificationAction(),
                },
                _ => new UserNotificationAction(),
            };
        }

        private void TakeAction()
        {
            try
            {
                // Re-evaluates ActionUrl, rebuilding the action, and returns when there is nothing
                // to run.
                if (notification == null || ActionUrl.IsEmpty)
                {
                    return;
                }

                ActionUrl.Action?.Invoke();
            }
            finally
            {
                // Menu control states are refreshed whether the action succeeds or throws.
                UIManager.MainMenuManager.SetControlStates();
            }
        }

        private void UpdateUserNotificationStatus(NotificationStatus status)
        {
            try
            {
                // The view model's status is changed before the update call, so the local object
                // keeps the new status even if the update fails.
                notification.Status = status;
                Engine.DataSource.Notifications.UpdateUserNotification(notification);
            }
            finally
            {
                // As in DeleteNotification, refresh and close run even on failure.
                NotificationsManager.Refresh(Engine);
                DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
        }

        public class UserNotificationAction
        {
            public System.Action Action { get; set; }
            public System.Func<bool> Condition { get; set; }
            /// <summary>
            /// An action counts as empty unless it has both a non-empty Label and an Action. An
            /// entry with only a Label and a Condition is therefore treated as empty and gets no
            /// button.
            /// </summary>
            public bool IsEmpty => string.IsNullOrEmpty(Label) || Action == null;
            public string Label { get; set; }
        }
    }
}
