/*
 * Shows a macOS dialog where the user picks a Keeper two-factor channel and then either presses a
 * push-action button, types a code, or chooses how long the approval lasts. The channel popup,
 * code field and duration popup are bound through exported keys (selectedChannelItem, code,
 * duration), so their setters raise WillChangeValue/DidChangeValue for the bindings to follow.
 * Changing the channel calls UpdateChannel, which shows only the rows that channel supports and
 * resizes the dialog. UpdateChannel uses rows created in LoadView, so it only works once the view
 * is loaded. The caller reads ChannelInfo, Code, Duration and PushAction after the dialog closes.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using KeeperSecurity.Authentication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager
{
    public class KeeperTwoFactorViewController : Client.BaseViewController
    {
        /// <summary>
        /// Fixed by the constructor; it only matters for code channels, where it shows the red
        /// invalid-code row.
        /// </summary>
        private readonly bool _invalidCode = false;
        private NSArray _availableDurations = null;
        private string _code = null;
        private UIRow _codeRow;
        private KeeperTwoFactorDuration _duration;
        private UIRow _durationRow;
        private NSScrollView _scrollView;
        private UIRow _invalidCodeRow;
        private ChannelItem _selectedChannelItem;
        private readonly ChannelItem[] _availableChannelItems;
        /// <summary>
        /// Holds one entry per push action except None, filled in LoadView; the button is kept with
        /// its row so Release can detach the Activated handler.
        /// </summary>
        private readonly Dictionary<TwoFactorPushAction, (UIRow Row, UIButtonCell ActionButton)> _pushActionRows = new Dictionary<TwoFactorPushAction, (UIRow Row, UIButtonCell ActionButton)>();

        public KeeperTwoFactorViewController(IntPtr handle) : base(handle)
        {
        }

        public KeeperTwoFactorViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The channels are enumerated once here; the first one is preselected, and an empty list
        /// leaves ChannelInfo null, so UpdateChannel hides every optional row.
        /// </summary>
        public KeeperTwoFactorViewController(IEnumerable<ITwoFactorChannelInfo> channels, bool invalidCode = false) : base(string.Empty, NSBundle.MainBundle)
        {
            _invalidCode = invalidCode;
            _availableChannelItems = channels.Select(x => new ChannelItem(x)).ToArray();
            _selectedChannelItem = _availableChannelItems.FirstOrDefault();
        }

        public ITwoFactorChannelInfo ChannelInfo => _selectedChannelItem?.ChannelInfo;

        [Export("code")]
        public string Code
        {
            get => _code;
            private set
            {
                // The text field binding writes through this setter on every keystroke, so the
                // change notifications keep the binding and observers in step.
                WillChangeValue("code");
                _code = value;
                DidChangeValue("code");
            }
        }

        /// <summary>
        /// The popup works with the local KeeperTwoFactorDuration enum;
        /// KeeperManager.ConvertDuration maps it to the library's TwoFactorDuration.
        /// </summary>
        public TwoFactorDuration Duration => KeeperManager.ConvertDuration(_duration);

        /// <summary>
        /// Keeps its default value unless a push button is pressed while a push-capable channel is
        /// selected.
        /// </summary>
        public TwoFactorPushAction PushAction { get; private set; }

        [Export("availableChannelItems")]
        private ChannelItem[] AvailableChannelItems => _availableChannelItems;

        [Export("availableDurations")]
        private NSArray AvailableDurations => _availableDurations ?? (_availableDurations = Client.UIHelper.GetEnumValues<KeeperTwoFactorDuration>(null));

        /// <summary>
        /// An unset or unrecognised value falls back to the default duration instead of casting an
        /// undefined enum value.
        /// </summary>
        [Export("duration")]
        private Client.Scaffolds.EnumValueModel SelectedDuration
        {
            // Returns the model whose Value matches _duration, or null if none matches.
            get => NSArray.FromArray<Client.Scaffolds.EnumValueModel>(AvailableDurations).FirstOrDefault(m => (KeeperTwoFactorDuration)m.Value == _duration);
            set
            {
                WillChangeValue("duration");
                _duration = value == null || !Enum.IsDefined(typeof(KeeperTwoFactorDuration), value.Value) ? default(KeeperTwoFactorDuration) : (KeeperTwoFactorDuration)value.Value;
                DidChangeValue("duration");
            }
        }

        [Export("selectedChannelItem")]
        private ChannelItem SelectedChannelItem
        {
            get => _selectedChannelItem;
            set
            {
                WillChangeValue("selectedChannelItem");
                _selectedChannelItem = value;
                DidChangeValue("selectedChannelItem");
                // Runs after the change notification so the row visibility and dialog height
                // follow the newly selected channel.
                UpdateChannel();
            }
        }

        public override void LoadView()
        {
            // This is only a starting size; UpdateChannel replaces it with the measured grid
            // height.
            PreferredContentSize = new CGSize(420f, 300f);

            View = new Client.BaseView(new CoreGraphics.CGRect(new CoreGraphics.CGPoint(0f, 0f), new CoreGraphics.CGSize(420f, 200f)));
            View.TranslatesAutoresizingMaskIntoConstraints = false;
            var headerView = new Client.HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Image = ImageResources.CredentialKeeperLarge;
            headerView.Title = UIResources.gbKeeperTwoFactor;
            View.AddSubview(headerView);

            headerView.AddConstraint(NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 75f));
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1f, 0f)
            });

            var grid = new Daldevel.UIGrid.UIGrid("KeeperTwoFactorGrid");

            // Standard cells
            var standardBox = grid.CreateBox();

            var channelCell = new UIPopUpButtonCell(200f);
            channelCell.NativeButton.Bind("content", this, "availableChannelItems", null);
            // The display strings come from the "text" key that ChannelItem exports, while
            // selectedObject writes the chosen ChannelItem back through SelectedChannelItem.
            channelCell.NativeButton.Bind("contentValues", this, "availableChannelItems.text", null);
            channelCell.NativeButton.Bind("selectedObject", this, "selectedChannelItem", null);
            var channelRow = standardBox.CreateStandardRow(new UILabelCell(UIResources.lblChannel, 160f, true), channelCell);

            var pushActions = new Dictionary<TwoFactorPushAction, string>
            {
                { TwoFactorPushAction.DuoPush, UIResources.butDuoPush },
                { TwoFactorPushAction.DuoSms, UIResources.butDuoSMS },
                { TwoFactorPushAction.DuoVoiceCall, UIResources.butDuoVoiceCall },
                { TwoFactorPushAction.Sms, UIResources.butSMS },
                { TwoFactorPushAction.KeeperDna, UIResources.butKeeperDNA },
                { TwoFactorPushAction.Email, UIResources.butEmail },
                { TwoFactorPushAction.SecurityKey, UIResources.butSecurityKey }
            };

            // Every enum value except None gets a row, even one missing from pushActions, which
            // then shows the unknown label; UpdateChannel later hides the rows the channel does
            // not support.
            foreach (TwoFactorPushAction pushAction in Enum.GetValues(typeof(TwoFactorPushAction)).Cast<TwoFactorPushAction>())
            {
                if (pushAction == TwoFactorPushAction.None)
                {
                    continue;
                }

                var pushActionCell = new UIButtonCell(pushActions.TryGetValue(pushAction, out var pushActionTextKey) ? pushActionTextKey : UIResources.lblUnknown, 200f);
                // The tag carries the enum value so the shared handler can tell which action was
                // pressed.
                pushActionCell.NativeButton.Tag = (int)pushAction;
                pushActionCell.NativeButton.Activated += PushActionButton_Activated;
                _pushActionRows.Add(pushAction, (standardBox.CreateStandardRow(new UISpaceCell(160), pushActionCell), pushActionCell));
            }

            var codeCell = new UITextFieldCell(200f);
            // ContinuouslyUpdatesValue pushes each edit into Code straight away instead of waiting
            // for editing to end.
            codeCell.NativeTextField.Bind("stringValue", this, "code", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            _codeRow = standardBox.CreateStandardRow(new UILabelCell(UIResources.lblCode, 160f, true), codeCell);

            var invalidCodeCell = new UILabelCell(UIResources.lblInvalidCode, false) { TopPadding = 3f };
            invalidCodeCell.NativeLabel.Alignment = NSTextAlignment.Left;
            invalidCodeCell.NativeLabel.TextColor = NSColor.SystemRedColor;
            _invalidCodeRow = standardBox.CreateCheckboxRow(new UISpaceCell(160), invalidCodeCell);

            var durationCell = new UIPopUpButtonCell(200f);
            durationCell.NativeButton.Bind("content", this, "availableDurations", null);
            durationCell.NativeButton.Bind("contentValues", this, "availableDurations.text", null);
            durationCell.NativeButton.Bind("selectedObject", this, "duration", null);
            _durationRow = standardBox.CreateStandardRow(new UILabelCell(UIResources.lblDuration, 160f, true), durationCell);

            // Layout
            _scrollView = grid.EmbedUnder((NSView)View, headerView);
            // Sets the initial row visibility and size for the preselected channel, since that
            // selection was made in the constructor without going through the setter.
            UpdateChannel();
        }

        public override bool Release()
        {
            // Handlers are detached only when the base release succeeds; otherwise the rows and
            // their handlers are left in place.
            if (!base.Release())
            {
                return false;
            }

            foreach (var row in _pushActionRows.Values)
            {
                row.ActionButton.Activated -= PushActionButton_Activated;
            }
            _pushActionRows.Clear();
            return true;
        }


        private void PushActionButton_Activated(object sender, EventArgs e)
        {
            // Presses are ignored unless the selected channel is a push channel.
            if (sender is NSButton button && ChannelInfo is ITwoFactorPushInfo)
            {
                PushAction = (TwoFactorPushAction)(int)button.Tag;
                // With no DialogHost the action is still recorded, but the dialog stays open.
                DialogHost?.Close(System.Windows.Forms.DialogResult.Retry);
            }
        }

        private void UpdateChannel()
        {
            // A channel that is not a push channel yields an empty array, which hides every push
            // row.
            TwoFactorPushAction[] supportedActions = (ChannelInfo as ITwoFactorPushInfo)?.SupportedActions ?? new TwoFactorPushAction[0];

            foreach (var actionRowPair in _pushActionRows)
            {
                actionRowPair.Value.Row.Visible = supportedActions.Contains(actionRowPair.Key);
            }

            // The code field appears only for an app-code channel with no push actions; a channel
            // that is both with SupportedActions {DuoPush} shows the DuoPush button and no code
            // field.
            _codeRow.Visible = ChannelInfo is ITwoFactorAppCodeInfo && ArrayUtils.IsNullOrEmpty(supportedActions);
            _invalidCodeRow.Visible = ChannelInfo is ITwoFactorAppCodeInfo && ArrayUtils.IsNullOrEmpty(supportedActions) && _invalidCode;
            _durationRow.Visible = ChannelInfo is ITwoFactorDurationInfo;
            // The resize waits 100 ms so the grid can lay out its newly visible rows, then runs
            // through ThreadManager.Invoke; the height is the grid's document height plus 75 for
            // the header, for example 180 becomes 255.
            _ = Task.Delay(100).ContinueWith(_ => 
            {
                ThreadManager.Invoke(() =>
                {
                    this.PreferredContentSize = new CGSize(width: 420, height: this._scrollView.ContentView.DocumentView.Frame.Height + 75);
                });
            });
        }

        /// <summary>
        /// Wraps a channel in an NSObject so the popup bindings can hold it and read its exported
        /// text.
        /// </summary>
        private class ChannelItem : NSObject
        {
            private readonly ITwoFactorChannelInfo _channelInfo;

            public ChannelItem(ITwoFactorChannelInfo channelInfo)
            {
                _channelInfo = channelInfo;
            }

            public ITwoFactorChannelInfo ChannelInfo => _channelInfo;

            [Export("text")]
            public string Text => _channelInfo != null ? LocalizationManager.GetEnumText(KeeperManager.ConvertTwoFactorChannel(_channelInfo.Channel)) : string.Empty;
        }
    }
}
