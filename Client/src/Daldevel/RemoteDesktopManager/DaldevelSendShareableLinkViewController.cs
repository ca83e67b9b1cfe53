/*
 * Builds a shareable link for a message, an optional passphrase and optional attachments, then
 * shows the result in a follow-up sheet. Key-value-observed properties hold the form's values.
 * Duration and delete permission go straight into OptionManager.OptionExtension, while the view
 * limit, message and passphrase stay in fields. Attachments are picked files and private-vault
 * connections. On OK, CreateShareableLink validates the input, converts the duration and view
 * limit, and packs the attachments into bytes or a temporary file. It then sends through the data
 * source's own call or the Send SDK, and deletes any temporary file afterwards.
 */
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Send.Dotnet;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Each setter brackets its change with WillChangeValue and DidChangeValue so bound controls
	/// see it; several setters also call SetControlStates to refresh which controls are visible.
	/// </summary>
	public class DaldevelSendShareableLinkViewController : BaseViewController
    {
        #region Fields

        UILabelCell attachmentCountLbl;
        NSArray availableLinkDuration;
        NSArray availableSendViewLimits;
        /// <summary>
        /// Files picked by the user or passed to the constructor; CreateShareableLink packs them
        /// together with the connections list.
        /// </summary>
        private readonly List<DataSourceMessageAttachment> attachments = new List<DataSourceMessageAttachment>();
        Connection connection;
        /// <summary>
        /// Private-vault entries chosen in SelectAttachmentPrivateEntry; they count toward the
        /// attachment label alongside the files.
        /// </summary>
        private readonly List<Connection> connections = new List<Connection>();
        UINumFieldCell customDaysNum;
        UIStepperCell customDaysStep;
        UILabelCell daysLbl;
        /// <summary>
        /// Becomes true after the first reveal is approved and logged, so later toggles skip the
        /// prompt and the log entry.
        /// </summary>
        private bool isCheckout = false;
        string message;
        string password;
        UIRow securedRow;
        /// <summary>
        /// Read by GetViewLimit and SetControlStates; unless the setter runs, it keeps the enum's
        /// default value.
        /// </summary>
        SendViewLimit sendViewLimit;
        private bool showSensitive;
        UIRow unsecuredRow;
        int viewLimitCount;
        UINumFieldCell viewLimitNum;
        UIStepperCell viewLimitStep;
        #endregion

        #region Constructor

        public DaldevelSendShareableLinkViewController(ConnectionEngine engine) : base(engine)
        {
        }
        /// <summary>
        /// The second argument is stored in the message field, and the password field is left
        /// unset. A non-empty filePath is loaded at once as a file attachment.
        /// </summary>
        public DaldevelSendShareableLinkViewController(ConnectionEngine engine, string password, Connection connection, string filePath) : base(engine)
        {
            message = password;
            this.connection = connection;

            if(!String.IsNullOrEmpty(filePath))
            {
                SetSelectedFileAttachment(filePath);
            }

        }
        #endregion

        #region Properties
        [Export("availableLinkDuration")]
        private NSArray AvailableLinkDuration
        {
            get
            {
                // The enum values are built on first access and cached in the field for later
                // bindings.
                return availableLinkDuration ?? (availableLinkDuration = UIHelper.GetEnumValues<SendLinkDuration>());
            }
        }
        [Export("availableSendViewLimits")]
        private NSArray AvailableSendViewLimits
        {
            get
            {
                return availableSendViewLimits ?? (availableSendViewLimits = UIHelper.GetEnumValues<SendViewLimit>());
            }
        }
        /// <summary>
        /// Stored in the shared option extension rather than in a field, so the value carries
        /// beyond this dialog.
        /// </summary>
        [Export("canDelete")]
        private bool CanDelete
        {
            get
            {
                return OptionManager.OptionExtension.DaldevelSendCanDelete;
            }
            set
            {
                WillChangeValue("canDelete");
                OptionManager.OptionExtension.DaldevelSendCanDelete = value;
                DidChangeValue("canDelete");
            }
        }
        /// <summary>
        /// Number of days, used only when the OneMonth duration is chosen; CreateShareableLink
        /// multiplies it into seconds.
        /// </summary>
        [Export("customDays")]
        private int CustomDays
        {
            get
            {
                return OptionManager.OptionExtension.DaldevelSendCustomDuration;
            }
            set
            {
                WillChangeValue("customDays");
                OptionManager.OptionExtension.DaldevelSendCustomDuration = value;
                DidChangeValue("customDays");
            }
        }

        [Export("message")]
        private string Message
        {
            get
            {
                return message;
            }
            set
            {
                WillChangeValue("message");
                message = value;
                DidChangeValue("message");
            }
        }
        [Export("password")]
        private string Password
        {
            get
            {
                return password;
            }
            set
            {
                WillChangeValue("password");
                password = value;
                DidChangeValue("password");
            }
        }

        /// <summary>
        /// Write-only. A null model or a number outside SendLinkDuration falls back to OneDay
        /// before it is stored in the options.
        /// </summary>
        [Export("selectedLinkDuration")]
        private EnumValueModel SelectedLinkDuration
        {
            set
            {
                WillChangeValue("selectedLinkDuration");
                if (value == null || !Enum.IsDefined(typeof(SendLinkDuration), value.Value))
                {
                    OptionManager.OptionExtension.DaldevelSendDuration = (int)SendLinkDuration.OneDay;
                }
                else
                {
                    OptionManager.OptionExtension.DaldevelSendDuration = value.Value;
                }

                DidChangeValue("selectedLinkDuration");
                SetControlStates();
            }
        }
        /// <summary>
        /// Write-only. A null or undefined value becomes Unlimited, so GetViewLimit then returns
        /// null.
        /// </summary>
        [Export("sendViewLimit")]
        private EnumValueModel SendViewLimitValue
        {
            set
            {
                WillChangeValue("sendViewLimit");
                if (value == null || !Enum.IsDefined(typeof(SendViewLimit), value.Value))
                {
                    this.sendViewLimit = SendViewLimit.Unlimited;
                }
                else
                {
                    this.sendViewLimit = (SendViewLimit)value.Value;
                }


                DidChangeValue("sendViewLimit");
                SetControlStates();
            }
        }

        [Export("viewLimitCount")]
        private int ViewLimitCount
        {
            get
            {
                return this.viewLimitCount;
            }
            set
            {
                WillChangeValue("viewLimitCount");
                this.viewLimitCount = value;
                DidChangeValue("viewLimitCount");
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Returning false keeps the dialog open. An empty message stops here before any progress
        /// indicator or network call starts.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (string.IsNullOrEmpty(message))
            {
                UIManager.ShowErrorMessage(MsgResources.AMessageIsRequired);
                return false;
            }

            return this.CreateShareableLink();
        }

        /// <summary>
        /// A missing path returns without any message. A file that fails ValidateFileSizeForSend
        /// shows that method's error text and is not added.
        /// </summary>
        public void SetSelectedFileAttachment(string filePath)
        {
            if (!File.Exists(filePath))
                return;

            // Load data in a byte array and check size
            var data = File.ReadAllBytes(filePath);
            decimal sizeInMegabytes = FileManager.GetFileSizeInMB(data.LongLength);
            string errorMessage = null;
            if (!DaldevelSendManager.ValidateFileSizeForSend(sizeInMegabytes, ref errorMessage))
            {
                UIManager.ShowErrorMessage(errorMessage);
                return;
            }
            attachments.Add(new DataSourceMessageAttachment()
            {
                Type = SecureAttachmentType.File,
                Id = Guid.NewGuid(),
                Name = Path.GetFileName(filePath),
                Data = data,
                Size = data.Length.ToString()
            });
        }
        /// <summary>
        /// The first reveal must pass TryGetMessagePasswordRevealed, which yields a comment for the
        /// viewed-password log entry. If it fails, nothing toggles.
        /// </summary>
        private void butSecure_Click(object sender, EventArgs e)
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

            // Exactly one of the two rows is visible at a time: the plain row while showSensitive
            // is true, the masked row otherwise.
            showSensitive = !showSensitive;
            unsecuredRow.Visible = showSensitive;
            securedRow.Visible = !showSensitive;
        }
        /// <summary>
        /// The temporary file path and both streams are declared outside the try so the finally
        /// block can dispose them and delete the file on every exit path.
        /// </summary>
        private bool CreateShareableLink()
        {
            string filePath = null;
            FileStream fileStream = null;
            MemoryStream memoryStream = null;
            try
            {
                UIManager.ShowWaitProgress(MsgResources.GeneratingDaldevelSendLink);

                string passphrase = this.Password;
                string content = this.Message;

                // Retrieve sender from current connection
                var engine = EngineCurrencyManager.CurrentUIEngine;
                // For a hub data source, the sender is the hub user's security name; otherwise it
                // is the cloud login name.
                var sender = engine.DataSource is HubConnectionDataSource ? engine.Context.User.UserEntity.UserSecurity.Name : CloudManager.LoggedUserName;

                #region validation
                // The progress is hidden before the error is shown, so the wait indicator does not
                // sit over the message box.
                if (engine.DataSourceSettings.DaldevelSendRequirePassphrase && string.IsNullOrWhiteSpace(passphrase))
                {
                    UIManager.HideWaitProgress();
                    UIManager.ShowErrorMessage(MsgResources.PassphraseIsMandatoryInThisDataSourceWhenUsingDaldevelSend, this.Password);
                    return false;
                }
                #endregion

                #region duration
                int durationOption = OptionManager.OptionExtension.DaldevelSendDuration;
                SendLinkDuration duration = SendLinkDuration.OneDay;
                // A stored duration that is not a defined enum value falls back to OneDay.
                if (Enum.IsDefined(typeof(SendLinkDuration), durationOption))
                {
                    duration = (SendLinkDuration)durationOption;
                }

                // OneMonth means a custom length in days: for example 3 days gives 3 * 60 * 60 *
                // 24 = 259200 seconds. Any other choice uses the enum's numeric value directly as
                // seconds.
                var durationInSeconds = 0;
                if (duration == SendLinkDuration.OneMonth)
                {
                    durationInSeconds = OptionManager.OptionExtension.DaldevelSendCustomDuration * 60 * 60 * 24;
                }
                else
                {
                    durationInSeconds = (int)duration;
                }
                #endregion

                #region view limit
                PayloadOptions opt = new PayloadOptions()
                {
                    CanDeleteNow = this.CanDelete,
                    ViewLimit = GetViewLimit()
                };

                // A null view limit (unlimited) is stored as 0. SaveOptionExtension persists this
                // together with the other option-extension values changed in the dialog.
                OptionManager.OptionExtension.DaldevelSendViewLimit = (int)(opt.ViewLimit ?? 0);
                OptionManager.SaveOptionExtension();
                #endregion

                #region attachment
                var form = new List<FormField>();
                byte[] data = null;
                string name = null;
                // Fills data and name from the files and connections, and may set filePath and the
                // streams through ref arguments.
                DaldevelSendManager.PrepareAttachments(Engine, connections, attachments, ref filePath, ref fileStream, ref memoryStream, ref data, ref name);
                // When bytes were produced but no stream was opened, they are written to filePath
                // and reopened for reading, so the SDK path always gets a stream for non-empty
                // data.
                if (data != null && data.Length > 0 && fileStream == null)
                {
                    File.WriteAllBytes(filePath, data);
                    fileStream = File.OpenRead(filePath);
                }
                #endregion

                string result = string.Empty;
                // The BRAROVAN path sends the raw bytes and the name directly, with no stream. A
                // failed result shows its error and returns false; the finally block still hides
                // the progress.
                if (engine.DataSource.IsBrarovan)
                {
                    DaldevelSendMessage dataSourceRequest = new DaldevelSendMessage()
                    {
                        RecipientsEmails = null,
                        Passphrase = passphrase,
                        Message = content,
                        Duration = durationInSeconds,
                        ViewLimit = opt.ViewLimit,
                        AllowRecipientToDeleteMessage = opt.CanDeleteNow ?? false,
                        FormFields = new List<SendFormField>()
                    };
                    // Empty or missing data sends the request with no file bytes and no name.
                    var res = data != null && data.Length > 0 ? engine.DataSource.DaldevelSendCreateLink(dataSourceRequest, data, name) : engine.DataSource.DaldevelSendCreateLink(dataSourceRequest, null, null);
                    if (res?.Result == SaveResult.Success)
                    {
                        result = res.Data;
                    }
                    else
                    {
                        UIManager.ShowErrorMessage(res?.ErrorMessage ?? "");
                        return false;
                    }
                }
                else
                {
                    //Send SDK
                    if (!String.IsNullOrEmpty(passphrase))
                    {
                        // With a passphrase, the passphrase-protected SDK call is used. Otherwise
                        // the same parameters without Passphrase go to the no-passphrase call.
                        var parameters = new Daldevel.Send.Dotnet.SendParameters()
                        {
                            Form = form,
                            Content = content,
                            Passphrase = passphrase,
                            Sender = sender,
                            Duration = durationInSeconds,
                            FileLength = data?.Length,
                            FileName = name,
                            Stream = fileStream,
                            AdditionalOptions = opt
                        };
                        result = DaldevelSendManager.SendFormViaLink(parameters);
                    }
                    else
                    {
                        var parameters = new Daldevel.Send.Dotnet.SendParameters()
                        {
                            Form = form,
                            Content = content,
                            Sender = sender,
                            Duration = durationInSeconds,
                            FileLength = data?.Length,
                            FileName = name,
                            Stream = fileStream,
                            AdditionalOptions = opt
                        };
                        result = DaldevelSendManager.SendFormViaLinkNoPassphrase(parameters);
                    }

                }

                // Runs only when no early return or exception happened; the link text in result is
                // handed to the sheet that displays it.
                var createShareableLinkViewController = new CreateShareableLinkViewController(Engine, result);
                DialogHelper.RunSheetForController(createShareableLinkViewController);

                // The analytics event marks only file attachments; picked connections do not set
                // the HasAttachments flag.
                AnalyticsManager.AddFeatureEvent(FeatureType.DaldevelSend, "ShareableLink", attachments.Count > 0 ? "HasAttachments" : null, "");

                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged and shown to the user, and leaves the dialog open
                // by returning false.
                LogManager.LogSilentErrorWithoutErrorHandling(e);
                UIManager.HideWaitProgress();
                UIManager.ShowErrorMessage(e.Message);
                return false;
            }
            finally
            {
                UIManager.HideWaitProgress();
                // Runs after the success return as well as after the false returns, so the
                // temporary attachment file never outlives this call.
                fileStream?.Dispose();
                memoryStream?.Dispose();
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                    File.Delete(filePath);
            }
        }

        /// <summary>
        /// OnlyOnce gives 1, Custom gives the number typed in the field, and Unlimited or any other
        /// value gives null, which means no limit.
        /// </summary>
        private int? GetViewLimit()
        {
            switch (sendViewLimit)
            {
                case SendViewLimit.OnlyOnce:
                    return 1;
                case SendViewLimit.Custom:
                    // IntValue parses the text field's current content rather than a bound
                    // property.
                    return viewLimitNum.NativeTextField.IntValue;
                case SendViewLimit.Unlimited:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Offers a choice between a private-vault entry and a local file; each menu item leads to
        /// its own selection handler.
        /// </summary>
        private void PopAttachmentTypeMenu(object sender, EventArgs e)
        {
            NSMenu optionMenu = new NSMenu();
            optionMenu.AddItem(new NSMenuItem(UIResources.lblPrivateConnections, SelectAttachmentPrivateEntry));
            optionMenu.AddItem(new NSMenuItem(UIResources.lblFile, SelectAttachmentFile));

            // The menu is placed at an offset from the clicked button's frame origin in the view's
            // coordinates.
            CGPoint loc = ((NSButton)sender).Frame.Location;
            loc.X += 25;
            loc.Y += 70;

            optionMenu.PopUpMenu(null, loc, View);
        }

        private void SelectAttachmentFile(object sender, EventArgs e)
        {
            string fileName = string.Empty;

            // The open-panel callback does the loading. Only the first returned name is used, and
            // empty results leave the attachments unchanged.
            Kernel.UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, (fileNames) =>
            {
                if (ArrayUtils.IsNullOrEmpty(fileNames))
                    return;

                fileName = fileNames[0];

                if (string.IsNullOrEmpty(fileName))
                    return;

                // Load data in a byte array and check size
                var data = File.ReadAllBytes(fileName);
                decimal sizeInMegabytes = FileManager.GetFileSizeInMB(data.LongLength);
                // This path uses a fixed 25 MB limit instead of ValidateFileSizeForSend. A 30 MB
                // file shows the maximum-size message and is skipped.
                if (sizeInMegabytes > 25)
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.MaximumFileSize, "25 MB"));
                    return;
                }
                this.attachments.Add(new DataSourceMessageAttachment()
                {
                    Data = data,
                    Type = SecureAttachmentType.File,
                    Name = FileManager.GetFileNameForwardSlash(fileName),
                    Id = Guid.NewGuid(),
                    Size = data.Length.ToString()
                });
                this.SetControlStates();
            }, true, true);
        }
        private void SelectAttachmentPrivateEntry(object sender, EventArgs e)
        {
            // Web-credential entries are filtered out, so only non-web connections from the
            // private vault can be attached.
            Connection[] connections = EngineCurrencyManager.PrivateVaultEngine.Connections.Where(connection => connection.Credentials.CredentialType != CredentialResolverConnectionType.Web).ToArray();
            EntrySelectionViewController entryPicker = new EntrySelectionViewController(Engine, UIResources.lblSelectEntry, ImageResources.RibbonSessionLarge)
            {
                Entries = connections.ToArray()
            };
            try
            {
                DialogResult dialogResult = DialogHelper.RunSheetForController(entryPicker);
                if (dialogResult == DialogResult.Cancel)
                    return;

                TreeListNode node = entryPicker.SelectedNode;
                if (node == null)
                    return;

                // A node whose Tag is a string is a category. The loop walks down to its first
                // child until it reaches a non-category node, and gives up on an empty category.
                while (node.Tag is String)
                {
                    if (node.Nodes.Nodes.Length < 1)  // Can't select categories
                        return;

                    node = node.Nodes.Nodes[0] as TreeListNode;
                    if (node == null)
                        return;
                }

                // Adds the leaf's Tag as a Connection; a tag of any other type adds null to the
                // list.
                this.connections.Add(node.Tag as Connection);
                this.SetControlStates();
            }
            finally
            {
                // The picker is released even when the user cancels or no usable node is found.
                entryPicker.Release();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the custom-days controls only for OneMonth and the view-limit controls only for
        /// Custom, then refreshes the attachment count.
        /// </summary>
        private void SetControlStates()
        {
            bool isHidden;

            NSTextField txtField = customDaysNum.NativeTextField;
            // One chained assignment hides the stepper and the days label and records the flag,
            // which then also hides the text field.
            customDaysStep.NativeStepper.Hidden = daysLbl.NativeLabel.Hidden = isHidden =
                OptionManager.OptionExtension.DaldevelSendDuration != (int)SendLinkDuration.OneMonth;
                
            txtField.Hidden = isHidden;

            txtField = viewLimitNum.NativeTextField;
            viewLimitStep.NativeStepper.Hidden = isHidden = this.sendViewLimit != SendViewLimit.Custom;
            txtField.Hidden = isHidden;
            // The count adds files and connections: two files and one entry display as 3.
            this.attachmentCountLbl.NativeLabel.StringValue = UIResources.gbAttachmentCountLabel + ": " + (this.attachments.Count + this.connections.Count);
        }
        #endregion
    }
}
