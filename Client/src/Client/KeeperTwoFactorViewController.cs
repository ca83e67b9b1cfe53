/*
 * Shows one two-factor login step as a dialog: a channel pop-up, one push-action button row per
 * non-None push action, a code field, an invalid-code message and a duration pop-up, all bound
 * through key-value coding to the exported properties below. Choosing a channel goes through the
 * SelectedChannelItem setter into UpdateChannelInfo, which shows only the push rows the step
 * reports for that channel and shows the code and duration rows only for code channels, then
 * resizes the content. OK sends the typed code with the chosen duration and closes on success; an
 * API error reveals the invalid-code row instead. The grid rows are created in LoadView, so the
 * channel setter and UpdateChannelInfo rely on LoadView having run first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AppKit;
using Avalonia.Threading;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using KeeperSecurity.Authentication;
using KeeperSecurity.Authentication.Sync;
using ObjCRuntime;

namespace Client
{
    using Scaffolds;

    internal class KeeperTwoFactorViewController : BaseViewController
    {
        /// <summary>
        /// Wraps a channel in an NSObject so the pop-up's contentValues binding can read its
        /// exported text key; ToString yields the same localized text.
        /// </summary>
        private sealed class KeeperTwoFactorChannelItem : NSObject
        {
            public KeeperTwoFactorChannelItem(TwoFactorChannel channel)
            {
                this.Channel = channel;
            }

            public TwoFactorChannel Channel { get; init; }

            [Export("text")]
            public string Text => LocalizationManager.GetEnumText<KeeperTwoFactorChannel>(KeeperManager.ConvertTwoFactorChannel(this.Channel));

            public override string ToString()
            {
                return LocalizationManager.GetEnumText<KeeperTwoFactorChannel>(KeeperManager.ConvertTwoFactorChannel(this.Channel));
            }
        }

        private readonly TwoFactorStep twoFactorStep;
        /// <summary>
        /// Maps each push action to its row and button. LoadView fills it, UpdateChannelInfo
        /// toggles row visibility from it, and Release clears it.
        /// </summary>
        private readonly Dictionary<TwoFactorPushAction, (UIRow Row, UIButtonCell ButtonCell)> pushActionButtons = new();
        
        private NSArray availableDurations;
        private UIRow codeRow;
        private UIRow durationRow;
        private UIGrid grid;
        private UIRow invalidCodeRow;
        private string code = string.Empty;
        private KeeperTwoFactorViewController.KeeperTwoFactorChannelItem selectedChannelItem;
        private KeeperTwoFactorDuration duration = KeeperTwoFactorDuration.EveryLogin;
        /// <summary>
        /// Push actions the current channel supports; UpdateChannelInfo replaces this array on
        /// every channel change.
        /// </summary>
        private TwoFactorPushAction[] supportedPushActions = Array.Empty<TwoFactorPushAction>();

        public KeeperTwoFactorViewController(NativeHandle handle) : base(handle)
        {
            // Do nothing.
        }

        public KeeperTwoFactorViewController(NSCoder coder) : base(coder)
        {
            // Do nothing.
        }

        /// <summary>
        /// Builds one item per channel of the step and preselects the first; FirstOrDefault yields
        /// null when the step lists no channels.
        /// </summary>
        internal KeeperTwoFactorViewController(ConnectionEngine engine, TwoFactorStep twoFactorStep) : base(engine)
        {
            this.twoFactorStep = twoFactorStep;
            
            this.AvailableChannelItems = twoFactorStep.Channels.Select(c => new KeeperTwoFactorChannelItem(c)).ToArray();
            this.selectedChannelItem = this.AvailableChannelItems.FirstOrDefault();
        }

        [Export("code")]
        public string Code
        {
            // Coalesces a null (a binding can push null when the field is cleared) to empty, so
            // HasCode can read Length safely.
            get => this.code ?? string.Empty;
            // Also raises change notifications for hasCode, because that key is derived from code
            // and the OK button's enabled binding observes it; without them the button would not
            // follow the typing.
            private set
            {
                this.WillChangeValue("code");
                this.code = value;
                this.DidChangeValue("code");
                this.WillChangeValue("hasCode");
                this.DidChangeValue("hasCode");
            }
        }

        /// <summary>
        /// Gets or sets <see cref="System.Windows.Forms.DialogResult"/>.
        /// </summary>
        public System.Windows.Forms.DialogResult DialogResult { get; set; }

        [Export("hasCode")]
        public bool HasCode => this.Code.Length > 0;

        [Export("availableChannelItems")]
        private KeeperTwoFactorViewController.KeeperTwoFactorChannelItem[] AvailableChannelItems { get; }

        [Export("availableDurations")]
        private NSArray AvailableDurations
        {
            get
            {
                // Built once and cached, so every binding read gets the same array instance.
                if (this.availableDurations == null)
                {
                    this.availableDurations = UIHelper.GetEnumValues<KeeperTwoFactorDuration>(null);
                }

                return this.availableDurations;
            }
        }

        private TwoFactorChannel CurrentChannel => this.SelectedChannelItem.Channel;

        /// <summary>
        /// Translates the dialog's duration enum into the library's TwoFactorDuration that the step
        /// expects.
        /// </summary>
        private TwoFactorDuration Duration => KeeperManager.ConvertDuration(this.duration);

        [Export("duration")]
        private EnumValueModel DurationValue {
            get {
                // Returns the list entry whose integer value equals the stored duration, e.g. the
                // stored EveryLogin matches the entry whose Value converts to (int)EveryLogin;
                // returns null if no entry matches.
                return NSArray.FromArray<EnumValueModel>(this.AvailableDurations).FirstOrDefault(m => m != null && Convert.ToInt32(m.Value) == (int)this.duration);
            }
            set {
                this.WillChangeValue("duration");

                // A null or undefined value falls back to EveryLogin, so the field always holds a
                // defined member.
                if (value == null || !Enum.IsDefined(typeof(KeeperTwoFactorDuration), value.Value))
                {
                    this.duration = KeeperTwoFactorDuration.EveryLogin;
                }
                else
                {
                    this.duration = (KeeperTwoFactorDuration)value.Value;
                }

                this.DidChangeValue("duration");
            }
        }

        [Export("selectedChannelItem")]
        private KeeperTwoFactorViewController.KeeperTwoFactorChannelItem SelectedChannelItem
        {
            get
            {
                return this.selectedChannelItem;
            }

            // Called by the pop-up's selectedObject binding; after the notifications it recomputes
            // which rows show for the new channel.
            set
            {
                this.WillChangeValue("selectedChannelItem");
                this.selectedChannelItem = value;
                this.DidChangeValue("selectedChannelItem");

                this.UpdateChannelInfo();
            }
        }

        public override void LoadView()
        {
            // Starts the view at 420x200 and asks for 420x300; both are later replaced by the
            // measured height in UpdateChannelInfo.
            this.LoadView(new CGRect(new CGPoint(0, 0), new CGSize(420, 200)));

            this.PreferredContentSize = new CGSize(420, 300);
            this.View.TranslatesAutoresizingMaskIntoConstraints = false;

            var header = new HeaderView();
            header.TranslatesAutoresizingMaskIntoConstraints = false;
            header.Image = ImageResources.CredentialKeeperLarge;
            header.Title = UIResources.gbKeeperTwoFactor;
            this.View.AddSubview(header);
            header.AddConstraint(NSLayoutConstraint.Create(header, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 75.0f));
            this.View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Left, 1.0f, 0.0f)
            });

            this.grid = new UIGrid(this.Class.Name);
            var box = this.grid.CreateBox(false);
            var channelCell = new UIPopUpButtonCell(200);
            // content supplies the item objects, contentValues their text for display, and
            // selectedObject routes the user's choice back into SelectedChannelItem.
            channelCell.NativeButton.Bind("content", this, "availableChannelItems", null);
            channelCell.NativeButton.Bind("contentValues", this, "availableChannelItems.text", null);
            channelCell.NativeButton.Bind("selectedObject", this, "selectedChannelItem", null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblChannel, 95, true), channelCell);

            var pushActionNames = new Dictionary<TwoFactorPushAction, string>
            {
                { TwoFactorPushAction.DuoPush, UIResources.butDuoPush },
                { TwoFactorPushAction.DuoTextMessage, UIResources.butDuoSMS },
                { TwoFactorPushAction.DuoVoiceCall, UIResources.butDuoVoiceCall },
                { TwoFactorPushAction.TextMessage, StaticResources.SMS },
                { TwoFactorPushAction.KeeperDNA, UIResources.butKeeperDNA },
                { TwoFactorPushAction.Email, UIResources.lblEmail },
                { TwoFactorPushAction.WebAuthN, UIResources.butSecurityKey }
            };

            // Creates a row for every enum value except None, so all rows exist up front and
            // UpdateChannelInfo only hides or shows them. A value missing from pushActionNames
            // gets the lblUnknown title.
            foreach (TwoFactorPushAction pushAction in Enum.GetValues(typeof(TwoFactorPushAction)).Cast<TwoFactorPushAction>())
            {
                if (pushAction != TwoFactorPushAction.None)
                {
                    string text;
                    UIButtonCell pushActionButton = new (pushActionNames.TryGetValue(pushAction, out text) ? text : UIResources.lblUnknown, 200);
                    // The button also carries the enum value as its tag.
                    pushActionButton.NativeButton.Tag = (int)pushAction;
                    // The handler is registered with both add and remove delegates, so the
                    // subscription handler can detach it later.
                    this.EventSubscriptionHandler.RegisterEventHandler(this.PerformPushAction, handler => pushActionButton.NativeButton.Activated += handler, handler => pushActionButton.NativeButton.Activated -= handler);
                    this.pushActionButtons.Add(pushAction, new (box.CreateStandardRow(new UICell[]
                    {
                        new UISpaceCell(95),
                        pushActionButton
                    }), pushActionButton));
                }
            }
            
            var codeCell = new UITextFieldCell(200);
            // Continuous updates push each keystroke into Code, so hasCode and the OK button track
            // the field as the user types.
            codeCell.NativeTextField.Bind("value", this, "code", new BindingOptions { ContinuouslyUpdatesValue = true });
            this.codeRow = box.CreateStandardRow(new UILabelCell(UIResources.lblCode, 95, true), codeCell);

            var invalidCodeLabel = new UILabelCell(UIResources.lblInvalidCode, false) { TopPadding = 3 };
            invalidCodeLabel.NativeLabel.Alignment = NSTextAlignment.Left;
            invalidCodeLabel.NativeLabel.TextColor = NSColor.SystemRed;
            // Shown only after a failed submit; UpdateChannelInfo hides it again on each channel
            // change.
            this.invalidCodeRow = box.CreateCheckboxRow(new UICell[]
            {
                new UISpaceCell(95),
                invalidCodeLabel
            });

            var durationCell = new UIPopUpButtonCell(200);
            durationCell.NativeButton.Bind("content", this, "availableDurations", null);
            durationCell.NativeButton.Bind("contentValues", this, "availableDurations.text", null);
            durationCell.NativeButton.Bind("selectedObject", this, "duration", null);

            // Events handlers have to be register manually here (otherwise they will not call the methods found on the instance).
            this.EventSubscriptionHandler.RegisterEventHandler(this.ButOk_Click, handler => this.DialogHost.OKButton.Activated += handler, handler => this.DialogHost.OKButton.Activated -= handler);

            // OK stays disabled while the code is empty.
            this.DialogHost.OKButton.Bind("enabled", this, "hasCode", new BindingOptions { ContinuouslyUpdatesValue = true });

            this.durationRow = box.CreateStandardRow(new UILabelCell(UIResources.lblDuration, 95, true), durationCell);

            // Places the grid below the header view.
            this.grid.EmbedUnder(this.View, header);

            // First visibility pass; it must come after every row above is created because
            // UpdateChannelInfo touches codeRow, invalidCodeRow and durationRow.
            this.UpdateChannelInfo();
        }

        /// <summary>
        /// Clears the button map only when the base release succeeds; on false the map is left
        /// untouched.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            
            this.pushActionButtons.Clear();
            return true;
        }

        /// <summary>
        /// Sets the duration on the step before sending, since SendCode is what carries the chosen
        /// duration. As an async void handler, exceptions must be caught here; on success the
        /// result is recorded and the dialog closes with OK.
        /// </summary>
        private async void ButOk_Click(object sender, EventArgs e)
        {
            try
            {
                this.twoFactorStep.Duration = this.Duration;
                await this.twoFactorStep.SendCode(this.CurrentChannel, this.Code);
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                
                this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
            }
            catch (KeeperApiException kex)
            {
                // Only the throttled code also shows the server message; every API error reveals
                // the invalid-code row and keeps the dialog open for another try.
                if (kex.Code == "throttled")
                {
                    UIManager.ShowErrorMessage(kex.Message);
                }

                // Row visibility is changed on the UI thread through the Avalonia dispatcher.
                Dispatcher.UIThread.Invoke(() => this.invalidCodeRow.Visible = true);

                // After 50 ms, resizes to the grid's minimum height plus the 75-point header, e.g.
                // a 180-point grid gives 255; the task is not awaited.
                _ = System.Threading.Tasks.Task.Delay(50).ContinueWith(_ => ThreadManager.Invoke(() => this.PreferredContentSize = new CGSize(420, this.grid.GetMinimumSize().Height + 75)));
            }
            catch (Exception ex)
            {
                /* report the error and give them a second chance to enter 2FA */
                UIManager.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Identifies the action by the button's title, compared against the same resource strings
        /// used to build the buttons; the tag is not read. A title matching no case sends nothing,
        /// yet the button is still retitled and disabled.
        /// </summary>
        private void PerformPushAction(object sender, EventArgs e)
        {
            if (!(sender is NSButton nsButton))
            {
                return;
            }

            // The duration is applied before the push so the step carries the chosen duration with
            // it.
            this.twoFactorStep.Duration = this.Duration;

            switch (nsButton.Title)
            {
                case var title when title == UIResources.butDuoPush:
                    this.twoFactorStep.SendPush(TwoFactorPushAction.DuoPush);
                    break;
                case var title when title == UIResources.butDuoSMS:
                    this.twoFactorStep.SendPush(TwoFactorPushAction.DuoTextMessage);
                    break;
                case var title when title == UIResources.butDuoVoiceCall:
                    this.twoFactorStep.SendPush(TwoFactorPushAction.DuoVoiceCall);
                    break;
                case var title when title == StaticResources.SMS:
                    this.twoFactorStep.SendPush(TwoFactorPushAction.TextMessage);
                    break;
                case var title when title == UIResources.butKeeperDNA:
                    this.twoFactorStep.SendPush(TwoFactorPushAction.KeeperDNA);
                    break;
                case var title when title == UIResources.lblEmail:
                    this.twoFactorStep.SendPush(TwoFactorPushAction.Email);
                    break;
                case var title when title == UIResources.butSecurityKey:
                    this.twoFactorStep.SendPush(TwoFactorPushAction.WebAuthN);
                    break;
            }
            
            // The button is retitled and disabled so it fires once; nothing in this class enables
            // it again.
            nsButton.Title = UIResources.lblSent;
            nsButton.Enabled = false;
        }

        private void UpdateChannelInfo()
        {
            // The step decides which push actions the current channel supports; only their rows
            // stay visible.
            this.supportedPushActions = this.twoFactorStep.GetChannelPushActions(this.CurrentChannel);

            foreach (KeyValuePair<TwoFactorPushAction, (UIRow Row, UIButtonCell ButtonCell)> buttonAction in this.pushActionButtons)
            {
                buttonAction.Value.Row.Visible = this.supportedPushActions.Contains(buttonAction.Key);
            }

            // Code and duration rows share the same IsCodeChannel test, and any earlier
            // invalid-code message is cleared for the new channel.
            this.codeRow.Visible = this.twoFactorStep.IsCodeChannel(this.CurrentChannel);
            this.invalidCodeRow.Visible = false;
            this.durationRow.Visible = this.twoFactorStep.IsCodeChannel(this.CurrentChannel);

            // After 100 ms, resizes on the UI thread using the same grid-height-plus-75 formula as
            // ButOk_Click; the task is not awaited.
            _ = System.Threading.Tasks.Task.Delay(100).ContinueWith(_ => ThreadManager.Invoke(() => this.PreferredContentSize = new CGSize(420, this.grid.GetMinimumSize().Height + 75)));
        }
    }
}
