/*
 * Builds a dialog that sends a message, an optional passphrase and optional attachments by e-mail
 * through DaldevelSend. LoadView lays out a grid whose cells are bound to the exported key-value
 * properties below, so typed text flows into the private fields, and the link duration settings
 * flow into OptionManager. Attachments come from three routes: a file path given to the
 * constructor, a file picked in an open panel, or a private-vault entry picked in a selection
 * sheet. All three add to the shared attachments and connections lists, and SetControlStates
 * refreshes the count label. On OK, OnBeforeOKClick checks the message and calls SendEmail.
 * SendEmail either sends to each recipient in turn on a hub data source or hands one message to
 * the data source, then releases any streams and temporary file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager.Business.Messages;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A view controller built on BaseViewController; it uses the inherited Engine and the
    /// OnBeforeOKClick hook, and its exported properties are the key paths its own cells bind to.
    /// </summary>
    public class DaldevelSendEmailViewController : BaseViewController
    {
        private const int HUB_RECIPIENTS_LIMIT = 10;
        private const int UNLIMITED_RECIPIENTS = -1;

        /// <summary>
        /// The entry whose message password is revealed and whose send is logged; it is set once in
        /// the constructor and passed to every LogManager call in this class.
        /// </summary>
        private readonly Connection connection;
        /// <summary>
        /// Files picked by the user, each held fully in memory as bytes until SendEmail hands the
        /// list to DaldevelSendManager.PrepareAttachments.
        /// </summary>
        private readonly List<DataSourceMessageAttachment> attachments = new List<DataSourceMessageAttachment>();
        /// <summary>
        /// Private-vault entries chosen as attachments; they are counted together with the files in
        /// the attachment label and prepared together with them at send time.
        /// </summary>
        private readonly List<Connection> connections = new List<Connection>();

        /// <summary>
        /// Raw text of the To field, one address per line; SendEmail splits it on newline
        /// characters.
        /// </summary>
        private string recipientsRaw;
        private string recipientsListValue;
        private Daldevel.UIGrid.UILabelCell attachmentCountLbl;
        private string message;
        private string password;
        private Daldevel.UIGrid.UIRow unsecuredRow;
        private Daldevel.UIGrid.UIRow securedRow;
        /// <summary>
        /// True while the message is shown in clear text; butSecure_Click flips it and swaps the
        /// two message rows to match.
        /// </summary>
        private bool showSensitive;
        private Daldevel.UIGrid.UINumFieldCell customDaysNum;
        private Daldevel.UIGrid.UIStepperCell customDaysStep;
        private Daldevel.UIGrid.UILabelCell daysLbl;
        /// <summary>
        /// Cached enum list; built on first read so the popup's content binding sees the same array
        /// on every read.
        /// </summary>
        private NSArray availableLinkDuration;
        /// <summary>
        /// Set after the first successful reveal check, so later toggles of the message visibility
        /// skip the prompt and the view log.
        /// </summary>
        private bool isCheckout = false;

        /// <summary>
        /// Lazily filled from SendLinkDuration; the popup binds both its objects and their text to
        /// this array.
        /// </summary>
        [Export("availableLinkDuration")]
        NSArray AvailableLinkDuration => availableLinkDuration ?? (availableLinkDuration = UIHelper.GetEnumValues<SendLinkDuration>());

        /// <summary>
        /// Each setter wraps the assignment in WillChangeValue and DidChangeValue so key-value
        /// observers and bound views see the change; the text views are bound with continuous
        /// updates, so these setters run as the user types.
        /// </summary>
        [Export("recipientsRaw")]
        string RecipientRaw { get => recipientsRaw; set { WillChangeValue("recipientsRaw"); recipientsRaw = value; DidChangeValue("recipientsRaw"); } }

        [Export("recipientsList")]
        string recipientsList { get => recipientsListValue; set { WillChangeValue("recipientsList"); recipientsListValue = value; DidChangeValue("recipientsList"); } }

        [Export("message")]
        string Message { get => message; set { WillChangeValue("message"); message = value; DidChangeValue("message"); } }

        [Export("password")]
        string Password { get => password; set { WillChangeValue("password"); password = value; DidChangeValue("password"); } }

        /// <summary>
        /// The selection is not kept in a field: the getter scans the enum list for the item whose
        /// Value equals the stored DaldevelSendDuration option and returns null if none matches.
        /// </summary>
        [Export("selectedLinkDuration")]
        Client.Scaffolds.EnumValueModel SelectedLinkDuration
        {
            get
            {
                for (nuint i = 0; i < AvailableLinkDuration.Count; i++)
                {
                    var item = AvailableLinkDuration.GetItem<Client.Scaffolds.EnumValueModel>(i);
                    if (item != null && item.Value == OptionManager.OptionExtension.DaldevelSendDuration)
                    {
                        return item;
                    }
                }

                return null;
            }
            set
            {
                WillChangeValue("selectedLinkDuration");
                // A null selection or a value that SendLinkDuration does not define is stored as
                // OneDay, so the option always holds a defined duration after a set.
                if (value == null || !Enum.IsDefined(typeof(SendLinkDuration), value.Value))
                {
                    OptionManager.OptionExtension.DaldevelSendDuration = (int)SendLinkDuration.OneDay;
                }
                else
                {
                    OptionManager.OptionExtension.DaldevelSendDuration = value.Value;
                }

                DidChangeValue("selectedLinkDuration");
                // The custom-days controls depend on the new duration, so their visibility is
                // refreshed after each change.
                SetControlStates();
            }
        }

        /// <summary>
        /// Bound to both the numeric field and the stepper, so the two stay in step; the value
        /// lives in OptionManager, and SendEmail turns it into seconds when the custom duration is
        /// chosen.
        /// </summary>
        [Export("customDays")]
        int CustomDays
        {
            get => OptionManager.OptionExtension.DaldevelSendCustomDuration;
            set
            {
                WillChangeValue("customDays");
                OptionManager.OptionExtension.DaldevelSendCustomDuration = value;
                DidChangeValue("customDays");
            }
        }

        /// <summary>
        /// filePath may be null or empty, in which case nothing is attached here.
        /// </summary>
        public DaldevelSendEmailViewController(ConnectionEngine engine, string password, Connection connection, string filePath) : base(engine)
        {
            Message = password;
            this.connection = connection;
            
            if (!string.IsNullOrEmpty(filePath))
            {
                // This attaches before the view exists; the count label is only filled later, when
                // LoadView ends with SetControlStates.
                SetSelectedFileAttachment(filePath);
            }
        }

        /// <summary>
        /// Lays out a fixed-height header, then a single grid box of rows: recipients, message (two
        /// alternate rows), attachments, passphrase and link duration.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();

            // With ContinuouslyUpdatesValue the bound property is written on every edit rather
            // than only when editing ends.
            AppKit.BindingOptions options = new AppKit.BindingOptions
            {
                ContinuouslyUpdatesValue = true,
            };

            // The message starts hidden; only the masked row is visible until the user reveals it.
            showSensitive = false;
            Daldevel.UIGrid.UIGrid ui = new Daldevel.UIGrid.UIGrid(Class.Name);

            HeaderView headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.lblSendByEmail,
                Image = ImageResources.RibbonCredentialsLarge
            };

            View.AddSubview(headerView);
            // The header is 75 points tall and pinned to the left, top and right edges; the
            // preferred height below adds the same 75 for it.
            headerView.AddConstraint(AppKit.NSLayoutConstraint.Create(headerView, AppKit.NSLayoutAttribute.Height, AppKit.NSLayoutRelation.Equal, 1, 75));
            View.AddConstraints(new[]
            {
                AppKit.NSLayoutConstraint.Create(headerView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Left, 1, 0),
                AppKit.NSLayoutConstraint.Create(headerView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Top, 1, 0),
                AppKit.NSLayoutConstraint.Create(headerView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Right, 1, 0)
            });

            Daldevel.UIGrid.UIBox recipients = ui.CreateBox();
            Daldevel.UIGrid.UITextViewCell recipientsTextCell = new Daldevel.UIGrid.UITextViewCell(50, 400, true);
            // Typed addresses go straight into recipientsRaw through the exported recipientsRaw
            // key.
            recipientsTextCell.NativeTextView.Bind("value", this, "recipientsRaw", options);
            recipients.CreateRow(50, new Daldevel.UIGrid.UILabelCell(UIResources.lblTo, 100, true), recipientsTextCell);
            var separateEmailsLabel = new Daldevel.UIGrid.UILabelCell(UIResources.lblUseLineBreakToSeparateEmails, false)
            {
                TopPadding = 1,
            };
            separateEmailsLabel.NativeLabel.Alignment = NSTextAlignment.Left;
            separateEmailsLabel.NativeLabel.Font = NSFont.SystemFontOfSize(HUB_RECIPIENTS_LIMIT);
            recipients.CreateStandardRow(new Daldevel.UIGrid.UISpaceCell(100), separateEmailsLabel);

            Daldevel.UIGrid.UITextViewCell messageTextCell = new Daldevel.UIGrid.UITextViewCell(300, 400, true)
            {
                RightPadding = 1,
            };

            messageTextCell.NativeTextView.Bind("value", this, "message", options);
            Daldevel.UIGrid.UIButtonCell butSecure = new Daldevel.UIGrid.UIButtonCell(Properties.Resources.VisibilityOffTemplate, true)
            {
                LeftPadding = 1,
            };

            // Both eye buttons route to the same toggle handler, so pressing either one flips
            // between the clear and masked rows.
            EventSubscriptionHandler.RegisterEventHandler(
                butSecure_Click,
                eventHandler => butSecure.NativeButton.Activated += eventHandler,
                eventHandler => butSecure.NativeButton.Activated -= eventHandler);

            // The editable message row starts hidden; it is shown only after a successful reveal
            // in butSecure_Click.
            unsecuredRow = recipients.CreateRow(300, new Daldevel.UIGrid.UILabelCell(UIResources.lblMessage, 100, true), messageTextCell, butSecure);
            unsecuredRow.Visible = false;

            Daldevel.UIGrid.UITextViewCell textSecure = new Daldevel.UIGrid.UITextViewCell(300, 400, true)
            {
                RightPadding = 1,
            };

            // The masked row shows a fixed placeholder that is not bound to the message and cannot
            // be edited.
            textSecure.NativeTextView.Value = "******";
            textSecure.NativeTextView.Editable = false;
            Daldevel.UIGrid.UIButtonCell butUnSecure = new Daldevel.UIGrid.UIButtonCell(Properties.Resources.VisibilityTemplate, true)
            {
                LeftPadding = 1
            };

            EventSubscriptionHandler.RegisterEventHandler(
                butSecure_Click,
                eventHandler => butUnSecure.NativeButton.Activated += eventHandler,
                eventHandler => butUnSecure.NativeButton.Activated -= eventHandler);

            securedRow = recipients.CreateRow(300, new Daldevel.UIGrid.UILabelCell(UIResources.lblMessage, 100, true), textSecure, butUnSecure);

            var attachmentsBtn = new Daldevel.UIGrid.UIButtonCell(UIResources.lblAttachments, 100, false);
            EventSubscriptionHandler.RegisterEventHandler(
                PopAttachmentTypeMenu,
                eventHandler => attachmentsBtn.NativeButton.Activated += eventHandler,
                eventHandler => attachmentsBtn.NativeButton.Activated -= eventHandler);
            attachmentCountLbl = new Daldevel.UIGrid.UILabelCell(string.Empty, false);
            attachmentCountLbl.NativeLabel.Alignment = NSTextAlignment.Left;

            recipients.CreateStandardRow(new Daldevel.UIGrid.UISpaceCell(100), attachmentsBtn, attachmentCountLbl);

            // The passphrase text field writes into Password through the "password" key; its
            // option button is hidden and its show/hide toggle enabled.
            Daldevel.UIGrid.UIPasswordViewCell pwdNative = new Daldevel.UIGrid.UIPasswordViewCell(Engine, 400);
            pwdNative.NativePasswordView.TextField.Bind("value", this, "password", options);
            pwdNative.NativePasswordView.ShowToggleButton = true;
            pwdNative.NativePasswordView.ShowOptionButton = false;

            recipients.CreateStandardRow(new Daldevel.UIGrid.UILabelCell(UIResources.lblPassphrase, 100, true), pwdNative);

            Daldevel.UIGrid.UIPopUpButtonCell linkDurationSelect = new Daldevel.UIGrid.UIPopUpButtonCell(237);
            // content supplies the enum items, contentValues their display text through the "text"
            // key path, and selectedObject routes the choice through SelectedLinkDuration.
            linkDurationSelect.NativeButton.Bind("content", this, "availableLinkDuration", null);
            linkDurationSelect.NativeButton.Bind("contentValues", this, "availableLinkDuration.text", null);
            linkDurationSelect.NativeButton.Bind("selectedObject", this, "selectedLinkDuration", null);

            // The numeric field and the stepper share the range 1 to 30 and the same key path, so
            // editing one moves the other.
            customDaysNum = new Daldevel.UIGrid.UINumFieldCell(50, 1, 30)
            {
                RightPadding = 1,
            };
            customDaysNum.NativeTextField.Bind("value", this, "self.customDays", null);

            customDaysStep = new Daldevel.UIGrid.UIStepperCell(1, 30);
            customDaysStep.NativeStepper.Bind("value", this, "self.customDays", null);

            daysLbl = new Daldevel.UIGrid.UILabelCell(UIResources.lblDays, 100, false);
            daysLbl.NativeLabel.Alignment = NSTextAlignment.Left;

            recipients.CreateStandardRow(new Daldevel.UIGrid.UILabelCell(UIResources.lblLinkDuration, 100, true), linkDurationSelect, customDaysNum, customDaysStep, daysLbl);

            // The preferred size is the grid's minimum size plus 20 points of width and 75 points
            // of height for the header.
            CoreGraphics.CGSize size = ui.GetMinimumSize();
            View.PreferredSize = new CoreGraphics.CGSize(size.Width + 20, size.Height + 75);

            ui.EmbedUnder(View, headerView);

            // Runs last because it reads customDaysNum, customDaysStep, daysLbl and
            // attachmentCountLbl, which exist only from this point.
            SetControlStates();
        }

        /// <summary>
        /// Gate for the OK button: the base check first, then a non-empty message, then the actual
        /// send; each false result is passed back to the caller of this hook.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Only the message is checked here; the recipient list is checked at the start of
            // SendEmail.
            if (string.IsNullOrEmpty(message))
            {
                UIManager.ShowErrorMessage(MsgResources.AMessageIsRequired);
                return false;
            }

            return SendEmail();
        }

        /// <summary>
        /// A path that does not exist is ignored without a message; an existing file is read fully
        /// and sized in megabytes, and DaldevelSendManager decides whether that size is allowed,
        /// showing its own message when it is not.
        /// </summary>
        public void SetSelectedFileAttachment(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }

            var bytes = File.ReadAllBytes(filePath);
            decimal attachmentSize = FileManager.GetFileSizeInMB(bytes.Length);

            if (!DaldevelSendManager.ValidateFileSizeForSend(attachmentSize, out string invalidSizeMsg))
            {
                UIManager.ShowErrorMessage(invalidSizeMsg);
                return;
            }

            // The size is stored as the byte count in text, not the megabyte figure used for the
            // check.
            attachments.Add(new DataSourceMessageAttachment
            {
                Type = SecureAttachmentType.File,
                Id = Guid.NewGuid(),
                Name = Path.GetFileName(filePath),
                Data = bytes,
                Size = bytes.Length.ToString(),
            });
        }

        /// <summary>
        /// The first reveal asks ConnectionManager for permission and a comment; if that is
        /// refused, nothing toggles. A granted reveal is logged once, and later presses only flip
        /// the rows.
        /// </summary>
        void butSecure_Click(object sender, EventArgs e)
        {
            if (!isCheckout)
            {
                if (!ConnectionManager.TryGetMessagePasswordRevealed(Engine, connection, out OpenSessionComment comment))
                {
                    return;
                }

                isCheckout = true;
                LogManager.LogConnectionViewed(Engine, connection, BusinessResources.ConnectionLogMessage_PasswordViewed, comment, ConnectionLogMessage.MessagePasswordViewed);
            }

            // The two rows are always set opposite to each other, so exactly one message row is
            // visible after each toggle.
            showSensitive = !showSensitive;
            unsecuredRow.Visible = showSensitive;
            securedRow.Visible = !showSensitive;
        }

        /// <summary>
        /// Offers two attachment sources in a context menu placed 25 points right and 70 points
        /// below the button's frame origin, in the coordinates of View.
        /// </summary>
        private void PopAttachmentTypeMenu(object sender, EventArgs e)
        {
            var menu = new NSMenu();
            menu.AddItem(new NSMenuItem(UIResources.lblPrivateConnections, SelectAttachmentPrivateEntry));
            menu.AddItem(new NSMenuItem(UIResources.lblFile, SelectAttachmentFile));

            var point = ((NSButton)sender).Frame.Location;
            point.X += 25;
            point.Y += 70;       
            menu.PopUpMenu(null, point, View);
        }

        /// <summary>
        /// The open panel returns its selection through the callback; only the first chosen name is
        /// used, and an empty selection or an empty name adds nothing.
        /// </summary>
        private void SelectAttachmentFile(object sender, EventArgs e)
        {
            string fileName = string.Empty;

            Kernel.UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, fileNames =>
            {
                if (fileNames.IsNullOrEmpty())
                {
                    return;
                }

                fileName = fileNames[0];
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                var bytes = File.ReadAllBytes(fileName);
                decimal attachmentSize = FileManager.GetFileSizeInMB(bytes.Length);

                // The limit here is a fixed 25 MB check rather than DaldevelSendManager's
                // validator; for example a 30 MB file shows the MaximumFileSize error with "25 MB"
                // and is not added.
                if (attachmentSize > 25)
                {
                    UIManager.ShowErrorMessage(String.Format(MsgResources.MaximumFileSize, "25 MB"));
                }
                else
                {
                    DataSourceMessageAttachment bitmap = new DataSourceMessageAttachment();
                    bitmap.Data = bytes;
                    bitmap.Type = SecureAttachmentType.File;
                    // The stored name comes from FileManager.GetFileNameForwardSlash, whereas the
                    // constructor route uses Path.GetFileName.
                    bitmap.Name = FileManager.GetFileNameForwardSlash(fileName);
                    bitmap.Id = Guid.NewGuid();
                    bitmap.Size = bytes.Length.ToString();
                    attachments.Add(bitmap);
                    SetControlStates();
                }
            }, true, true);
        }

        /// <summary>
        /// Shows the private vault's entries in a selection sheet and adds the chosen entry to
        /// connections; a cancelled or empty choice adds nothing.
        /// </summary>
        private void SelectAttachmentPrivateEntry(object sender, EventArgs e)
        {
            // Entries whose credential type is DaldevelSend are left out of the choices.
            Connection[] privateConnections = EngineCurrencyManager.PrivateVaultEngine.Connections.Where(connection => connection.Credentials.CredentialType != CredentialResolverConnectionType.DaldevelSend).ToArray();

            var viewController = new EntrySelectionViewController(Engine, UIResources.lblSelectEntry, ImageResources.RibbonSessionLarge, "");
            viewController.Entries = privateConnections;

            try
            {
                if (DialogHelper.RunSheetForController(viewController, true) == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }

                var selectedNode = viewController.SelectedNode;
                if (selectedNode == null)
                {
                    return;
                }

                // Nodes whose Tag is a string are treated as folders: the loop walks down through
                // the first child of each until it reaches a non-string Tag, and returns if a
                // folder has no children; for example a folder holding entries B and C yields B.
                while (selectedNode.Tag is string)
                {
                    if (selectedNode.Nodes.Nodes.Length < 1)
                    {
                        return;
                    }
                    selectedNode = selectedNode.Nodes.Nodes[0] as Client.TreeListNode;
                    if (selectedNode == null)
                    {
                        return;
                    }
                }

                // The resolved node's Tag is taken as the attached connection, and the count label
                // is refreshed.
                connections.Add(selectedNode.Tag as Connection);
                SetControlStates();
            }
            finally
            {
                // The selection controller is released on every path, including cancel and the
                // early returns above.
                viewController.Release();
            }
        }

        /// <summary>
        /// Returns true when the send finishes on either path and false when validation or sending
        /// stops it; the finally block always hides progress and releases the streams and any
        /// temporary file.
        /// </summary>
        private bool SendEmail()
        {
            // This check runs before the wait progress is shown, so no progress indicator needs
            // hiding on this return.
            if (string.IsNullOrEmpty(recipientsRaw))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.AMinimumOfOneRecipientIsRequired);
                return false;
            }

            // Declared outside the try so the finally block can dispose whatever
            // PrepareAttachments or the write below opened, whichever return path is taken.
            string filePath = null;
            FileStream stream = null;
            MemoryStream attachmentStream = null;

            try
            {
                Kernel.UIService.ShowWaitProgress(MsgResources.SendingEmail);

                string[] recipients = recipientsRaw.Split("\n");
                var subject = Message;
                var errorRecipients = new List<string>();
                var sentRecipients = new List<string>();

                ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;
                // A hub data source sends to each recipient separately from the client; any other
                // data source receives one message holding every recipient.
                bool hubDataSource = engine.DataSource is Business.DataSources.HubConnectionDataSource;
                var pass = Password ?? string.Empty;

                // The data source settings can demand a passphrase; the wait progress is hidden
                // before the error so the message is not covered.
                if (engine.DataSourceSettings.DaldevelSendRequirePassphrase && string.IsNullOrWhiteSpace(pass))
                {
                    UIManager.HideWaitProgress();
                    UIManager.ShowErrorMessage(MsgResources.PassphraseIsMandatoryInThisDataSourceWhenUsingDaldevelSend, Password, null);
                    return false;
                }

                int durationOption = OptionManager.OptionExtension.DaldevelSendDuration;
                var selectedDuration = SendLinkDuration.OneDay;
                // A stored duration that the enum does not define falls back to OneDay.
                if (typeof(SendLinkDuration).IsEnumDefined(durationOption))
                {
                    selectedDuration = (SendLinkDuration)durationOption;
                }

                int linkDuration;

                if (selectedDuration == SendLinkDuration.CustomDaysDuration)
                {
                    // Custom days are turned into seconds; for example 3 days gives 3 × 60 × 60 ×
                    // 24 = 259200.
                    linkDuration = OptionManager.OptionExtension.DaldevelSendCustomDuration * 60 * 60 * 24;
                }
                else
                {
                    // For every other choice the enum's integer value is itself the duration
                    // passed on.
                    linkDuration = (int)selectedDuration;
                }

                Daldevel.Send.Dotnet.PayloadOptions options = new Daldevel.Send.Dotnet.PayloadOptions();

                byte[] fileBytes = null;
                string fileName = null;
                var language = LocalizationManager.CurrentCulture.TwoLetterISOLanguageName;
                List<Daldevel.Send.Dotnet.FormField> attachementFields = new List<Daldevel.Send.Dotnet.FormField>();

                // Files and private entries are packed together by PrepareAttachments, which
                // returns one payload as bytes and a file name, and may also return a temporary
                // path and open streams.
                if (attachments.Count > 0 || connections.Count > 0)
                {
                    DaldevelSendManager.PrepareAttachments(Engine, connections, attachments, out filePath, out stream, out attachmentStream, out byte[] cookieFileBytes, out string cookieFileName);

                    fileBytes = cookieFileBytes;
                    fileName = cookieFileName;
                }

                // When bytes came back without a stream, they are written to filePath and reopened
                // for reading so the send parameters can stream them; the finally block deletes
                // that file.
                if (!(fileBytes is null || fileBytes.Length == 0))
                {
                    if (stream is null)
                    {
                        File.WriteAllBytes(filePath, fileBytes);
                        stream = File.OpenRead(filePath);
                    }
                }

                // The sender is the logged-in user's login e-mail; if no public key is found for
                // it and no passphrase was given, the send stops before any recipient is tried.
                if (hubDataSource)
                {
                    var senderAddress = engine.Context.User.UserEntity.UserSecurity.LoginEmail;
                    var senderRecipient = DaldevelSendManager.GetRecipient(senderAddress);
                    if (senderRecipient.PublicKey is null && string.IsNullOrEmpty(pass))
                    {
                        Kernel.UIService.ShowMessage(MsgResources.UnableToFindYourDaldevelAccountAPassphraseIsRequired);
                        return false;
                    }

                    foreach (string recipient in recipients)
                    {
                        string recipientPublicKey;
                        try
                        {
                            // A 404 from the lookup means the recipient has no account and is
                            // treated as an empty key; any other lookup error marks the recipient
                            // as failed and moves on to the next one.
                            recipientPublicKey = DaldevelSendManager.GetRecipient(recipient).PublicKey;
                        }
                        catch (Daldevel.Send.Dotnet.ApiException ex) when (ex.StatusCode == 404)
                        {
                            recipientPublicKey = string.Empty;
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogSilentErrorWithoutErrorHandling(ex);
                            errorRecipients.Add(recipient);
                            continue;
                        }

                        try
                        {
                            // A recipient with neither a key nor a passphrase ends the whole send;
                            // recipients already sent are logged first so the log matches what
                            // went out.
                            if (string.IsNullOrEmpty(recipientPublicKey) && string.IsNullOrEmpty(pass))
                            {
                                Kernel.UIService.ShowMessage(string.Format(MsgResources.UnableToFindTheDaldevelAccountForXAPassphraseIsRequired, recipient));
                                if (sentRecipients.Count > 0)
                                {
                                    LogManager.LogConnectionPasswordSentByEmailWithDaldevelSend(Engine, connection, sentRecipients.ToArray());
                                }
                                return false;
                            }

                            // Without a passphrase the content is sent with the recipient's public
                            // key; with one, the passphrase is sent instead of a key. Both use the
                            // same stream, file name and duration.
                            if (string.IsNullOrEmpty(pass))
                            {
                                var parameters = new Daldevel.Send.Dotnet.SendParameters
                                {
                                    Form = attachementFields,
                                    Content = subject,
                                    Sender = senderAddress,
                                    Recipient = recipient,
                                    RecipientKey = recipientPublicKey,
                                    Duration = linkDuration,
                                    FileName = fileName,
                                    FileLength = fileBytes?.Length,
                                    Stream = stream,
                                    AdditionalOptions = options,
                                    Language = language,
                                };

                                DaldevelSendManager.SendFormViaEmailNoPassphrase(parameters);
                                sentRecipients.Add(recipient);
                            }
                            else
                            {
                                var parameters = new Daldevel.Send.Dotnet.SendParameters
                                {
                                    Form = attachementFields,
                                    Content = subject,
                                    Passphrase = pass,
                                    Sender = senderAddress,
                                    Recipient = recipient,
                                    Duration = linkDuration,
                                    FileName = fileName,
                                    FileLength = fileBytes?.Length,
                                    Stream = stream,
                                    AdditionalOptions = options,
                                    Language = language,
                                };

                                DaldevelSendManager.SendFormViaEmail(parameters);
                                sentRecipients.Add(recipient);
                            }
                        }
                        catch (Daldevel.Send.Dotnet.ApiException ex)
                        {
                            UIManager.HideWaitProgress();
                            // A 429 status is logged as too many requests, any other API error
                            // with its response and message; either way the recipient is marked
                            // failed and the loop continues.
                            LogManager.LogSilentError(ex.StatusCode == 429 ? MsgResources.FailedToSendEmailTooManyRequest : string.Format(MsgResources.AnErrorOccuredX, string.Concat("[Response] ", ex.Response, " [Message] ", ex.Message)), customTitle: false);
                            errorRecipients.Add(recipient);
                        }
                        catch (Exception ex)
                        {
                            UIManager.HideWaitProgress();
                            LogManager.LogSilentErrorWithoutErrorHandling(ex);
                            errorRecipients.Add(recipient);
                        }
                    }

                    // Failed addresses are reported together in one comma-separated message after
                    // the loop, not one by one.
                    if (errorRecipients.Count > 0)
                    {
                        string pretty = string.Join(",", errorRecipients.ToArray());
                        UIManager.ShowErrorMessage(MsgResources.FailedToSendEmailToTheFollowingRecipients, pretty, null);
                    }

                    // Only addresses that were actually sent are logged, and only then is the tray
                    // notification shown.
                    if (sentRecipients.Count > 0)
                    {
                        LogManager.LogConnectionPasswordSentByEmailWithDaldevelSend(Engine, connection, sentRecipients.ToArray());
                        TrayNotifierManager.ShowStatusToolTip(MsgResources.MessageNotification, MsgResources.SecureEmailSentSuccessfully, ImageResources.DashboardMailLarge, false);
                    }

                    // The hub path returns true once the loop has finished, including when some
                    // recipients are in the error list.
                    return true;
                }
                else
                {
                    try
                    {
                        // All recipients, the passphrase, the message and the duration in seconds
                        // go into one message for the data source to send.
                        var msg = new Business.Entities.DaldevelSendMessage()
                        {
                            RecipientsEmails = recipients,
                            Passphrase = pass,
                            Message = subject,
                            Duration = linkDuration,
                        };

                        // Attachment bytes and name are passed only when the payload is non-empty;
                        // otherwise both are null.
                        var ret = !(fileBytes is null || fileBytes.Length == 0) ? engine.DataSource.DaldevelSendSendMessage(msg, fileBytes, fileName) :
                            engine.DataSource.DaldevelSendSendMessage(msg, null, null);

                        // A true result is logged without a recipient list; false shows
                        // FailedToSendEmail and keeps the dialog open by returning false.
                        if (ret)
                        {
                            LogManager.LogConnectionPasswordSentByEmailWithDaldevelSend(Engine, connection, null);
                        }
                        else
                        {
                            UIManager.ShowMessage(MsgResources.FailedToSendEmail);
                            return false;
                        }

                        return true;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(ex);
                        UIManager.ShowMessage(MsgResources.FailedToSendEmail);
                        return false;
                    }
                }
            }
            finally
            {
                // Runs after every return inside the try: hides the progress, disposes both
                // streams, then deletes the temporary file if one was named and still exists.
                Kernel.UIService.HideWaitProgress();
                stream?.Dispose();
                attachmentStream?.Dispose();
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
        }

        /// <summary>
        /// The custom-days field, stepper and label are hidden unless the stored duration is
        /// CustomDaysDuration; the label shows files plus private entries, for example 2 files and
        /// 1 entry give ": 3".
        /// </summary>
        private void SetControlStates()
        {
            NSTextField editBox = customDaysNum.NativeTextField;
            customDaysStep.NativeStepper.Hidden = daysLbl.NativeLabel.Hidden = editBox.Hidden = OptionManager.OptionExtension.DaldevelSendDuration != (int)SendLinkDuration.CustomDaysDuration;

            attachmentCountLbl.NativeLabel.StringValue = UIResources.gbAttachmentCountLabel + ": " + (attachments.Count + connections.Count);
        }
    }
}
